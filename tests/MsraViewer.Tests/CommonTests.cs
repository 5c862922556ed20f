/*
 * Tests the helpers shared by Common and CommonFunctions: resolving a name to an address (Common
 * only), protecting a secret and reading it back, the empty result for text that was never
 * protected, and the administrator check. Shared tests reach either class through CreateHelper and
 * dynamic calls, so one theory runs against both.
 */
using System;
using System.Net;
using Xunit;

namespace MsraViewer.Tests
{
    public class CommonTests
    {
        private readonly Common common = new Common();

        // Common and CommonFunctions, the class of another version, offer the same helpers.
        public static TheoryData<string> HelperClasses = new TheoryData<string> { "Common", "CommonFunctions" };

        internal static dynamic CreateHelper(string helperClass)
        {
            // The type is looked up by name in the assembly holding Common; a name not found there
            // gives null, and Activator then throws.
            return Activator.CreateInstance(typeof(Common).Assembly.GetType("MsraViewer." + helperClass));
        }

        [Fact]
        public void AnAddressLiteralResolvesToItself()
        {
            IPAddress address;
            // An address literal needs no lookup and must come back as the same address.
            Assert.True(common.GetResolvedConnecionIPAddress("192.0.2.7", out address));
            Assert.Equal(IPAddress.Parse("192.0.2.7"), address);
        }

        [Fact]
        public void ANameThatCannotResolveGivesFalseAndNull()
        {
            IPAddress address;
            // A 64-character label is longer than DNS allows, and .invalid is a reserved name, so
            // resolution cannot succeed.
            Assert.False(common.GetResolvedConnecionIPAddress(new string('x', 64) + ".invalid", out address));
            Assert.Null(address);
        }

        [Theory]
        [MemberData(nameof(HelperClasses))]
        public void ASecretIsProtectedAndReadBack(string helperClass)
        {
            dynamic helper = CreateHelper(helperClass);
            string protectedSecret = helper.EncryptString(helper.ToSecureString("my secret"));
            Assert.NotEqual("my secret", protectedSecret);
            Assert.Equal("my secret", (string)helper.ToInsecureString(helper.DecryptString(protectedSecret)));
        }

        [Theory]
        [MemberData(nameof(HelperClasses))]
        public void DecryptingTextThatWasNotProtectedGivesAnEmptySecret(string helperClass)
        {
            dynamic helper = CreateHelper(helperClass);
            // Text that was never protected gives an empty secret instead of throwing, while a
            // null input to ToSecureString does throw.
            Assert.Equal(0, (int)helper.DecryptString("PASSWORD_PLACEHOLDER").Length);
            Assert.Throws<ArgumentNullException>(() => helper.ToSecureString(null));
        }

        [Theory]
        [MemberData(nameof(HelperClasses))]
        public void IsUserAdministratorAgreesWithRunningAsRoot(string helperClass)
        {
            // On the test machine administrator rights are expected exactly when the process runs
            // as root.
            Assert.Equal(Environment.UserName == "root", (bool)CreateHelper(helperClass).IsUserAdministrator());
        }
    }
}
