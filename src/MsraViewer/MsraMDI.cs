/*
 * Main MDI window: on load it restores the saved window place and state from settings, reads the
 * host file and lists each saved host name in the menu's combo box. New connection resolves the
 * typed name and, when the AddHostToHostfile setting is on, adds it to the repository and writes
 * the file. Delete removes the matching host and writes the file. After each successful write the
 * combo box is refilled from the file, so it shows what was saved. Closing stores the window's
 * place and state back into settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using MsraViewer.Properties;

namespace MsraViewer
{
    public partial class MsraMDI : Form
    {
        private readonly HostRepository hostRepository = new HostRepository();
        /// <summary>
        /// Environment variables are expanded and backslashes turned into the platform separator,
        /// so a Windows-style path in the setting also works where the separator is '/'.
        /// </summary>
        private readonly string hostFilename = Environment.ExpandEnvironmentVariables(Settings.Default.HostFilename).Replace('\\', Path.DirectorySeparatorChar);

        public MsraMDI()
        {
            InitializeComponent();
        }

        private void MsraMDI_Load(object sender, EventArgs e)
        {
            // An empty saved size means no place has been stored yet, so the designer's default
            // size and position stay.
            if (!Settings.Default.Size.IsEmpty)
            {
                Location = Settings.Default.Location;
                Size = Settings.Default.Size;
            }
            // Maximised is checked first, so if both flags were ever set the window opens
            // maximised.
            if (Settings.Default.Maximised)
                WindowState = FormWindowState.Maximized;
            else if (Settings.Default.Minimised)
                WindowState = FormWindowState.Minimized;

            // A failing load is only reported; the form still opens, and the combo box stays
            // empty.
            try
            {
                hostRepository.LoadHosts(hostFilename);
                FillHostList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.Error_open_Hosts_from_Hosts_xml_file + Environment.NewLine + ex.Message);
            }
        }

        private void MsraMDI_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When maximised or minimised, RestoreBounds holds the normal-state place, so
            // reopening does not start at full-screen or iconic bounds.
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Settings.Default.Location = bounds.Location;
            Settings.Default.Size = bounds.Size;
            Settings.Default.Maximised = WindowState == FormWindowState.Maximized;
            Settings.Default.Minimised = WindowState == FormWindowState.Minimized;
            Settings.Default.Save();
        }

        private void FillHostList()
        {
            hostToolStripComboBox.Items.Clear();
            // The list is read again from the file rather than from the repository in memory.
            foreach (Host host in hostRepository.LoadList<Host>(hostFilename))
            {
                hostToolStripComboBox.Items.Add(host.Hostname);
            }
        }

        private void SaveHosts()
        {
            try
            {
                hostRepository.SaveHosts(hostFilename);
                FillHostList();
            }
            catch (Exception ex)
            {
                // On failure the combo box is not refilled, so it keeps the list from before the
                // failed write.
                MessageBox.Show(Resources.error_save_to_host_database_file + Environment.NewLine + ex.Message);
            }
        }

        private void newConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string hostname = hostToolStripComboBox.Text;
            if (string.IsNullOrEmpty(hostname))
            {
                MessageBox.Show(Resources.enter_a_hostname_to_connect, Resources.Input_Error);
                return;
            }

            IPAddress address;
            using (Common common = new Common())
            {
                // If the name does not resolve, nothing is stored and the menu stays as it was.
                if (!common.GetResolvedConnecionIPAddress(hostname, out address))
                {
                    MessageBox.Show(Resources.could_not_connect_to + " " + hostname);
                    return;
                }
            }
            if (Settings.Default.AddHostToHostfile)
            {
                // The resolved address is stored as text next to the typed name.
                hostRepository.AddHost(new Host { Hostname = hostname, HostIP = address.ToString() });
                SaveHosts();
            }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The typed text is looked up in the repository; an unknown name gives null and the
            // click does nothing.
            Host host = hostRepository.GetHost(hostToolStripComboBox.Text);
            if (host != null)
            {
                hostRepository.DeleteHost(host);
                SaveHosts();
            }
        }
    }
}
