/*
 * Tests reading and writing settings through the helpers' GetValue and UpdateConfig, and
 * Common.GetLockIt. The test host reads its own config file, so each test copies in the program's
 * config file first and deletes it afterwards. Each test therefore starts from the shipped values,
 * for example ListenerPort 8110 and ViewerKeyPath ".".
 */
using System;
using System.IO;
using Xunit;

namespace MsraViewer.Tests
{
    // The test host reads its own config file: the program's MsraViewer.exe.config is put there for each test.
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// The config file of the current AppDomain, which is the test host's, not the program's.
        /// </summary>
        private readonly string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        private readonly Common common = new Common();

        public ConfigTests()
        {
            // Passing true lets the copy replace a config file already at that path.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Common).Assembly.Location), "MsraViewer.exe.config"), configFile, true);
        }

        public void Dispose()
        {
            File.Delete(configFile);
        }

        [Theory]
        [MemberData(nameof(CommonTests.HelperClasses), MemberType = typeof(CommonTests))]
        public void UpdateConfigChangesASettingAndAddsAMissingOne(string helperClass)
        {
            dynamic helper = CommonTests.CreateHelper(helperClass);
            Assert.Equal("8110", (string)helper.GetValue("ListenerPort"));
            // One call changes an existing value and the next adds a setting the file lacks, which
            // must appear as a new setting element.
            helper.UpdateConfig("ListenerPort", "8111");
            helper.UpdateConfig("NewSetting", "added");

            Assert.Equal("8111", (string)helper.GetValue("ListenerPort"));
            Assert.Equal("added", (string)helper.GetValue("NewSetting"));
            string saved = File.ReadAllText(configFile);
            Assert.Contains("<value>8111</value>", saved);
            Assert.Contains("<setting name=\"NewSetting\" serializeAs=\"String\">", saved);
        }

        [Fact]
        public void CommonFunctionsGetValueOfAMissingKeyIsEmpty()
        {
            using (CommonFunctions functions = new CommonFunctions())
            {
                Assert.Equal(".", functions.GetValue("ViewerKeyPath"));
                // A key that is not in the file gives an empty string, not null or an exception.
                Assert.Equal(string.Empty, functions.GetValue("NoSuchSetting"));
            }
        }

        [Fact]
        public void GetLockItGivesTheProtectedPasswordAndEmptyWhileItIsNotProtected()
        {
            // The shipped LockIt value is not protected text, so reading it gives an empty secret.
            Assert.Equal(0, common.GetLockIt().Length);
            // Stores a protected password, which GetLockIt must then unprotect to the original
            // text.
            common.UpdateConfig("LockIt", common.EncryptString(common.ToSecureString("lock password")));
            Assert.Equal("lock password", common.ToInsecureString(common.GetLockIt()));
        }
    }
}
