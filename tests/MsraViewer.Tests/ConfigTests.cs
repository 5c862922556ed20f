using System;
using System.IO;
using Xunit;

namespace MsraViewer.Tests
{
    // The test host reads its own config file: the program's MsraViewer.exe.config is put there for each test.
    public class ConfigTests : IDisposable
    {
        private readonly string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        private readonly Common common = new Common();

        public ConfigTests()
        {
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Common).Assembly.Location), "MsraViewer.exe.config"), configFile, true);
        }

        public void Dispose()
        {
            File.Delete(configFile);
        }

        [Fact]
        public void UpdateConfigChangesASettingAndAddsAMissingOne()
        {
            Assert.Equal("8110", common.GetValue("ListenerPort"));
            common.UpdateConfig("ListenerPort", "8111");
            common.UpdateConfig("NewSetting", "added");

            Assert.Equal("8111", common.GetValue("ListenerPort"));
            Assert.Equal("added", common.GetValue("NewSetting"));
            string saved = File.ReadAllText(configFile);
            Assert.Contains("<value>8111</value>", saved);
            Assert.Contains("<setting name=\"NewSetting\" serializeAs=\"String\">", saved);
        }

        [Fact]
        public void GetLockItGivesTheProtectedPasswordAndEmptyWhileItIsNotProtected()
        {
            Assert.Equal(0, common.GetLockIt().Length);
            common.UpdateConfig("LockIt", common.EncryptString(common.ToSecureString("lock password")));
            Assert.Equal("lock password", common.ToInsecureString(common.GetLockIt()));
        }
    }
}
