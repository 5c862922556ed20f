/*
 * Checks that CryptoTool's salted password hash verifies only the same password with its salt, is
 * not a single SHA-1 of salt plus password, and is empty for an empty password.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace MsraViewer.Tests
{
    public class CryptoToolTests
    {
        private readonly CryptoTool crypto = new CryptoTool();

        [Fact]
        public void ASaltedHashMatchesTheSamePasswordOnly()
        {
            string salt;
            string hash = crypto.EncryptPassword("correct horse", out salt);
            Assert.True(crypto.IsPasswordMatch("correct horse", salt, hash));
            Assert.False(crypto.IsPasswordMatch("wrong horse", salt, hash));
            // Builds one round of SHA-1 over salt followed by password, to show the stored hash is
            // computed another way.
            string singleSha1Pass = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.Default.GetBytes(salt + "correct horse")));
            Assert.NotEqual(singleSha1Pass, hash);
        }

        [Fact]
        public void AnEmptyPasswordGivesAnEmptyHash()
        {
            string salt;
            Assert.Equal(string.Empty, crypto.EncryptPassword(string.Empty, out salt));
        }
    }
}
