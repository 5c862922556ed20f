using System;
using System.Net;
using Xunit;

namespace MsraViewer.Tests
{
    public class CommonTests
    {
        private readonly Common common = new Common();

        [Fact]
        public void AnAddressLiteralResolvesToItself()
        {
            IPAddress address;
            Assert.True(common.GetResolvedConnecionIPAddress("192.0.2.7", out address));
            Assert.Equal(IPAddress.Parse("192.0.2.7"), address);
        }

        [Fact]
        public void ANameThatCannotResolveGivesFalseAndNull()
        {
            IPAddress address;
            Assert.False(common.GetResolvedConnecionIPAddress(new string('x', 64) + ".invalid", out address));
            Assert.Null(address);
        }

        [Fact]
        public void ASecretIsProtectedAndReadBack()
        {
            string protectedSecret = common.EncryptString(common.ToSecureString("my secret"));
            Assert.NotEqual("my secret", protectedSecret);
            Assert.Equal("my secret", common.ToInsecureString(common.DecryptString(protectedSecret)));
        }

        [Fact]
        public void DecryptingTextThatWasNotProtectedGivesAnEmptySecret()
        {
            Assert.Equal(0, common.DecryptString("PASSWORD_PLACEHOLDER").Length);
            Assert.Throws<ArgumentNullException>(() => common.ToSecureString(null));
        }

        [Fact]
        public void IsUserAdministratorAgreesWithRunningAsRoot()
        {
            Assert.Equal(Environment.UserName == "root", common.IsUserAdministrator());
        }
    }
}
