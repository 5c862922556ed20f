/*
 * Tests the host repository against a uniquely named temporary XML file that is deleted after each
 * test. Host names are matched without regard to case when adding, looking up and deleting. Adding
 * an existing name replaces that entry in its place. A missing file loads as an empty list, while
 * a damaged file makes LoadHosts throw an Exception whose message starts with a resource text and
 * a newline.
 */
using System;
using System.IO;
using System.Linq;
using MsraViewer.Properties;
using Xunit;

namespace MsraViewer.Tests
{
    public class HostRepositoryTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "MsraViewer.Tests." + Guid.NewGuid().ToString("N") + ".xml");
        private readonly HostRepository repository = new HostRepository();

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void AddingANameThatIsThereInAnotherCaseReplacesItInPlace()
        {
            repository.AddHost(new Host { Hostname = "alpha", HostIP = "10.0.0.1" });
            repository.AddHost(new Host { Hostname = "beta", HostIP = "10.0.0.2" });
            repository.AddHost(new Host { Hostname = "gamma", HostIP = "10.0.0.3" });
            // BETA matches beta, so the second entry takes the new spelling and IP while the order
            // stays alpha, BETA, gamma.
            repository.AddHost(new Host { Hostname = "BETA", HostIP = "10.0.0.9" });
            repository.SaveHosts(file);

            // LoadList reads the saved file, so this checks what was written, not the list in
            // memory.
            var loaded = repository.LoadList<Host>(file);
            Assert.Equal(new[] { "alpha", "BETA", "gamma" }, loaded.Select(h => h.Hostname));
            Assert.Equal("10.0.0.9", repository.GetHost("Beta").HostIP);
        }

        [Fact]
        public void DeletingOrLookingUpAnUnknownNameChangesNothing()
        {
            repository.AddHost(new Host { Hostname = "alpha", HostIP = "10.0.0.1" });
            // Deleting a name that is not there must not throw or remove anything else.
            repository.DeleteHost(new Host { Hostname = "omega" });
            Assert.Null(repository.GetHost("omega"));
            Assert.NotNull(repository.GetHost("ALPHA"));
        }

        [Fact]
        public void LoadListOfAMissingFileIsEmptyAndOfADamagedFileThrows()
        {
            Assert.Empty(repository.LoadList<Host>(file));

            // Unclosed elements make the file invalid XML.
            File.WriteAllText(file, "<ArrayOfHost><Host>");
            // Assert.Throws needs the exact type Exception, so a derived exception would fail the
            // test.
            Exception ex = Assert.Throws<Exception>(() => repository.LoadHosts(file));
            Assert.StartsWith(Resources.Exception_LoadList_for_hosts + Environment.NewLine, ex.Message);
        }
    }
}
