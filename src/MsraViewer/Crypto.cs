using System;
using System.Security.Cryptography;
using System.Text;

namespace MsraViewer
{
    public class CryptoTool
    {
        public string CreateSalt()
        {
            RandomNumberGenerator rg = RandomNumberGenerator.Create();
            byte[] salt = new byte[32];
            rg.GetBytes(salt);
            return Convert.ToBase64String(salt);
        }

        public string CreatePasswordHash(string salt, string password)
        {
            string hashedPassword = string.Empty;
            if (!string.IsNullOrEmpty(password))
            {
                HashAlgorithm ha = HashAlgorithm.Create("SHA1");
                byte[] bData = Encoding.Default.GetBytes(salt + password);
                hashedPassword = Convert.ToBase64String(ha.ComputeHash(bData));
            }
            return hashedPassword;
        }

        public string EncryptPassword(string password, out string salt)
        {
            salt = CreateSalt();
            return CreatePasswordHash(salt, password);
        }

        public bool IsPasswordMatch(string password, string salt, string hash)
        {
            return hash == this.CreatePasswordHash(salt, password);
        }

    }
}
