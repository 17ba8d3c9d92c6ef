/*
 * Event handlers and helpers for the SMS alert settings dialog. A dual-mode button either checks
 * credit or calls the activation service and stores the returned code in ActSettings, and the
 * trial link either opens a web page or runs a registration dialog. ConfirmAndSave blocks loading
 * unless the database passes the subscriber and role checks, LoadAlertSettings resets
 * AlertSettings to weekday defaults and clears the alert panels, and AddAlertControl appends one
 * ctlAlert per click. Data files sit in a folder under the plugins folder that GetSmsDataDirectory
 * creates on demand.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using IxviVex;
using TrialSignup;
using Strings = NpjBrfBvflTis5LpTjx.StringTable;

namespace CTJZ0pDIEK1NSVX5QP
{
    internal partial class SettingsForm : Form
    {
        #region settings_AlertDetails

        // Browse
        private void BrowseTemplate(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Strings.WBPbIhuf66(91042);
            dlg.Filter = Strings.WBPbIhuf66(91150);

            // The dialog opens in the context's template path, and only an OK result writes the
            // chosen file into TemplatePathBox, so cancelling leaves the box unchanged.
            dlg.InitialDirectory = ActApp.Context.templatepath;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                TemplatePathBox.Text = dlg.FileName;
            }
        }

        // Activation or credit check
        private void ActivateSms(object sender, EventArgs e)
        {
            // One button serves two modes, chosen by comparing its caption with a table string:
            // when they differ, the click only reports available credit from the form's
            // credentials, proxy fields and AmountInput, then returns.
            bool activate = AreStringsEqual(ActivateButton.Text, Strings.WBPbIhuf66(91202));
            if (!activate)
            {
                ShowMessage(ActApp.CheckAvailableCredit(usernameBox.Text, PasswordBox.Text, ProxyHostBox.Text, (int)AmountInput.Value, UseProxyCheck.Checked, ProxyUserBox.Text, ProxyPasswordBox.Text), Strings.WBPbIhuf66(91462), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Activation needs a username; an empty box shows an error and stops before any
            // service call.
            if (string.IsNullOrEmpty(usernameBox.Text))
            {
                ShowMessage(Strings.WBPbIhuf66(91304), Strings.WBPbIhuf66(91422), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            var scl = new IxviVex.ActivationServer.SMSforACT_Activation();
            // With UseProxyCheck ticked the default web proxy is used; otherwise a host in
            // ProxyHostBox builds an explicit proxy, with credentials only when a proxy user is
            // given, and with neither no proxy is assigned.
            if (UseProxyCheck.Checked)
            {
                scl.Proxy = (IWebProxy)GetDefaultWebProxy();
            }
            else if (!IsStringEmpty(ProxyHostBox.Text))
            {
                // The port goes through Convert.ToInt16, so a value above 32767 throws
                // OverflowException before the WebProxy is built.
                WebProxy proxy = new WebProxy(ProxyHostBox.Text, (int)Convert.ToInt16(ProxyPortInput.Value));
                if (UseProxyCheck.Checked)
                {
                    proxy.UseDefaultCredentials = true;
                }
                else if (!IsStringEmpty(ProxyUserBox.Text))
                {
                    proxy.Credentials = new NetworkCredential(ProxyUserBox.Text, ProxyPasswordBox.Text);
                }
                scl.Proxy = proxy; // for firewall
            }

            // A non-empty reply counts as success: the code is stored, the activated flag set, the
            // trial token and trial flag cleared, m5vJeBFLA8 reset and the status label emptied. A
            // null or empty reply changes nothing and shows no message.
            var str = scl.activateSMSforACT(usernameBox.Text);
            if (!string.IsNullOrEmpty(str))
            {
                MessageBox.Show(Strings.WBPbIhuf66(91222));
                ActSettings.Activation_Code = str;
                ActSettings.Is_Activated = true;
                m5vJeBFLA8 = false;
                ActSettings.trialToken = "";
                ActSettings.inTrial = false;
                StatusLabel.Text = "";
            }
        }

        #endregion settings_AlertDetails

        #region *** select path
        private void OnTrialLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A configured trial link is just opened; only when it is blank does the form run the
            // registration dialog for the current user's record.
            if (!String.IsNullOrWhiteSpace(ActApp.trialaccount_link))
            {
                OpenWebPage(ActApp.trialaccount_link);
            }
            else
            {
                // model dialog for owner
                var frm = new RegistrationForm(ActApp.Context, ActApp.Context.Users.get_MyRecord());
                // On OK the dialog's email, location and token go into ActApp.Settings with
                // inTrial set, the link is disabled so it cannot be clicked again, and the SMS
                // username and password boxes are blanked.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    ActApp.Settings.inTrial = true;
                    ActApp.Settings.trialEmail = frm.Email;
                    ActApp.Settings.trialLocation = frm.TrialLocation;
                    ActApp.Settings.trialToken = frm.TrialToken;
                    StatusLabel.Text = frm.Result.ToString();
                    TrialAccountLink.Enabled = false;
                    PasswordBox.Text = usernameBox.Text = string.Empty;
                }
            }
        }
        #endregion *** select path

        #region Database

        private void BrowseLogPath(object sender, EventArgs e)
        {
            var dig = new OpenFileDialog();
            dig.Title = Strings.WBPbIhuf66(91518);
            dig.Filter = Strings.WBPbIhuf66(91576);
            // Unlike BrowseTemplate, the start folder comes from GetTemplatePath and the result
            // goes to LogoPathBox.
            dig.InitialDirectory = (string)GetTemplatePath(ActApp.Context);
            var result = dig.ShowDialog();
            if (result == DialogResult.OK)
            {
                LogoPathBox.Text = dig.FileName;
            }
        }

        private void ConfirmAndSave(object sender, EventArgs e)
        {
            // The checks run only while ActApp is not initialised; once initialised the method
            // goes straight to LoadSettings.
            if (!ActApp.isInitialised())
            {
                // Subscriber databases are refused: a warning, Cancel as the dialog result, and
                // the form closes.
                if (ActApp.Context.actfwk.ActDatabase.IsSubscriber)
                {
                    ShowMessage(Strings.WBPbIhuf66(91672), Strings.WBPbIhuf66(92434), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

                Act.Framework.Users.User currentUser = ActApp.Context.actfwk.CurrentUser;
                // Only the administrator and manager roles may continue; any other role gets the
                // same cancel-and-close path.
                if (currentUser.Role != ActApp.Context.actfwk.Roles.Role_Administrator && currentUser.Role != ActApp.Context.actfwk.Roles.Role_Manager)
                {
                    ShowMessage(Strings.WBPbIhuf66(92454), Strings.WBPbIhuf66(93216), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

                // The user must confirm before settings are read from the database; OK loads them,
                // anything else cancels and closes the form.
                DialogResult userresult = MessageBox.Show(Strings.WBPbIhuf66(93236), Strings.WBPbIhuf66(93646), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (userresult == DialogResult.OK)
                {
                    LoadSettingsFromDatabase();
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }

            LoadSettings();
        }

        #endregion Database

        #region Contextual

        private void OnTermsCheckedChanged(object sender, EventArgs e)
        {
            // Proceed is enabled exactly while the terms box is ticked; unticking disables it
            // again.
            ProceedButton.Enabled = AcceptTermsCheck.Checked;
        }

        private void OpenSettingsFile(object sender, EventArgs e)
        {
            // The path is ApplicationData joined to a table string by plain concatenation, so any
            // separator has to come from that string.
            string path = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Strings.WBPbIhuf66(93706));

            if (!File.Exists(path))
            {
                // A missing file is created empty and its stream closed at once, so the file
                // exists before it is handed to the default application.
                File.Create(path).Close();
            }
            if (File.Exists(path))
            {
                ActClass2.open_File_WithDefaultApplication(path);
            }
        }

        private void PopulateCountryList()
        {
            // DisplayMember and ValueMember name properties of the CountryCodeList items through
            // table strings.
            CountryCombo.DataSource = ActApp.CountryCodeList;
            CountryCombo.DisplayMember = Strings.WBPbIhuf66(91628);
            CountryCombo.ValueMember = Strings.WBPbIhuf66(91646);
        }

        private void SelectCountry(object sender, EventArgs e)
        {
            // The cached phone codes are refreshed first, and the typed text is saved before
            // rebinding because resetting DataSource may change the combo's text.
            ActApp.CacheCountryPhoneCodes(true, true);
            string countrycode = CountryCombo.Text;
            PopulateCountryList();

            // FindString returns the first item starting with the saved text, or -1 when none
            // does; for example, text matching no item sets SelectedIndex to -1 and clears the
            // selection.
            if (!string.IsNullOrEmpty(countrycode))
            {
                CountryCombo.SelectedIndex = CountryCombo.FindString(countrycode);
            }
        }

        #endregion

        #region Alerts

        private void AddAlertControl(object sender, EventArgs e)
        {
            IxviVex.SMS.Alert_Settings settings_alert = new IxviVex.SMS.Alert_Settings();
            // A new alert starts with lead time 10, the SMS credentials currently in the form,
            // fixed start and end times from the table and the local time zone id.
            settings_alert.Lead_Time = 10;
            SetSmsUsername(settings_alert, usernameBox.Text);
            settings_alert.SMS_Password = PasswordBox.Text;
            settings_alert.Task_StartTime = Strings.WBPbIhuf66(93788);
            settings_alert.Task_EndTime = Strings.WBPbIhuf66(93808);
            settings_alert.User_Timezone = (string)GetTimeZoneId(TimeZoneInfo.Local);

            ctlAlert alert = new ctlAlert(ActApp.Context, settings_alert);
            panelsFlow.Controls.Add(alert);
        }

        private void LoadAlertSettings(object sender, EventArgs e)
        {
            // Unsaved changes need confirmation; anything but OK returns with the current alert
            // settings untouched.
            if (hasPendingChanges)
            {
                DialogResult userresult = MessageBox.Show(Strings.WBPbIhuf66(93828), Strings.WBPbIhuf66(93980), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (userresult != DialogResult.OK)
                {
                    return;
                }
            }

            // A fresh AlertSettings replaces the old one, bound to the current database, host and
            // logged-on user; the password box is cleared in the same assignment so no earlier
            // password carries over.
            AlertSettings = new IxviVex.SMS.SMSAlerts_Settings();
            AlertSettings.Act_DatabaseName = ActApp.Context.actfwk.CurrentDatabase;
            AlertSettings.Act_DatabaseHost = (string)GetCurrentHost(ActApp.Context.actfwk);
            AlertSettings.Act_Username = ActUsernameBox.Text = ActApp.Context.actfwk.CurrentUser.UserLogOn;
            AlertSettings.Act_Password = ActPasswordBox.Text = string.Empty;

            // Defaults: Monday to Friday on, weekend off, a frequency of 5 and fixed window times
            // from the table.
            AlertSettings.Task_Monday = true;
            AlertSettings.Task_Tuesday = true;
            AlertSettings.Task_Wednesday = true;
            AlertSettings.Task_Thursday = true;
            AlertSettings.Task_Friday = true;
            AlertSettings.Task_Saturday = false;
            AlertSettings.Task_Sunday = false;
            AlertSettings.Task_StartTime = Strings.WBPbIhuf66(94048);
            AlertSettings.Task_EndTime = Strings.WBPbIhuf66(94068);

            AlertSettings.Task_Frequency = 5;
            // Clearing panelsFlow drops every ctlAlert added earlier, matching the fresh settings
            // object.
            panelsFlow.Controls.Clear();
            // taskStatusBox gets a prefix plus the database name, and BuildConnectionName later
            // reuses that text inside a file path.
            taskStatusBox.Text = string.Concat(Strings.WBPbIhuf66(94088), AlertSettings.Act_DatabaseName);
            DatabaseGroup.Text = string.Format(Strings.WBPbIhuf66(94124), AlertSettings.Act_DatabaseHost, AlertSettings.Act_DatabaseName);
        }

        #endregion Alerts

        private void BrowseSmsFile(object sender, EventArgs e)
        {
            OpenFileDialog dig = new OpenFileDialog();
            dig.Filter = Strings.WBPbIhuf66(94174);
            if (dig.ShowDialog() == DialogResult.OK)
            {
                // The chosen file goes to the LoadSettings overload that takes a path; a cancelled
                // dialog loads nothing.
                LoadSettings(dig.FileName);
            }
        }

        private string BuildConnectionName()
        {
            // For data directory D and status text T the result is D + T + a fixed suffix, so it
            // depends on whatever taskStatusBox holds at call time.
            string path = GetSmsDataDirectory() + taskStatusBox.Text + Strings.WBPbIhuf66(94246);
            return path;
        }

        private string GetSmsDataDirectory()
        {
            // The folder is created on first use, so callers get a path that exists;
            // CreateDirectory also builds any missing parent folders.
            string path = string.Concat((string)GetPluginsFolder(ActApp.Context), Strings.WBPbIhuf66(94258));

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        private void ConfirmExitSetup(object sender, EventArgs e)
        {
            // Only when the schedule changed and a task already exists must the user confirm:
            // Cancel aborts without saving, OK re-registers the weekly task first. Otherwise
            // settings are saved directly.
            if (HasScheduleChanges && TaskExists)
            {
                DialogResult userresult = MessageBox.Show(Strings.WBPbIhuf66(94294), Strings.WBPbIhuf66(94462), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (userresult == DialogResult.Cancel)
                {
                    return;
                }
                RegisterWeeklyTask();
            }

            SaveSettings();
        }
    }
}
