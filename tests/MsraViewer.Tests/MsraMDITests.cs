/*
 * Runs the main window for real. The first test checks that the window opens at the place saved in
 * settings and saves a changed place on close. The second test types a host name and clicks new
 * connection, checks the host file holds the name and the loopback address, then reopens the
 * window, sees the name listed and deletes it using another casing. Each test points the temp
 * environment variable at a fresh folder, where the host file is expected to appear, and removes
 * that folder afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MsraViewer.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MsraViewer.Tests
{
    public class MsraMDITests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MsraViewer.Tests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can put the variable back as it was.
        /// </summary>
        private readonly string previousTemp = Environment.GetEnvironmentVariable("temp");

        public MsraMDITests()
        {
            Directory.CreateDirectory(folder);
            // Must happen before a form is built, because the host file path is expanded when the
            // form's fields are initialised.
            Environment.SetEnvironmentVariable("temp", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("temp", previousTemp);
            Directory.Delete(folder, true);
        }

        private static ToolStripItemCollection Menu(Form form)
        {
            // Following the designer's order, item 0 is the host combo box, 1 new connection and 2
            // delete.
            return form.MainMenuStrip.Items;
        }

        [Fact]
        public void OpensWithItsTitleWhereTheUserLeftItAndSavesThePlaceOnClose()
        {
            Settings.Default.Location = new Point(40, 30);
            Settings.Default.Size = new Size(500, 400);
            Settings.Default.Maximised = false;
            Settings.Default.Minimised = false;
            Settings.Default.Save();
            using (MsraMDI mdi = new MsraMDI())
            {
                // Show raises Load, which applies the saved place.
                mdi.Show();
                Assert.True(mdi.IsMdiContainer);
                Assert.Equal(Resources.Msra_Viewer, mdi.Text);
                Assert.Equal(new Point(40, 30), mdi.Location);
                Assert.Equal(new Size(500, 400), mdi.Size);
                // Closing raises FormClosing, which writes the moved location and the unchanged
                // size to settings.
                mdi.Location = new Point(60, 50);
                mdi.Close();
            }
            // Reload drops the values in memory and reads the stored ones, proving Save wrote
            // them.
            Settings.Default.Reload();
            Assert.Equal(new Point(60, 50), Settings.Default.Location);
            Assert.Equal(new Size(500, 400), Settings.Default.Size);
        }

        [Fact]
        public void NewConnectionSavesTheHostAndDeleteRemovesIt()
        {
            string hostsFile = Path.Combine(folder, "hosts.xml");
            using (MsraMDI mdi = new MsraMDI())
            {
                mdi.Show();
                Menu(mdi)[0].Text = "localhost";
                Menu(mdi)[1].PerformClick();
                mdi.Close();
            }
            string saved = File.ReadAllText(hostsFile);
            Assert.Contains("<Hostname>localhost</Hostname>", saved);
            Assert.Contains("<HostIP>127.0.0.1</HostIP>", saved);

            using (MsraMDI mdi = new MsraMDI())
            {
                mdi.Show();
                ToolStripComboBox hosts = (ToolStripComboBox)Menu(mdi)[0];
                Assert.Equal(new object[] { "localhost" }, hosts.Items.Cast<object>());
                // Other casing shows that lookup for delete ignores case.
                hosts.Text = "LOCALHOST";
                Menu(mdi)[2].PerformClick();
                // The combo box is refilled from the saved file straight after the click, so it is
                // already empty.
                Assert.Empty(hosts.Items);
                mdi.Close();
            }
            Assert.DoesNotContain("localhost", File.ReadAllText(hostsFile));
        }
    }
}
