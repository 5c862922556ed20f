/*
 * Salts and hashes passwords with PBKDF2 so a stored hash can be checked later without keeping the
 * password. EncryptPassword makes a fresh random salt and hashes with it, and the caller must
 * store both. IsPasswordMatch then recomputes the hash from the same salt and compares.
 */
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
            // 32 random bytes become a 44-character Base64 string.
            byte[] salt = new byte[32];
            rg.GetBytes(salt);
            return Convert.ToBase64String(salt);
        }

        public string CreatePasswordHash(string salt, string password)
        {
            string hashedPassword = string.Empty;
            // A null or empty password yields an empty string instead of a hash.
            if (!string.IsNullOrEmpty(password))
            {
                byte[] bData = Encoding.Default.GetBytes(password);
                // The Base64 salt text itself is encoded and used as the salt bytes, not its
                // decoded bytes. Encoding.Default follows the runtime's default encoding, so a
                // hash must be checked under the same encoding it was made with.
                Rfc2898DeriveBytes ha = new Rfc2898DeriveBytes(bData, Encoding.Default.GetBytes(salt), 210000, HashAlgorithmName.SHA512);
                hashedPassword = Convert.ToBase64String(ha.GetBytes(32));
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
