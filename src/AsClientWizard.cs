/*
 * A Windows Forms wizard for choosing a signing certificate from the current user's personal store
 * and, optionally, an encryption certificate from the current user's AddressBook store, plus a
 * silent-mode flag. The handlers for the text boxes and check boxes copy each edit into the shared
 * Settings instance `st`. Init fills the controls from `st` and looks up certificates by subject
 * name before the first page shows. The page-switch and browse handlers enable Next only once the
 * needed certificate is held. Finish writes the certificate serial numbers and flags to a registry
 * key under HKCU, and Dispose saves `st`.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Styx.Controls.Wizard;
using Microsoft.Win32;


namespace Styx.AS.Client.Wizard
{
    public class ASClientWizard : System.Windows.Forms.Form
    {
        #region Windows API functions
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(int section, string key, string defaultValue,[MarshalAs(UnmanagedType.LPArray)] byte[] result,int size, string fileName); //Declare prototype

        [DllImport("mscoree.dll")]
        private static extern int GetCORSystemDirectory([MarshalAs(UnmanagedType.LPWStr)]StringBuilder Buffer, int BufferLength, ref int Length);
        #endregion

        private string g_NETPath = "";
        private bool g_Exit = false;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// This is a separate instance rather than Settings.Default. The change handlers update it
        /// as the user edits, and Dispose persists it.
        /// </summary>
        private Settings st;

        /// <summary>
        /// This stays null until Init finds a match (only when encryption is stored as on) or the
        /// user picks one with the browse button. While encryption is checked, Next on the encrypt
        /// page stays disabled until this is set.
        /// </summary>
        X509Certificate2 encryptCert;
        private System.Windows.Forms.CheckBox cbSilent;

        /// <summary>
        /// This stays null until Init finds a match or the user picks one with the browse button.
        /// Next on the sign page requires it, and Save writes its serial only when it is set.
        /// </summary>
        X509Certificate2 signerCert;
        private Styx.Controls.Wizard.WizardPage pageFinish;
        private Styx.Controls.Wizard.WizardPage pageWelcome;
        private Styx.Controls.Wizard.WizardControl ASClientWiz;
        private Styx.Controls.Wizard.WizardPage pageSign;
        private Styx.Controls.Wizard.WizardPage pageEncrypt;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btSignBrowse;
        private System.Windows.Forms.TextBox tbSignName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbEncrypt;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btEncryptBrowse;
        private System.Windows.Forms.TextBox tbEncryptName;
        private System.Windows.Forms.CheckBox cbEncrypt;

        public ASClientWizard()
        {
            // Created before the controls, because the handlers wired in InitializeComponent write
            // into `st` as soon as Init sets their values.
            st = new Settings();
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ASClientWizard));
            this.pageSign = new Styx.Controls.Wizard.WizardPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbSilent = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btSignBrowse = new System.Windows.Forms.Button();
            this.tbSignName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pageFinish = new Styx.Controls.Wizard.WizardPage();
            this.ASClientWiz = new Styx.Controls.Wizard.WizardControl();
            this.pageWelcome = new Styx.Controls.Wizard.WizardPage();
            this.pageEncrypt = new Styx.Controls.Wizard.WizardPage();
            this.cbEncrypt = new System.Windows.Forms.CheckBox();
            this.gbEncrypt = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btEncryptBrowse = new System.Windows.Forms.Button();
            this.tbEncryptName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pageSign.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.ASClientWiz.SuspendLayout();
            this.pageEncrypt.SuspendLayout();
            this.gbEncrypt.SuspendLayout();
            this.SuspendLayout();
            // 
            // pageSign
            // 
            this.pageSign.Controls.Add(this.groupBox1);
            this.pageSign.Controls.Add(this.label1);
            this.pageSign.Description = "Выбор сертификата ЭЦП и параметров";
            this.pageSign.Location = new System.Drawing.Point(0, 0);
            this.pageSign.Name = "pageSign";
            this.pageSign.Size = new System.Drawing.Size(428, 208);
            this.pageSign.TabIndex = 11;
            this.pageSign.Title = "ЭЦП";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbSilent);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btSignBrowse);
            this.groupBox1.Controls.Add(this.tbSignName);
            this.groupBox1.Location = new System.Drawing.Point(29, 119);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(390, 129);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Поиск сертификата ЭЦП";
            // 
            // cbSilent
            // 
            this.cbSilent.AutoSize = true;
            this.cbSilent.Location = new System.Drawing.Point(44, 90);
            this.cbSilent.Name = "cbSilent";
            this.cbSilent.Size = new System.Drawing.Size(177, 17);
            this.cbSilent.TabIndex = 3;
            this.cbSilent.Text = "Использовать \"тихий\" режим";
            this.cbSilent.UseVisualStyleBackColor = true;
            this.cbSilent.CheckedChanged += new System.EventHandler(this.cbSilent_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(103, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Строка для поиска";
            // 
            // btSignBrowse
            // 
            this.btSignBrowse.Enabled = false;
            this.btSignBrowse.Location = new System.Drawing.Point(348, 35);
            this.btSignBrowse.Name = "btSignBrowse";
            this.btSignBrowse.Size = new System.Drawing.Size(24, 20);
            this.btSignBrowse.TabIndex = 1;
            this.btSignBrowse.Text = "...";
            this.btSignBrowse.UseVisualStyleBackColor = true;
            this.btSignBrowse.Click += new System.EventHandler(this.btSignBrowse_Click);
            // 
            // tbSignName
            // 
            this.tbSignName.Location = new System.Drawing.Point(20, 35);
            this.tbSignName.Name = "tbSignName";
            this.tbSignName.Size = new System.Drawing.Size(323, 20);
            this.tbSignName.TabIndex = 0;
            this.tbSignName.TextChanged += new System.EventHandler(this.tbSignName_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(37, 65);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(384, 50);
            this.label1.TabIndex = 0;
            this.label1.Text = "Введите подстроку для поиска сертификата ЭЦП, нажжмите ... для получения списка с" +
    "ертификатов и выберите из списка сертификат, необходимый для работы.";
            // 
            // pageFinish
            // 
            this.pageFinish.Location = new System.Drawing.Point(0, 0);
            this.pageFinish.Name = "pageFinish";
            this.pageFinish.Size = new System.Drawing.Size(559, 348);
            this.pageFinish.Style = Styx.Controls.Wizard.WizardPageStyle.Finish;
            this.pageFinish.TabIndex = 12;
            this.pageFinish.Title = "Окончание работы программы";
            // 
            // ASClientWiz
            // 
            this.ASClientWiz.Controls.Add(this.pageWelcome);
            this.ASClientWiz.Controls.Add(this.pageFinish);
            this.ASClientWiz.Controls.Add(this.pageEncrypt);
            this.ASClientWiz.Controls.Add(this.pageSign);
            this.ASClientWiz.HeaderImage = ((System.Drawing.Image)(resources.GetObject("ASClientWiz.HeaderImage")));
            this.ASClientWiz.Location = new System.Drawing.Point(0, 0);
            this.ASClientWiz.Name = "ASClientWiz";
            this.ASClientWiz.Pages.AddRange(new Styx.Controls.Wizard.WizardPage[] {
            this.pageWelcome,
            this.pageSign,
            this.pageEncrypt,
            this.pageFinish});
            this.ASClientWiz.Size = new System.Drawing.Size(559, 396);
            this.ASClientWiz.TabIndex = 0;
            this.ASClientWiz.WelcomeImage = ((System.Drawing.Image)(resources.GetObject("ASClientWiz.WelcomeImage")));
            this.ASClientWiz.BeforeSwitchPages += new Styx.Controls.Wizard.WizardControl.BeforeSwitchPagesEventHandler(this.ASClientWizard_BeforeSwitchPages);
            this.ASClientWiz.AfterSwitchPages += new Styx.Controls.Wizard.WizardControl.AfterSwitchPagesEventHandler(this.ASClientWizard_AfterSwitchPages);
            this.ASClientWiz.Cancel += new System.ComponentModel.CancelEventHandler(this.ASClientWizard_Cancel);
            this.ASClientWiz.Finish += new System.EventHandler(this.ASClientWizard_Finish);
            // 
            // pageWelcome
            // 
            this.pageWelcome.Description = "Эта программа-мастер поможет вам настроить параметры программы  StyxCrypto Activ" +
    "eX для использования на страницах Web-сайтов";
            this.pageWelcome.Location = new System.Drawing.Point(0, 0);
            this.pageWelcome.Name = "pageWelcome";
            this.pageWelcome.Size = new System.Drawing.Size(559, 348);
            this.pageWelcome.Style = Styx.Controls.Wizard.WizardPageStyle.Welcome;
            this.pageWelcome.TabIndex = 9;
            this.pageWelcome.Title = "Приветствие программы-мастера";
            // 
            // pageEncrypt
            // 
            this.pageEncrypt.Controls.Add(this.cbEncrypt);
            this.pageEncrypt.Controls.Add(this.gbEncrypt);
            this.pageEncrypt.Controls.Add(this.label2);
            this.pageEncrypt.Description = "Настройка режима и сертификата шифрования";
            this.pageEncrypt.Location = new System.Drawing.Point(0, 0);
            this.pageEncrypt.Name = "pageEncrypt";
            this.pageEncrypt.Size = new System.Drawing.Size(428, 208);
            this.pageEncrypt.TabIndex = 13;
            this.pageEncrypt.Title = "Шифрование";
            // 
            // cbEncrypt
            // 
            this.cbEncrypt.AutoSize = true;
            this.cbEncrypt.Location = new System.Drawing.Point(40, 113);
            this.cbEncrypt.Name = "cbEncrypt";
            this.cbEncrypt.Size = new System.Drawing.Size(223, 17);
            this.cbEncrypt.TabIndex = 3;
            this.cbEncrypt.Text = "Использовать шифрование документа";
            this.cbEncrypt.UseVisualStyleBackColor = true;
            this.cbEncrypt.CheckedChanged += new System.EventHandler(this.cbEncrypt_CheckedChanged);
            // 
            // gbEncrypt
            // 
            this.gbEncrypt.Controls.Add(this.label5);
            this.gbEncrypt.Controls.Add(this.btEncryptBrowse);
            this.gbEncrypt.Controls.Add(this.tbEncryptName);
            this.gbEncrypt.Enabled = false;
            this.gbEncrypt.Location = new System.Drawing.Point(29, 119);
            this.gbEncrypt.Name = "gbEncrypt";
            this.gbEncrypt.Size = new System.Drawing.Size(390, 66);
            this.gbEncrypt.TabIndex = 2;
            this.gbEncrypt.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(103, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Строка для поиска";
            // 
            // btEncryptBrowse
            // 
            this.btEncryptBrowse.Enabled = false;
            this.btEncryptBrowse.Location = new System.Drawing.Point(348, 35);
            this.btEncryptBrowse.Name = "btEncryptBrowse";
            this.btEncryptBrowse.Size = new System.Drawing.Size(24, 20);
            this.btEncryptBrowse.TabIndex = 1;
            this.btEncryptBrowse.Text = "...";
            this.btEncryptBrowse.UseVisualStyleBackColor = true;
            this.btEncryptBrowse.Click += new System.EventHandler(this.btEncryptBrowse_Click);
            // 
            // tbEncryptName
            // 
            this.tbEncryptName.Location = new System.Drawing.Point(20, 35);
            this.tbEncryptName.Name = "tbEncryptName";
            this.tbEncryptName.Size = new System.Drawing.Size(323, 20);
            this.tbEncryptName.TabIndex = 0;
            this.tbEncryptName.TextChanged += new System.EventHandler(this.tbEncryptName_TextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(37, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(384, 49);
            this.label2.TabIndex = 1;
            this.label2.Text = "Введите подстроку для поиска сертификата шифрования, нажжмите ... для получения с" +
    "писка сертификатов и выберите из списка сертификат, необходимый для работы.";
            // 
            // ASClientWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(559, 396);
            this.Controls.Add(this.ASClientWiz);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ASClientWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройка StyxCrypto ActiveX";
            this.Load += new System.EventHandler(this.ASClientWizard_Load);
            this.pageSign.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ASClientWiz.ResumeLayout(false);
            this.pageEncrypt.ResumeLayout(false);
            this.pageEncrypt.PerformLayout();
            this.gbEncrypt.ResumeLayout(false);
            this.gbEncrypt.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The settings are saved after the components are released, so every call to Dispose
        /// writes them, however the wizard ends.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            st.Save();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Init runs before any page is shown, so the controls and certificate fields already
        /// reflect the stored settings.
        /// </summary>
        private void ASClientWizard_Load(object sender, System.EventArgs e)
        {
            Init();
            if (g_Exit)
            {
                this.Dispose();
                return;
            }
        }

        /// <summary>
        /// Next is recomputed for the page just entered; other pages leave it as it was. For
        /// example, on the encrypt page with encryption checked and no encryptCert, Next is
        /// disabled. With encryption unchecked, Next is enabled whatever encryptCert holds.
        /// </summary>
        private void ASClientWizard_AfterSwitchPages(object sender, Styx.Controls.Wizard.WizardControl.AfterSwitchPagesEventArgs e)
        {
            Styx.Controls.Wizard.WizardPage curPage = ASClientWiz.Pages[e.NewIndex];
            if (curPage == pageSign)
            {
                ASClientWiz.NextEnabled = (signerCert != null);
            }
            if (curPage == pageEncrypt)
            {
                if (cbEncrypt.Checked && (encryptCert == null))
                {
                    ASClientWiz.NextEnabled = false;
                    return;
                }
                ASClientWiz.NextEnabled = true;
            }
        }

        private void ASClientWizard_BeforeSwitchPages(object sender, Styx.Controls.Wizard.WizardControl.BeforeSwitchPagesEventArgs e)
        {
            Styx.Controls.Wizard.WizardPage oldPage = ASClientWiz.Pages[e.OldIndex];
        }

        /// <summary>
        /// Answering No sets e.Cancel so the wizard stays open; answering Yes lets the cancel go
        /// ahead.
        /// </summary>
        private void ASClientWizard_Cancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show(Resource.MSG_CANCEL, this.Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// The registry is written before the completion message, so the values are already stored
        /// when the user sees it.
        /// </summary>
        private void ASClientWizard_Finish(object sender, System.EventArgs e)
        {
            Save();
            RegOLE();
            System.Windows.Forms.MessageBox.Show(Resource.MSG_FINISH, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }


        /// <summary>
        /// Reload replaces any in-memory setting values with the stored ones. Setting the text
        /// boxes fires their TextChanged handlers, which write the same names back into `st` when
        /// they are non-empty. Setting cbEncrypt fires its handler only if the value changes; that
        /// handler enables the encrypt group box.
        /// </summary>
        private void Init()
        {
            st.Reload();
            tbSignName.Text = st.SignName;
            tbEncryptName.Text = st.EncryptName;
            cbEncrypt.Checked=st.Encrypt;
            cbSilent.Checked=st.Silent;
            signerCert=GetSignerCert(st.SignName);
            // When encryption is stored as off, no encryption certificate is looked up and
            // encryptCert stays null.
            if (!st.Encrypt) return;
            encryptCert = GetEncryptCert(st.EncryptName);
        }

        /// <summary>
        /// Opens or creates the key under HKCU. Each flag is stored as a DWORD, 1 for true and 0
        /// for false. A serial number is written only when its certificate is held, and for
        /// encryption only while encryption is on; otherwise any existing serial value in the key
        /// is left as it was.
        /// </summary>
        public void Save()
        {
            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Resource.ASCLIENT_REGKEY);
            if (signerCert != null) rk.SetValue(Resource.REGKEY_VALUE_SIGNCERTNUM, signerCert.SerialNumber);
            rk.SetValue(Resource.REGKEY_VALUE_ENCRYPT, Convert.ToInt32(st.Encrypt), Microsoft.Win32.RegistryValueKind.DWord);
            rk.SetValue(Resource.REGKEY_VALUE_SILENT, Convert.ToInt32(st.Silent), Microsoft.Win32.RegistryValueKind.DWord);
            if ((st.Encrypt) && (encryptCert != null)) rk.SetValue(Resource.REGKEY_VALUE_CRYPTCERTNUM, encryptCert.SerialNumber);
            rk.Close();
        }

        public void RegOLE()
        {

        }

        /// <summary>
        /// Searches the current user's personal store for certificates whose subject name contains
        /// signName. Because validOnly is false, invalid certificates are included too. Returns the
        /// first match, or null when nothing matches; the store is closed on both paths.
        /// </summary>
        public X509Certificate2 GetSignerCert(string signName)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection certificates;
            certificates = store.Certificates.Find(
                X509FindType.FindBySubjectName, signName, false);
            if (certificates.Count == 0)
            {
                store.Close();
                return null;
            }
            store.Close();
            return certificates[0];
        }

        /// <summary>
        /// Works the same way as GetSignerCert, but searches the current user's AddressBook store.
        /// </summary>
        public X509Certificate2 GetEncryptCert(string encryptName)
        {
            X509Store store = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection certificates;
            certificates = store.Certificates.Find(
               X509FindType.FindBySubjectName, encryptName, false);
            if (certificates.Count == 0)
            {
                store.Close();
                return null;
            }
            store.Close();
            return certificates[0];
        }

        /// <summary>
        /// Shows a single-select dialog listing the personal-store certificates that match the text
        /// box. A choice replaces signerCert and sets the text box to the certificate's simple
        /// name, which fires tbSignName_TextChanged and stores that name in `st`. Cancelling the
        /// dialog keeps the previous signerCert. Next then follows whether any certificate is held.
        /// </summary>
        private void btSignBrowse_Click(object sender, System.EventArgs e)
        {
            X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
            // With OpenExistingOnly, the store is opened only if it already exists; it is never
            // created.
            store.Open(OpenFlags.OpenExistingOnly | OpenFlags.ReadOnly);

            X509Certificate2Collection collection = X509Certificate2UI.SelectFromCollection(store.Certificates.Find(X509FindType.FindBySubjectName, tbSignName.Text, false), Resource.MSG_CERT_TITLE, Resource.MSG_SIGNCERT_MESSAGE, X509SelectionFlag.SingleSelection);
            if (collection.Count > 0)
            {
                this.signerCert = collection[0];
                this.tbSignName.Text = signerCert.GetNameInfo(X509NameType.SimpleName, false);
            }
            store.Close();
            if (signerCert == null)
            {
                ASClientWiz.NextEnabled = false;
                return;
            }
            ASClientWiz.NextEnabled = true;
        }

        /// <summary>
        /// Empty text disables browsing and leaves st.SignName unchanged, so clearing the box does
        /// not erase the stored name. The button starts disabled, so browsing needs some text
        /// first.
        /// </summary>
        private void tbSignName_TextChanged(object sender, System.EventArgs e)
        {
            if (tbSignName.Text.Length == 0)
            {
                btSignBrowse.Enabled = false;
                return;
            }
            btSignBrowse.Enabled = true;
            st.SignName = tbSignName.Text;
        }

        private void cbSilent_CheckedChanged(object sender, System.EventArgs e)
        {
            st.Silent = cbSilent.Checked;
        }

        private void cbEncrypt_CheckedChanged(object sender, System.EventArgs e)
        {
            // The search controls can only be used while encryption is checked.
            gbEncrypt.Enabled = cbEncrypt.Checked;
            st.Encrypt = cbEncrypt.Checked;
            // While the page shows, Next follows the rule applied on entering it; Init sets the box
            // before any page shows.
            if (pageEncrypt.Visible) ASClientWiz.NextEnabled = !(cbEncrypt.Checked && (encryptCert == null));
        }

        /// <summary>
        /// Same flow as btSignBrowse_Click, but it searches the AddressBook store and fills
        /// encryptCert and tbEncryptName.
        /// </summary>
        private void btEncryptBrowse_Click(object sender, System.EventArgs e)
        {
            X509Store store = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly | OpenFlags.ReadOnly);
            X509Certificate2Collection collection = X509Certificate2UI.SelectFromCollection(store.Certificates.Find(X509FindType.FindBySubjectName, tbEncryptName.Text, false), Resource.MSG_CERT_TITLE, Resource.MSG_CRYPTCERT_MESSAGE, X509SelectionFlag.SingleSelection);
            if (collection.Count > 0)
            {
                this.encryptCert = collection[0];
                this.tbEncryptName.Text = encryptCert.GetNameInfo(X509NameType.SimpleName, false);
            }
            store.Close();
            // Next is enabled only when encryption is on and a certificate is held. The button
            // sits in gbEncrypt, which is enabled only while the box is checked.
            if (st.Encrypt && encryptCert != null)
            {
                ASClientWiz.NextEnabled = true;
            }
            else ASClientWiz.NextEnabled = false;
        }

        /// <summary>
        /// Same rule as tbSignName_TextChanged: empty text disables browsing and keeps
        /// st.EncryptName.
        /// </summary>
        private void tbEncryptName_TextChanged(object sender, System.EventArgs e)
        {
            if (tbEncryptName.Text.Length == 0)
            {
                btEncryptBrowse.Enabled = false;
                return;
            }
            btEncryptBrowse.Enabled = true;
            st.EncryptName = tbEncryptName.Text;
        }
    }
}
