/*
 * Runs the CommonFunctions key handling end to end. It creates an RSA key pair and exports the
 * public key to ViewerKeyPath plus the machine name. It checks that an export told not to
 * overwrite leaves an existing file alone. It then loads the private key and decrypts a file
 * written in the sharer's layout. Dispose deletes the exported key and the secret file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using MsraViewer.Properties;
using Xunit;

namespace MsraViewer.Tests
{
    public class CommonFunctionsTests : IDisposable
    {
        /// <summary>
        /// The path is joined with a literal backslash, matching the form the class under test is
        /// expected to write to.
        /// </summary>
        private readonly string publicKeyFile = Settings.Default.ViewerKeyPath + "\\" + Environment.MachineName + ".txt";
        private readonly string secretFile = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(publicKeyFile);
            File.Delete(secretFile);
        }

        // Writes text as the sharer does: the lengths of the encrypted key and of the IV, the AES key encrypted
        // with the viewer's public key, the IV, then the text encrypted with that key.
        private void WriteSecret(string publicKeyXml, string text)
        {
            // A 256-bit block size makes the IV 32 bytes, and its length is written to the file so
            // the reader need not assume it.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            using (RijndaelManaged aes = new RijndaelManaged { KeySize = 256, BlockSize = 256, Mode = CipherMode.CBC })
            using (FileStream file = File.Create(secretFile))
            {
                rsa.FromXmlString(publicKeyXml);
                // False selects PKCS#1 v1.5 padding instead of OAEP, so the decrypting side must
                // use the same padding.
                byte[] key = rsa.Encrypt(aes.Key, false);
                // Both lengths go out as 4-byte integers in the machine's byte order, ahead of the
                // key and IV they describe.
                file.Write(BitConverter.GetBytes(key.Length), 0, 4);
                file.Write(BitConverter.GetBytes(aes.IV.Length), 0, 4);
                file.Write(key, 0, key.Length);
                file.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream flushes the final padded block; without it the last
                // block would be missing from the file.
                using (CryptoStream crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    crypto.Write(plain, 0, plain.Length);
                }
            }
        }

        [Fact]
        public void TheKeyPairIsCreatedExportedAndDecryptsASecretWrittenWithThePublicKey()
        {
            using (CommonFunctions functions = new CommonFunctions())
            using (TextBox log = new TextBox())
            {
                functions.CreateAsmKeys(log);
                Assert.Contains("Key created - Full Key Pair", log.Text);

                functions.ExportPublicKey(log);
                string publicKeyXml = File.ReadAllText(publicKeyFile);
                Assert.StartsWith("<RSAKeyValue><Modulus>", publicKeyXml);
                // No D element means the private exponent was not exported with the public key.
                Assert.DoesNotContain("<D>", publicKeyXml);
                // The file is overwritten with a marker so the next export, asked not to
                // overwrite, can be seen to leave it unchanged.
                File.WriteAllText(publicKeyFile, "kept");
                functions.ExportPublicKey(log, false);
                Assert.Equal("kept", File.ReadAllText(publicKeyFile));

                functions.GetPrivateKey(log);
                Assert.Contains("Get private Key - Full Key Pair", log.Text);
                WriteSecret(publicKeyXml, "viewer secret");
                // The secret comes back as a SecureString, so it is turned into a plain string to
                // compare.
                Assert.Equal("viewer secret", functions.ToInsecureString(functions.DecryptSecstringFromFile(secretFile, log)));
            }
        }
    }
}
