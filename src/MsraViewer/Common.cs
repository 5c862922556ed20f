/*
 * Gathers helpers for a viewer front end: a modal masked-input prompt, reads and writes of
 * applicationSettings entries in the exe config, DPAPI encryption of SecureString values for the
 * current Windows user, an administrator check, and host-name-to-IP resolution. Show builds a
 * throwaway form whose button and Enter-key handlers set its DialogResult, and the form lives in
 * the frm field only while the dialog is open. GetLockIt chains the config reader with
 * DecryptString, and UpdateConfig is the matching writer, so a value made by EncryptString can be
 * stored under a key and read back the same way. Each config method reopens the config file
 * itself, and they share no cached state.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Data;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using System.Reflection;

namespace MsraViewer
{
    public class Common : IDisposable
    {
        /// <summary>
        /// Extra entropy fed to DPAPI on both Protect and Unprotect. Data protected with one value
        /// can only be unprotected with the same bytes, so changing it makes every stored encrypted
        /// setting unreadable, and DecryptString then returns an empty SecureString.
        /// </summary>
        private static readonly byte[] entropy = Encoding.Unicode.GetBytes("Salt Is Not A Password");

        /// <summary>
        /// Holds the dialog built by Show. The click and key handlers reach the form through this
        /// field, so it must be set before ShowDialog and is cleared afterwards.
        /// </summary>
        private Form frm;
        private bool disposed;

        /// <summary>
        /// Shows a modal prompt with a masked text box and returns the typed text on OK or Enter.
        /// On Cancel or when the window is closed, it returns the Resources.cancel1 string instead
        /// of null, so callers detect cancellation by comparing against that resource.
        /// </summary>
        public string Show(string prompt, string title)
        {
            frm = new Form();
            FlowLayoutPanel panel = new FlowLayoutPanel();
            Label lbl = new Label();
            TextBox txt = new TextBox();
            Button btnOk = new Button();
            Button btnCancel = new Button();

            frm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Width = 250;
            frm.Height = 180;
            frm.Text = title;
            lbl.Text = prompt;
            btnOk.Text = "Ok";
            btnCancel.Text = Properties.Resources.Cancel;
            txt.PasswordChar = '*';
            btnOk.FlatStyle = FlatStyle.Flat;
            btnOk.BackColor = SystemColors.ButtonShadow;
            btnOk.ForeColor = SystemColors.ButtonHighlight;
            btnOk.Cursor = Cursors.Hand;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.BackColor = SystemColors.ButtonShadow;
            btnCancel.ForeColor = SystemColors.ButtonHighlight;
            btnCancel.Cursor = Cursors.Hand;
            panel.Left = 0;
            panel.Top = 0;
            panel.Width = frm.Width;
            panel.Height = frm.Height;
            panel.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) 
                | AnchorStyles.Right);
            panel.Padding = new Padding(10);
            panel.FlowDirection = FlowDirection.TopDown;
            // Controls take the panel width minus 35, leaving room for the 10-pixel padding on
            // both sides: 250 - 35 = 215 pixels.
            btnOk.Width = (panel.Width - 35);
            txt.Width = btnOk.Width;
            btnCancel.Width = btnOk.Width;
            lbl.Width = btnOk.Width;
            btnOk.Click += new EventHandler(okClick);
            btnCancel.Click += new EventHandler(cancelClick);
            txt.KeyPress += new KeyPressEventHandler(txtEnter);
            panel.Controls.Add(lbl);
            panel.Controls.Add(txt);
            panel.Controls.Add(btnOk);
            panel.Controls.Add(btnCancel);
            frm.Controls.Add(panel);

            // Blocks until a handler or the window close sets DialogResult. The result is read
            // before Dispose, and frm is cleared so Dispose(bool) will not touch a disposed form.
            frm.ShowDialog();
            DialogResult result = frm.DialogResult;
            frm.Dispose();
            frm = null;
            if (result == DialogResult.OK)
                return txt.Text;

            return MsraViewer.Properties.Resources.cancel1;
        }

        private void okClick(object sender, EventArgs e)
        {
            frm.DialogResult = DialogResult.OK;
            frm.Close();
        }

        private void cancelClick(object sender, EventArgs e)
        {
            frm.DialogResult = DialogResult.Cancel;
            frm.Close();
        }

        private void txtEnter(object sender, KeyPressEventArgs e)
        {
            // Character 13 is carriage return, so pressing Enter in the box acts like clicking Ok.
            if (e.KeyChar == (char)13)
            {
                okClick(null, null);         
            }
        }

        /// <summary>
        /// Reads the encrypted LockIt entry from applicationSettings and decrypts it. Any failure,
        /// including a missing section or key, yields an empty read-only SecureString rather than
        /// an exception.
        /// </summary>
        public SecureString GetLockIt()
        {
            try
            {
                // The section name follows the generated-settings convention of assembly name plus
                // .Properties.Settings, so an assembly named MsraViewer reads
                // MsraViewer.Properties.Settings.
                String ConfigSection = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Properties.Settings";
                System.Configuration.Configuration LocalConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                System.Configuration.ClientSettingsSection settings =
                (ClientSettingsSection)LocalConfig.SectionGroups["applicationSettings"].Sections[ConfigSection];
                SettingElement element = settings.Settings.Get("LockIt");
                return this.DecryptString(element.Value.ValueXml.InnerXml.ToString());
            }
            catch (Exception ex1)
            {
                return this.ToSecureString(String.Empty);
            }
        }

        /// <summary>
        /// Returns the raw inner XML of a setting without decrypting it. Unlike GetLockIt it has no
        /// catch, so a missing key leaves element null and the next line throws
        /// NullReferenceException.
        /// </summary>
        public string GetValue(string key)
        {
            String ConfigSection = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Properties.Settings";
            System.Configuration.Configuration LocalConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            System.Configuration.ClientSettingsSection settings =
            (ClientSettingsSection)LocalConfig.SectionGroups["applicationSettings"].Sections[ConfigSection];
            SettingElement element = settings.Settings.Get(key);
            return element.Value.ValueXml.InnerXml.ToString();
        }

        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role, and
        /// treats any exception as not an administrator.
        /// </summary>
        public bool IsUserAdministrator()
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Protects the SecureString's characters as UTF-16 bytes with DPAPI in CurrentUser scope
        /// and returns Base64, which only the same Windows user can turn back through
        /// DecryptString. On the way, the plaintext passes through a managed string returned by
        /// ToInsecureString.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        [System.Security.Permissions.EnvironmentPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
        public string EncryptString(System.Security.SecureString input)
        {
            byte[] encryptedData = System.Security.Cryptography.ProtectedData.Protect(
                Encoding.Unicode.GetBytes(ToInsecureString(input)),
                entropy,
                DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Reverses EncryptString: Base64 decode, DPAPI unprotect with the same entropy and scope,
        /// then UTF-16 decode. Bad Base64, data from another user or entropy, or any other failure
        /// returns an empty SecureString, which unlike the result of ToSecureString is not
        /// read-only.
        /// </summary>
        public SecureString DecryptString(string encryptedData)
        {
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    entropy,
                    DataProtectionScope.CurrentUser);
                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch
            {
                return new SecureString();
            }
        }

        /// <summary>
        /// Copies each character into a new SecureString and seals it with MakeReadOnly, so callers
        /// cannot append to it. An empty input gives an empty read-only instance, and null throws.
        /// </summary>
        public SecureString ToSecureString(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(Properties.Resources.password_is_null);
            }

            SecureString secure = new SecureString();
            foreach (char c in input)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Copies a SecureString into an ordinary managed string by marshalling it to unmanaged
        /// UTF-16 memory. The finally block zeroes and frees that buffer even if PtrToStringUni
        /// throws, but the returned string itself stays in managed memory.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        [System.Security.Permissions.EnvironmentPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
        public string ToInsecureString(SecureString input)
        {

            if (input == null)
            {
                throw new ArgumentNullException(Properties.Resources.ToInsecureString);
            }

            // Starts at Zero so the finally block can tell whether the allocation happened before
            // freeing it.
            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(input);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                }
            }
        }

        /// <summary>
        /// Writes a value to an applicationSettings key in the exe config, creating the entry when
        /// it is absent, then saves the file and reloads the settings so later reads see it. The
        /// value is assigned as InnerXml, so it is parsed as XML markup: Base64 text from
        /// EncryptString has no XML-special characters, but text containing '&lt;' or '&amp;' would
        /// be read as markup or would throw.
        /// </summary>
        public void UpdateConfig(string key, string value)
        {
            try
            {
                String ConfigSection = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Properties.Settings";
                System.Configuration.Configuration LocalConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                System.Configuration.ClientSettingsSection settings =
                (ClientSettingsSection)LocalConfig.SectionGroups["applicationSettings"].Sections[ConfigSection];
                SettingElement element = settings.Settings.Get(key);

                if (element != null)
                {
                    // For an existing key, the value is replaced between a remove and a re-add of
                    // the same element, so the key keeps a single entry.
                    settings.Settings.Remove(element);
                    element.Value.ValueXml.InnerXml = value;
                    settings.Settings.Add(element);
                }
                else
                {
                    // For a new key, a String-serialized element gets a fresh value node, matching
                    // the shape that GetValue reads through ValueXml.InnerXml.
                    element = new SettingElement(key, System.Configuration.SettingsSerializeAs.String);
                    element.Value = new SettingValueElement();
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    element.Value.ValueXml = doc.CreateElement("value");
                    element.Value.ValueXml.InnerXml = value;
                    settings.Settings.Add(element);
                }
                // ForceSave makes the section be written even if the configuration system does not
                // see it as changed.
                settings.SectionInformation.ForceSave = true;
                LocalConfig.Save(ConfigurationSaveMode.Modified);
                // Force a reload of a changed section. 
                ConfigurationManager.RefreshSection("applicationSettings");
                // Reload makes the generated Settings.Default object reread its values, so code
                // reading through that object sees the new value rather than the one loaded
                // earlier.
                MsraViewer.Properties.Settings.Default.Reload();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message combines a resource
                // prefix, the config file path (reopened here to report it) and the inner message.
                throw new System.Exception(Properties.Resources.Exception_on_UpdateConfig + ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath.ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves a name or a literal address to a single IPAddress and returns true on success.
        /// The out value is always assigned in the finally block, and it is null whenever the
        /// result is false.
        /// </summary>
        public bool GetResolvedConnecionIPAddress(string serverNameOrURL, out IPAddress resolvedIPAddress)
        {
            bool IsResolved = false;
            IPHostEntry ipHostEntry = null;
            IPAddress ipAddress = null;
            try
            {
                if (!IPAddress.TryParse(serverNameOrURL, out ipAddress))
                {
                    ipHostEntry = Dns.GetHostEntry(serverNameOrURL);
                    if (ipHostEntry != null && ipHostEntry.AddressList != null && ipHostEntry.AddressList.Length != 0)
                    {
                        // A single address is taken whatever its family, so a host with only an
                        // IPv6 record still resolves.
                        if (ipHostEntry.AddressList.Length == 1)
                        {
                            ipAddress = ipHostEntry.AddressList[0];
                            IsResolved = true;
                        }
                        else
                        {
                            foreach (IPAddress _ipAddress in ipHostEntry.AddressList)
                            {
                                if (_ipAddress.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    ipAddress = _ipAddress;
                                    IsResolved = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    IsResolved = true;
                    //ipAddress already filled by TryParse API
                }
            }
            catch (Exception)
            {
                // DNS failures, such as an unknown host, land here and report the name as
                // unresolved.
                IsResolved = false;
                ipAddress = null;
            }
            finally
            {

                resolvedIPAddress = ipAddress;

            }
            return IsResolved;

        }

        /// <summary>
        /// Disposes the prompt form if Show left one referenced. Calls made after Show has returned
        /// find frm already null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (frm != null)
                    {
                        frm.Dispose();
                        frm = null;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
