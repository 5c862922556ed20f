/*
 * Provides helpers for a Windows Forms viewer: a modal masked-input dialog, checks on whether the
 * current Windows user is an administrator, DPAPI round-tripping of SecureString values through
 * Base64 text, and reading and writing string entries in the executable's applicationSettings
 * section. It also manages an RSA key pair kept in a named CSP container. CreateAsmKeys or
 * GetPrivateKey loads that pair into the shared rsa field. ExportPublicKey writes the pair's
 * public part out as XML, and DecryptSecstringFromFile uses it to unwrap an AES key stored in a
 * file header before decrypting the file body. Both of those methods depend on one of the
 * key-loading calls having run first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Configuration;
using System.Security.Principal;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;


namespace MsraViewer
{
    /// <summary>
    /// Implements IDisposable so that a dialog form still held in frm can be released.
    /// </summary>
    public class CommonFunctions : IDisposable
    {
        /// <summary>
        /// Dialog form shared between Show and its click and key handlers; it is set only while
        /// Show is running and cleared before Show returns.
        /// </summary>
        private Form frm;
        private bool disposed = false;
        /// <summary>
        /// Loaded by CreateAsmKeys or GetPrivateKey and read by ExportPublicKey and
        /// DecryptSecstringFromFile; while it is null, export only logs a message and decryption
        /// ends in its general error handler.
        /// </summary>
        private RSACryptoServiceProvider rsa;
        /// <summary>
        /// Used as the file name of the exported public key.
        /// </summary>
        private string hostname = Environment.MachineName.ToString();
        /// <summary>
        /// Shared container parameters; the container name is set on them before each provider is
        /// created, so both key-loading methods open the same stored key pair.
        /// </summary>
        private CspParameters cspp = new CspParameters();
        private const string keyName = "Key02";

        /// <summary>
        /// Extra entropy passed to both Protect and Unprotect; data protected with one value cannot
        /// be unprotected with another, so changing it makes DecryptString return an empty
        /// SecureString for every previously stored string.
        /// </summary>
        static byte[] entropy = Encoding.Unicode.GetBytes("Salt Is Not A Password");

        /// <summary>
        /// Builds the dialog, blocks until it closes, and returns the typed text on OK; any other
        /// close, including the title-bar button, yields the literal "#cancel#", which callers must
        /// test for.
        /// </summary>
        public string Show(string prompt, string title)
        {
            frm = new Form();

            FlowLayoutPanel myFlowLayoutPanel = new FlowLayoutPanel();
            Label lbl = new Label();
            TextBox txt = new TextBox();
            Button ok = new Button();
            Button cancel = new Button();

            // my pwd dialog

            frm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Width = 250;
            frm.Height = 180;
            frm.Text = title;
            lbl.Text = prompt;
            ok.Text = ("Ok");
            cancel.Text = ("Cancel");
            txt.PasswordChar = '*';

            ok.FlatStyle = FlatStyle.Flat;
            ok.BackColor = SystemColors.ButtonShadow;
            ok.ForeColor = SystemColors.ButtonHighlight;
            ok.Cursor = Cursors.Hand;

            cancel.FlatStyle = FlatStyle.Flat;
            cancel.BackColor = SystemColors.ButtonShadow;
            cancel.ForeColor = SystemColors.ButtonHighlight;
            cancel.Cursor = Cursors.Hand;

            myFlowLayoutPanel.Left = 0;
            myFlowLayoutPanel.Top = 0;
            myFlowLayoutPanel.Width = frm.Width;
            myFlowLayoutPanel.Height = frm.Height;
            myFlowLayoutPanel.Anchor =
                AnchorStyles.Top |
                AnchorStyles.Bottom |
                AnchorStyles.Left |
                AnchorStyles.Right;
            myFlowLayoutPanel.Padding = new Padding(10);
            myFlowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            // With the form 250 pixels wide, every control is 215 pixels, which leaves room for
            // the panel's 10-pixel padding on each side.
            ok.Width = myFlowLayoutPanel.Width - 35;
            txt.Width = ok.Width;
            cancel.Width = ok.Width;
            lbl.Width = ok.Width;

            ok.Click += new EventHandler(okClick);
            cancel.Click += new EventHandler(cancelClick);
            txt.KeyPress += new KeyPressEventHandler(txtEnter);

            myFlowLayoutPanel.Controls.Add(lbl);
            myFlowLayoutPanel.Controls.Add(txt);
            myFlowLayoutPanel.Controls.Add(ok);
            myFlowLayoutPanel.Controls.Add(cancel);
            frm.Controls.Add(myFlowLayoutPanel);
            // ShowDialog blocks here; the handlers below set DialogResult and close the form,
            // which lets execution continue.
            frm.ShowDialog();

            // The result is captured before the form is disposed, and frm is cleared so that
            // Dispose(bool) will not dispose it a second time.
            DialogResult dlr = frm.DialogResult;
            frm.Dispose();
            frm = null;
            if (dlr == DialogResult.OK) return txt.Text; else return ("#cancel#");
        }
        private void okClick(object sender, EventArgs e)
        {
            // DialogResult must be set before Close so that Show sees OK rather than the default
            // Cancel.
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
            // Pressing Enter in the text box takes the same path as clicking OK; the null
            // arguments are fine because okClick does not use them.
            if (e.KeyChar == '\r') okClick(null, null);
        }

        #region User Actions and account status
        /// <summary>
        /// Tests whether the owner SID of the current token is the built-in Administrators group,
        /// not group membership, so it can disagree with IsUserAdministrator; unlike that method,
        /// it lets exceptions propagate.
        /// </summary>
        public bool IsElevated
        {

            get
            {

                return WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid);

            }

        }

        /// <summary>
        /// Checks whether the current Windows principal is in the built-in Administrator role; any
        /// exception is reported as false rather than rethrown.
        /// </summary>
        public bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin;
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }
        #endregion User Actions

        #region aux
        /// <summary>
        /// Copies the SecureString to a plain string, takes its UTF-16 bytes (a 3-character input
        /// gives 6 bytes), protects them with DPAPI for the current user, and returns Base64 text
        /// that only the same Windows user can decrypt with DecryptString.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        public string EncryptString(System.Security.SecureString input)
        {
            string encryptedData = Convert.ToBase64String(
                ProtectedData.Protect(
                    Encoding.Unicode.GetBytes(ToInsecureString(input)),
                    entropy,
                    DataProtectionScope.CurrentUser));
            return encryptedData;
        }

        /// <summary>
        /// Reverses EncryptString; any failure, such as bad Base64, another user's data or
        /// different entropy, yields an empty SecureString, so callers cannot tell a failure from
        /// an empty stored value.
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
        /// Copies the string one character at a time and then makes the result read-only, so
        /// callers cannot append to it; a null input throws.
        /// </summary>
        public SecureString ToSecureString(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("password is null");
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
        /// Marshals the SecureString into an unmanaged UTF-16 buffer, builds a managed string from
        /// it, and zeroes and frees the buffer in finally even when the copy fails.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        public string ToInsecureString(SecureString input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("ToInsecureString");
            }
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(input);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        /// <summary>
        /// Reads from the section named after the assembly plus ".Properties.Settings" (for an
        /// assembly called MsraViewer, "MsraViewer.Properties.Settings") inside applicationSettings
        /// and returns the inner XML of the key's value element; a missing group, section or key
        /// yields an empty string.
        /// </summary>
        public string GetValue(string key)
        {

            try
            {
                // Construct settings property path
                string settingsPropertyPath = Assembly.GetExecutingAssembly().GetName().Name + ".Properties.Settings";

                // Open configuration
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Get section group - applicationSettings
                ConfigurationSectionGroup appSettingsSection = config.SectionGroups["applicationSettings"];

                // Get settingsPropertyPath of the section group
                ClientSettingsSection settingsPropertyPathSection = (ClientSettingsSection)appSettingsSection.Sections[settingsPropertyPath];

                // Return the value for the input key as an xml string
                return settingsPropertyPathSection.Settings.Get(key).Value.ValueXml.InnerXml.ToString();

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Writes into the same section that GetValue reads. Unlike GetValue, failures such as a
        /// missing section or a write-protected config file propagate to the caller. The value is
        /// assigned as InnerXml, so text containing markup characters must already be escaped, or
        /// the assignment throws.
        /// </summary>
        public void UpdateConfig(string key, string value)
        {
            // Get the path for settings property
            string settingsPropertyPath = Assembly.GetExecutingAssembly().GetName().Name + ".Properties.Settings";

            // Open the configuration
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Get the secion groups for application setting
            var appSettingsSection = (ClientSettingsSection)config.SectionGroups["applicationSettings"].Sections[settingsPropertyPath];

            // Get the setting element for the input key
            var settingElement = appSettingsSection.Settings.Get(key);

            if (settingElement != null)
            {
                appSettingsSection.Settings.Remove(settingElement);

                settingElement.Value.ValueXml.InnerXml = value;

                appSettingsSection.Settings.Add(settingElement);
            }
            else
            {
                // A new key is stored as a string setting holding a fresh value element, the same
                // shape that GetValue expects.
                settingElement = new SettingElement(key, SettingsSerializeAs.String);

                settingElement.Value = new SettingValueElement();

                XmlDocument xmlDoc = new XmlDocument();

                settingElement.Value.ValueXml = xmlDoc.CreateElement("value");

                settingElement.Value.ValueXml.InnerXml = value;

                appSettingsSection.Settings.Add(settingElement);
            }

            // ForceSave makes the section part of the save even when the configuration system does
            // not detect a change; with Modified mode only changed sections are written.
            appSettingsSection.SectionInformation.ForceSave = true;

            config.Save(ConfigurationSaveMode.Modified);

            //Force a reload of a changed section.
            ConfigurationManager.RefreshSection("applicationSettings");
        }
        #endregion aux

        #region crypt

        /// <summary>
        /// Opening a provider on a named container loads the key pair already stored there, or
        /// generates and stores one if none exists, so the "created" message also appears when an
        /// existing pair is reused. An earlier provider in rsa is cleared first. Exceptions from
        /// the constructor occur outside the try block and reach the caller.
        /// </summary>
        public void CreateAsmKeys(TextBox LogTextBox)
        {
            cspp.KeyContainerName = keyName;
            if (rsa == null)
            {
                rsa = new RSACryptoServiceProvider(cspp);
            }
            else
            {
                //exists
                rsa.Clear();
                rsa = new RSACryptoServiceProvider(cspp);
            }


            try
            {
                // Keeps the pair in the container so that later calls opening the same name,
                // including GetPrivateKey, get the same key.
                rsa.PersistKeyInCsp = true;

                if (rsa.PublicOnly == true)
                {
                    LogTextBox.Text += "Key created - Public Only" + System.Environment.NewLine;
                }
                else
                {
                    LogTextBox.Text += "Key created - Full Key Pair" + System.Environment.NewLine;
                }

            }
            catch (Exception e)
            {
                LogTextBox.Text += "Exception on CreateAsmKeys : " + e.Message + System.Environment.NewLine;
            }
        }


        /// <summary>
        /// Writes only the public parameters as XML to ViewerKeyPath plus a backslash plus the host
        /// name plus ".txt". When overwrite is false and that file already exists, nothing is
        /// written or logged.
        /// </summary>
        public void ExportPublicKey(TextBox LogTextBox, Boolean overwrite = true)
        {
            string fname;
            StreamWriter sw = null;


            fname = Properties.Settings.Default.ViewerKeyPath + "\\" + hostname + ".txt";
            if (File.Exists(fname) & !overwrite)
            {
                return;
            }


            try
            {
                sw = new StreamWriter(fname);
                if (rsa == null)
                {
                    LogTextBox.Text += "Key - not set" + System.Environment.NewLine;
                }
                else
                {
                    sw.Write(rsa.ToXmlString(false));
                }


            }
            catch (Exception r)
            {

                LogTextBox.Text += "Exception on ExportPublicKey : " + r.Message + System.Environment.NewLine;

            }
            // Closing after the catch releases the file on both the success and the error path; sw
            // is still null if the writer could not be opened.
            if (sw != null) sw.Close();
        }

        /// <summary>
        /// Reopens the named container, so it finds the pair that CreateAsmKeys persisted, or
        /// generates a new one if the container is empty, and replaces whatever rsa held before.
        /// </summary>
        public void GetPrivateKey(TextBox LogTextBox)
        {
            cspp.KeyContainerName = keyName;

            rsa = new RSACryptoServiceProvider(cspp);
            rsa.PersistKeyInCsp = true;

            if (rsa.PublicOnly == true)
            {
                LogTextBox.Text += "Get private Key - Public Only" + System.Environment.NewLine;
            }
            else
            {
                LogTextBox.Text += "Get private Key - Full Key Pair" + System.Environment.NewLine;
            }

        }



        /// <summary>
        /// Expects a file made of a 4-byte key length, a 4-byte IV length, the RSA-encrypted AES
        /// key, the IV, and then the ciphertext. For example, lengths of 256 and 32 place the key
        /// at bytes 8 to 263, the IV at 264 to 295 and the ciphertext from 296. The AES key is
        /// unwrapped with PKCS#1 v1.5 padding because OAEP is false. Any failure shows a message
        /// box and returns null.
        /// </summary>
        public SecureString DecryptSecstringFromFile(string encFile, TextBox LogTextBox)
        {
            // Create an Rijndael object 
            RijndaelManaged aesEncryption = new RijndaelManaged();
            aesEncryption.KeySize = 256;
            // A 256-bit block in CBC mode means the IV read from the file must be 32 bytes long
            // for CreateDecryptor to accept it.
            aesEncryption.BlockSize = 256;
            aesEncryption.Mode = CipherMode.CBC;
            byte[] LKey = new byte[4];
            byte[] LIV = new byte[4];

            // Declare the streams used
            // to read from the encrypted 
            // file
            System.IO.FileStream fsCrypt = null;
            StreamReader rd = null;
            try
            {
                fsCrypt = new
                  System.IO.FileStream(encFile,
                  System.IO.FileMode.Open);

                // Read lengths of key and IV as Int32
                fsCrypt.Seek(0, System.IO.SeekOrigin.Begin);
                fsCrypt.Seek(0, System.IO.SeekOrigin.Begin);
                fsCrypt.Read(LKey, 0, 3);
                fsCrypt.Seek(4, System.IO.SeekOrigin.Begin);
                fsCrypt.Read(LIV, 0, 3);

                // Convert lengths from byte[] to Int32
                int lenK = BitConverter.ToInt32(LKey, 0);
                int lenIV = BitConverter.ToInt32(LIV, 0);

                // Determine start of encrypted text
                int startC = lenK + lenIV + 8;

                // Determine length of file
                long lenFile = fsCrypt.Length;

                // Create buffers for encrypted key and IV
                byte[] KeyEncrypted = new byte[lenK];
                byte[] IV = new byte[lenIV];

                // Copy key and IV from file key and iv length
                // record is 4 bytes long so from there
                fsCrypt.Seek(8, System.IO.SeekOrigin.Begin);
                fsCrypt.Read(KeyEncrypted, 0, lenK);

                // After this read the stream sits just past the IV, which is exactly where the
                // CryptoStream below starts reading ciphertext, so any further read or seek on
                // fsCrypt before it would shift the decrypted data.
                fsCrypt.Seek(8 + lenK, System.IO.SeekOrigin.Begin);
                fsCrypt.Read(IV, 0, lenIV);

                // Requires the private half of the key pair in rsa; a public-only key or a null
                // rsa throws, and the handlers below catch the error.
                byte[] KeyDecrypted = rsa.Decrypt(KeyEncrypted, false);

                // Create a CryptoStream create the decryptor
                //  using the key from RSA private key and specifying 
                //  the IV read from the file. 
                rd = new StreamReader(new
                  CryptoStream(fsCrypt,
                  aesEncryption.CreateDecryptor(KeyDecrypted, IV),
                  CryptoStreamMode.Read));
                // Read the decrypted secureString from the stream.
                return ToSecureString(rd.ReadToEnd());
            }
            catch (CryptographicException exc)
            {
                System.Windows.Forms.MessageBox.Show(("A Cryptographic error occurred" + exc.Message + System.Environment.NewLine), "Decrypt secure string from File");
                return null;
            }
            catch (UnauthorizedAccessException exc)
            {
                System.Windows.Forms.MessageBox.Show(("A file error occurred : " + exc.Message + System.Environment.NewLine), "Decrypt secure string from File");
                return null;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(("Error Decrypt secure string from File : " + exc.Message + System.Environment.NewLine), "Decrypt secure string from File");
                return null;
            }
            finally
            {
                // Closing the file stream also ends the decrypting stream that reads from it.
                if (fsCrypt != null)
                    fsCrypt.Close();
            }
        }
        #endregion crypt

        #region Dispose
        /// <summary>
        /// The disposed flag guards the cleanup; when called with disposing true, the cleanup
        /// releases a dialog form that is still held in frm.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Free any other managed objects here.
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
        #endregion Dispose
    }
}
