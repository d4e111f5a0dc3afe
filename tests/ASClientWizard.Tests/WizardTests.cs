/*
 * Exercises the ASClientWizard form end to end through its private controls, the same way a user
 * would. Each test opens the form with Start, finds its fields and the wizard's Back, Next and
 * Cancel buttons by name through reflection, and sets or clicks them. Values pass between runs
 * only through what a closed form saves: SaveSettings fills the controls and closes one form, so
 * that the next Start reads them back. xUnit builds a new instance for every test, so the
 * constructor runs before each one: it puts both certificates into the current user's stores and
 * removes the program's registry key. ClickAndAnswer answers any modal window that a click opens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;
using Styx.Controls.Wizard;
using Xunit;

namespace Styx.AS.Client.Wizard.Tests
{
    /// <summary>
    /// Drives the real wizard form under Xvfb. The stores, the registry and the user settings are
    /// the user's own, as for the program; each test first sets through the controls what it needs.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Both paths are relative, so they are resolved against the working directory the tests
        /// run in.
        /// </summary>
        private static readonly X509Certificate2 Signer = new X509Certificate2("Data/Signer.cer");
        private static readonly X509Certificate2 Recipient = new X509Certificate2("Data/Recipient.cer");

        /// <summary>
        /// The signer goes into the personal store and the recipient into the address book, so each
        /// lookup can only find its own certificate.
        /// </summary>
        public WizardTests()
        {
            AddToStore(StoreName.My, Signer);
            AddToStore(StoreName.AddressBook, Recipient);
            // Mono keeps each store in a folder; the signing "..." button opens store "MY".
            string certs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "certs");
            // Folder names are case-sensitive on Linux, so "MY" is made a link to the "My" folder.
            // With -f and -n, a later run replaces the existing link instead of creating a new one
            // inside the target folder. WaitForExit makes sure the link exists before any test
            // runs.
            Process.Start("ln", "-sfn My \"" + Path.Combine(certs, "MY") + "\"").WaitForExit();
            // Passing false means a missing key raises no exception, so the first test on a fresh
            // profile still runs.
            Registry.CurrentUser.DeleteSubKeyTree(Resource.ASCLIENT_REGKEY, false);
        }

        [Fact]
        public void StartShowsWelcomeAndRestoresSettingsSavedFromTheControls()
        {
            ASClientWizard first = SaveSettings("Test Signer", true, "Test Recipient", false);
            // A form opened with Show is disposed when it closes, which shows that SaveSettings
            // closed it and did not leave it open.
            Assert.True(first.IsDisposed);

            ASClientWizard wizard = Start();
            Assert.Equal("Настройка StyxCrypto ActiveX", wizard.Text);
            Assert.True(Field<WizardPage>(wizard, "pageWelcome").Visible);
            Assert.False(Field<WizardPage>(wizard, "pageSign").Visible);
            Assert.False(WizardButton(wizard, "btBack").Enabled);
            Assert.True(WizardButton(wizard, "btNext").Enabled);
            Assert.Equal("Test Signer", Field<TextBox>(wizard, "tbSignName").Text);
            Assert.Equal("Test Recipient", Field<TextBox>(wizard, "tbEncryptName").Text);
            // The encryption group is enabled because the encryption box was saved as checked.
            Assert.True(Field<CheckBox>(wizard, "cbEncrypt").Checked);
            Assert.True(Field<GroupBox>(wizard, "gbEncrypt").Enabled);
            Assert.False(Field<CheckBox>(wizard, "cbSilent").Checked);
            // The two certificates are found again from the saved names alone, because only the
            // names were set through the controls.
            Assert.Equal(Signer.Thumbprint, Field<X509Certificate2>(wizard, "signerCert").Thumbprint);
            Assert.Equal(Recipient.Thumbprint, Field<X509Certificate2>(wizard, "encryptCert").Thumbprint);
            wizard.Close();
        }

        [Fact]
        public void SaveWritesSerialsAndFlagsAndSkipsEncryptionSerialWhenEncryptionIsOff()
        {
            SaveSettings("Test Signer", true, "Test Recipient", true);
            ASClientWizard wizard = Start();
            wizard.Save();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resource.ASCLIENT_REGKEY))
            {
                Assert.Equal(Signer.SerialNumber, key.GetValue(Resource.REGKEY_VALUE_SIGNCERTNUM));
                Assert.Equal(Recipient.SerialNumber, key.GetValue(Resource.REGKEY_VALUE_CRYPTCERTNUM));
                // The flags are stored as DWord 1 or 0, while the serial numbers are compared as
                // strings.
                Assert.Equal(1, key.GetValue(Resource.REGKEY_VALUE_ENCRYPT));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind(Resource.REGKEY_VALUE_ENCRYPT));
                Assert.Equal(1, key.GetValue(Resource.REGKEY_VALUE_SILENT));
            }

            Field<CheckBox>(wizard, "cbEncrypt").Checked = false;
            Field<CheckBox>(wizard, "cbSilent").Checked = false;
            // The key is removed first, so a missing encryption serial afterwards proves that this
            // Save skipped it and that no value is left from the first Save.
            Registry.CurrentUser.DeleteSubKeyTree(Resource.ASCLIENT_REGKEY);
            wizard.Save();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resource.ASCLIENT_REGKEY))
            {
                Assert.Equal(Signer.SerialNumber, key.GetValue(Resource.REGKEY_VALUE_SIGNCERTNUM));
                Assert.Null(key.GetValue(Resource.REGKEY_VALUE_CRYPTCERTNUM));
                Assert.Equal(0, key.GetValue(Resource.REGKEY_VALUE_ENCRYPT));
                Assert.Equal(0, key.GetValue(Resource.REGKEY_VALUE_SILENT));
            }
            wizard.Close();
        }

        [Fact]
        public void NextFollowsTheFormsRulesOnTheSigningAndEncryptionPages()
        {
            // No certificate has this name, so the signing page cannot find a signer and Next must
            // stay off.
            SaveSettings("Nobody Matches", true, "Nobody Matches", true);
            ASClientWizard wizard = Start();
            Button back = WizardButton(wizard, "btBack");
            Button next = WizardButton(wizard, "btNext");
            next.PerformClick();
            Assert.True(Field<WizardPage>(wizard, "pageSign").Visible);
            Assert.False(Field<WizardPage>(wizard, "pageWelcome").Visible);
            Assert.True(back.Enabled);
            // The form turns Next off only after SwitchTo has turned it on and raised
            // AfterSwitchPages.
            Assert.False(next.Enabled);
            back.PerformClick();
            Assert.True(Field<WizardPage>(wizard, "pageWelcome").Visible);
            // SwitchTo turns Next back on for every page, so the welcome page needs no handler of
            // its own.
            Assert.True(next.Enabled);
            // Closing the form saves this name, and the restarted form then finds the signer.
            Field<TextBox>(wizard, "tbSignName").Text = "Test Signer";
            wizard.Close();

            wizard = Start();
            next = WizardButton(wizard, "btNext");
            next.PerformClick();
            Assert.True(next.Enabled);
            next.PerformClick();
            Assert.True(Field<WizardPage>(wizard, "pageEncrypt").Visible);
            // Encryption is still on from SaveSettings and its name matches nothing, so Next is
            // off on this page.
            Assert.False(next.Enabled);
            CheckBox encrypt = Field<CheckBox>(wizard, "cbEncrypt");
            encrypt.Checked = false;
            Assert.True(next.Enabled);
            encrypt.Checked = true;
            Assert.False(next.Enabled);
            // Going back and forward again checks that the unchecked state is read again when the
            // page is entered, and not only when the box changes.
            encrypt.Checked = false;
            WizardButton(wizard, "btBack").PerformClick();
            next.PerformClick();
            Assert.True(next.Enabled);
            next.PerformClick();
            Assert.True(Field<WizardPage>(wizard, "pageFinish").Visible);
            // ShowPage gives Next the Finish caption when the selected index is the last one,
            // Count - 1.
            Assert.Equal("Готово", next.Text);
            wizard.Close();
        }

        [Fact]
        public void CancelClosesTheWizardOnlyWhenTheUserAnswersYes()
        {
            ASClientWizard wizard = Start();
            Button cancel = WizardButton(wizard, "btCancel");
            // Answering No keeps the form open. The returned caption shows that the question box
            // uses the wizard's title.
            Assert.Equal(wizard.Text, ClickAndAnswer(cancel, box => box.DialogResult = DialogResult.No));
            Assert.False(wizard.IsDisposed);
            Assert.True(wizard.Visible);
            ClickAndAnswer(cancel, box => box.DialogResult = DialogResult.Yes);
            Assert.True(wizard.IsDisposed);
        }

        [Fact]
        public void FinishWritesTheRegistryAndClosesTheWizard()
        {
            // With encryption off, Finish must save the signer but no encryption serial.
            SaveSettings("Test Signer", false, "Test Recipient", true);
            ASClientWizard wizard = Start();
            Button next = WizardButton(wizard, "btNext");
            next.PerformClick();
            next.PerformClick();
            next.PerformClick();
            // After three clicks the last page is shown, so this click takes the Finish branch of
            // btNext_Click. The modal window opened by that click is answered with OK before the
            // form closes.
            Assert.Equal(wizard.Text, ClickAndAnswer(next, box => box.DialogResult = DialogResult.OK));
            Assert.True(wizard.IsDisposed);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resource.ASCLIENT_REGKEY))
            {
                Assert.Equal(Signer.SerialNumber, key.GetValue(Resource.REGKEY_VALUE_SIGNCERTNUM));
                Assert.Equal(0, key.GetValue(Resource.REGKEY_VALUE_ENCRYPT));
                Assert.Null(key.GetValue(Resource.REGKEY_VALUE_CRYPTCERTNUM));
            }
        }

        [Fact]
        public void CertificateLookupsFindTheFirstSubjectMatchInTheirOwnStore()
        {
            ASClientWizard wizard = Start();
            Assert.Equal(Signer.Thumbprint, wizard.GetSignerCert("Test Signer").Thumbprint);
            Assert.Null(wizard.GetSignerCert("Nobody Matches"));
            Assert.Equal(Recipient.Thumbprint, wizard.GetEncryptCert("Test Recipient").Thumbprint);
            // The signer sits only in the personal store, so a lookup in the address book by its
            // name finds nothing.
            Assert.Null(wizard.GetEncryptCert("Test Signer"));
            wizard.Close();
        }

        [Fact]
        public void SearchFieldsTurnBrowseOnAndStoreOnlyNonEmptyText()
        {
            ASClientWizard wizard = Start();
            // The encryption box is checked so that the encryption group is enabled. A control in
            // a disabled group reads Enabled as false, which would make the browse check fail.
            Field<CheckBox>(wizard, "cbEncrypt").Checked = true;
            foreach (string name in new[] { "Sign", "Encrypt" })
            {
                TextBox search = Field<TextBox>(wizard, "tb" + name + "Name");
                Button browse = Field<Button>(wizard, "bt" + name + "Browse");
                search.Text = "Kept " + name;
                Assert.True(browse.Enabled);
                // The text is emptied last. The restarted form still shows "Kept ..." because
                // empty text is not stored.
                search.Text = "";
                Assert.False(browse.Enabled);
            }
            wizard.Close();

            wizard = Start();
            Assert.Equal("Kept Sign", Field<TextBox>(wizard, "tbSignName").Text);
            Assert.Equal("Kept Encrypt", Field<TextBox>(wizard, "tbEncryptName").Text);
            wizard.Close();
        }

        [Fact]
        public void BrowseTakesTheChosenCertificateAndCancelKeepsTheChoice()
        {
            // Neither saved name matches a certificate, so any certificate the form holds
            // afterwards must come from the browse dialog.
            SaveSettings("Nobody Matches", false, "Nobody Matches", true);
            ASClientWizard wizard = Start();
            Button next = WizardButton(wizard, "btNext");
            next.PerformClick();
            TextBox signName = Field<TextBox>(wizard, "tbSignName");
            signName.Text = "Test Signer";
            // Browse opens the selection list. ChooseFirst picks the only matching row, and the
            // search box then takes the name of the chosen certificate.
            ClickAndAnswer(Field<Button>(wizard, "btSignBrowse"), ChooseFirst);
            Assert.Equal("ASClientWizard Test Signer", signName.Text);
            Assert.True(next.Enabled);
            // Cancelling the dialog returns an empty collection, and the certificate already
            // chosen stays.
            ClickAndAnswer(Field<Button>(wizard, "btSignBrowse"), dialog => dialog.DialogResult = DialogResult.Cancel);
            Assert.Equal(Signer.Thumbprint, Field<X509Certificate2>(wizard, "signerCert").Thumbprint);
            Assert.True(next.Enabled);

            next.PerformClick();
            Field<CheckBox>(wizard, "cbEncrypt").Checked = true;
            Assert.True(Field<GroupBox>(wizard, "gbEncrypt").Enabled);
            Field<TextBox>(wizard, "tbEncryptName").Text = "Test Recipient";
            ClickAndAnswer(Field<Button>(wizard, "btEncryptBrowse"), ChooseFirst);
            Assert.Equal("ASClientWizard Test Recipient", Field<TextBox>(wizard, "tbEncryptName").Text);
            Assert.Equal(Recipient.Thumbprint, Field<X509Certificate2>(wizard, "encryptCert").Thumbprint);
            Assert.True(next.Enabled);
            wizard.Close();
        }

        /// <summary>
        /// The store is opened for writing because Add needs write access. Close ends the session
        /// so the change is kept.
        /// </summary>
        private static void AddToStore(StoreName name, X509Certificate2 certificate)
        {
            X509Store store = new X509Store(name, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>Opens the wizard as Program.Main does, so that Load runs Init.</summary>
        private static ASClientWizard Start()
        {
            ASClientWizard wizard = new ASClientWizard();
            wizard.Show();
            // DoEvents handles the messages Show has posted, so that Load and the wizard's first
            // ShowPage have run before the test continues.
            Application.DoEvents();
            return wizard;
        }

        /// <summary>Sets the saved settings through a wizard's controls and closes it, which saves them.</summary>
        private static ASClientWizard SaveSettings(string signName, bool encrypt, string encryptName, bool silent)
        {
            ASClientWizard wizard = Start();
            Field<TextBox>(wizard, "tbSignName").Text = signName;
            Field<CheckBox>(wizard, "cbEncrypt").Checked = encrypt;
            Field<TextBox>(wizard, "tbEncryptName").Text = encryptName;
            Field<CheckBox>(wizard, "cbSilent").Checked = silent;
            // The closed form is returned so that callers can check it was disposed.
            wizard.Close();
            return wizard;
        }

        /// <summary>
        /// The list is found by its type, because the dialog's controls have no names. Items[0]
        /// expects at least one listed certificate.
        /// </summary>
        private static void ChooseFirst(Form dialog)
        {
            foreach (Control control in dialog.Controls)
            {
                if (control is ListView)
                {
                    ((ListView)control).Items[0].Selected = true;
                }
            }
            // Setting DialogResult on a modal form closes it, and ShowDialog then returns OK.
            dialog.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clicks the button, lets answer close the modal window that the click opens, and returns
        /// that window's caption; null when no modal window opened.
        /// </summary>
        private static string ClickAndAnswer(Button button, Action<Form> answer)
        {
            Form owner = button.FindForm();
            string caption = null;
            // A Windows Forms timer ticks on the UI thread. It therefore keeps firing inside the
            // message loop of the modal window while PerformClick is still waiting.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        // The owner is skipped, so only the window opened by the click is
                        // answered. The timer is stopped first so that each click gets only one
                        // answer.
                        if (open != owner && open.Modal)
                        {
                            timer.Stop();
                            caption = open.Text;
                            answer(open);
                            return;
                        }
                    }
                };
                timer.Start();
                // This call returns only after the modal window closes. If no window opens, it
                // returns at once and caption stays null.
                button.PerformClick();
            }
            return caption;
        }

        private static Button WizardButton(ASClientWizard wizard, string name)
        {
            // The buttons are looked up in the wizard control's collection by the names its
            // constructor gave them. A name that is not there gives null.
            return (Button)Field<WizardControl>(wizard, "ASClientWiz").Controls[name];
        }

        private static T Field<T>(object owner, string name)
        {
            // Only fields declared on the runtime type are searched. If the name is not found,
            // GetField returns null and the GetValue call throws a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
