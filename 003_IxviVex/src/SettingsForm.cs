/*
 * Copies the settings dialog's control values into ActApp.Settings and saves them as XML, and
 * handles the dialog's other events: field validation, enabling proxy fields, filling template
 * paths from the database, access checks when the form is first activated, and link clicks.
 * SaveSettings compares each control with its stored value and assigns only the values that
 * differ. Any difference sets configChanged, so the file is written only when at least one value
 * changed. ActSettings holds activation and trial state apart from ActApp.Settings. SaveSettings
 * copies that state across, and the username prompt can refresh it through an activation request.
 * The Validating handlers report problems through validationErrors and cancel the event so focus
 * stays on the bad field.
 */
using System;
using System.Windows.Forms;
using IxviVex;
using IxviVex.ActivationServer;

namespace CTJZ0pDIEK1NSVX5QP
{
partial class SettingsForm : Form
{
    // ==================

    private Boolean SaveSettings(String path)
    {
        // Set to true on any difference; at the end it decides whether trial state is copied and
        // writeXmlConfiguration runs.
        Boolean configChanged = false;
        // Captured before the checkbox value is copied into settings. The auto-check block near
        // the end compares this old state with the checkbox to see a transition, and reading
        // ActApp.Settings after the copy would never show one.
        Boolean autoCheckWasOn = ActApp.Settings.AutoCheck4Replies;

        #region "check user name and activation"

        // The user is asked only when the username was edited and m5vJeBFLA8 is true. Otherwise
        // the name is copied further down with no activation request.
        if (ActApp.Settings.Username != usernameBox.Text && m5vJeBFLA8)
        {
            // Yes stores the name and requests an activation code. No falls through, so the name
            // is still saved below. Cancel returns false before any setting has been touched, and
            // the dialog can stay open.
            DialogResult drResult = System.Windows.Forms.MessageBox.Show(StringTable.StringTable.WBPbIhuf66(89456),
                             StringTable.StringTable.WBPbIhuf66(89640),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
            if (drResult == DialogResult.Yes)
            {
                ActApp.Settings.Username = usernameBox.Text;
                SMSforACT_Activation activation = new SMSforACT_Activation();
                // A null or empty code leaves ActSettings unchanged, but configChanged is still
                // set because the username changed.
                String activationCode = activation.activateSMSforACT(usernameBox.Text);
                if (!String.IsNullOrEmpty(activationCode))
                {
                    ActSettings.Activation_Code = activationCode;
                    ActSettings.Is_Activated = true;
                }
                configChanged = true;
            }
            else
                if (drResult == DialogResult.Cancel) // do not leave!
                return false;
        }

        // Pushes activation state from ActSettings into the stored settings, whether it was just
        // obtained above or set earlier.
        if (ActApp.Settings.Is_Activated != ActSettings.Is_Activated
            || ActApp.Settings.Activation_Code != ActSettings.Activation_Code)
        {
            ActApp.Settings.Is_Activated = ActSettings.Is_Activated;
            ActApp.Settings.Activation_Code = ActSettings.Activation_Code;
            configChanged = true;
        }

        #endregion

        #region "inc email credentials"

        // After Yes above, the two values already match and nothing happens here. After No, the
        // new name is stored without activation.
        if (ActApp.Settings.Username != usernameBox.Text)
        {
            ActApp.Settings.Username = usernameBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.Password != PasswordBox.Text)
        {
            ActApp.Settings.Password = PasswordBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.EmailViaOutlook != outlookRadio.Checked)
        {
            ActApp.Settings.EmailViaOutlook = outlookRadio.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.EmailViaIxviVex != ixviVexRadio.Checked)
        {
            ActApp.Settings.EmailViaIxviVex = ixviVexRadio.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.EmailViaSMTP != smtpRadio.Checked)
        {
            ActApp.Settings.EmailViaSMTP = smtpRadio.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.Email_Server != emailServerTextBox.Text)
        {
            ActApp.Settings.Email_Server = emailServerTextBox.Text;
            configChanged = true;
        }

        // The control's decimal value is compared directly and converted to Int32 only when it is
        // stored; for example, 587 is stored as 587.
        if (ActApp.Settings.Email_Port != ProxyPortInput.Value)
        {
            ActApp.Settings.Email_Port = Convert.ToInt32(ProxyPortInput.Value);
            configChanged = true;
        }

        if (ActApp.Settings.Email_Username != emailUsernameTextBox.Text)
        {
            ActApp.Settings.Email_Username = emailUsernameTextBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.Email_Password != emailPasswordTextBox.Text)
        {
            ActApp.Settings.Email_Password = emailPasswordTextBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.AutoCheck4Replies != autoCheckRepliesCheckBox.Checked)
        {
            ActApp.Settings.AutoCheck4Replies = autoCheckRepliesCheckBox.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.EmailReplies != emailRepliesCheckBox.Checked)
        {
            ActApp.Settings.EmailReplies = emailRepliesCheckBox.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.IncludeOriginalTextInReply != includeOriginalTextCheckBox.Checked)
        {
            ActApp.Settings.IncludeOriginalTextInReply = includeOriginalTextCheckBox.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.Email_SSL != emailSslCheckBox.Checked)
        {
            ActApp.Settings.Email_SSL = emailSslCheckBox.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.Email_TLS != emailTlsCheckBox.Checked)
        {
            ActApp.Settings.Email_TLS = emailTlsCheckBox.Checked;
            configChanged = true;
        }

        #endregion

        #region "new proxy settings"

        if (ActApp.Settings.Proxy_Server != ProxyHostBox.Text)
        {
            ActApp.Settings.Proxy_Server = ProxyHostBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.Proxy_Port != AmountInput.Value)
        {
            // The decimal value is converted to Int16 for storage; for example, 8080 is stored as
            // 8080.
            ActApp.Settings.Proxy_Port = Convert.ToInt16(AmountInput.Value);
            configChanged = true;
        }

        if (ActApp.Settings.Proxy_Username != ProxyUserBox.Text)
        {
            ActApp.Settings.Proxy_Username = ProxyUserBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.Proxy_Password != ProxyPasswordBox.Text)
        {
            ActApp.Settings.Proxy_Password = ProxyPasswordBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.Proxy_Domain != proxyDomainTextBox.Text)
        {
            ActApp.Settings.Proxy_Domain = proxyDomainTextBox.Text;
            configChanged = true;
        }

        #endregion

        #region "check activation"

        // Compares only the code. If the earlier activation block already copied it, no difference
        // is found here.
        if
            (ActApp.Settings.Activation_Code   != ActSettings.Activation_Code)
        {
            ActApp.Settings.Activation_Code = ActSettings.Activation_Code;
            ActApp.Settings.Is_Activated    = ActSettings.Is_Activated;
            configChanged = true;
        }

        #endregion

        #region "update debug mode check box"

        if (ActApp.Settings.DebugMode != debugModeCheckBox.Checked)
        {
            ActApp.Settings.DebugMode = debugModeCheckBox.Checked;
            configChanged = true;
        }

        #endregion

        #region "default proxy settings"

        if (ActApp.Settings.DefaultProxySettings != UseProxyCheck.Checked)
        {
            ActApp.Settings.DefaultProxySettings = UseProxyCheck.Checked;
            configChanged = true;
        }

        #endregion

        #region "check autocheck 4 email replies"

        // Both sides are compared as Int16, so a minutes value equal to the stored one leaves
        // configChanged untouched.
        if (ActApp.Settings.AutoCheck4RepliesWaitMinutes != Convert.ToInt16(autoCheckMinutesUpDown.Value))
        {
            ActApp.Settings.AutoCheck4RepliesWaitMinutes = Convert.ToInt16(autoCheckMinutesUpDown.Value);
            configChanged = true;
        }

        // Only a change of the checkbox state starts or stops auto-checking. If it stays on while
        // the minutes change, only the stored minutes value is updated.
        if (autoCheckWasOn == true && autoCheckRepliesCheckBox.Checked == false)
        {
            ActApp.disableAutoCheck4Replies();
        }
        else if (autoCheckWasOn == false && autoCheckRepliesCheckBox.Checked == true)
        {
            ActApp.enableAutoCheck4Replies(Convert.ToInt16(autoCheckMinutesUpDown.Value));
        }

        #endregion

        #region "inc activity templates"

        if (ActApp.Settings.DefaultActivityTemplate != TemplatePathBox.Text)
        {
            ActApp.Settings.DefaultActivityTemplate = TemplatePathBox.Text;
            configChanged = true;
        }

        if (ActApp.Settings.UseActivityTypeTemplates != rememberCheck.Checked)
        {
            ActApp.Settings.UseActivityTypeTemplates = rememberCheck.Checked;
            configChanged = true;
        }

        if (ActApp.Settings.DefaultTemplate != LogoPathBox.Text)
        {
            ActApp.Settings.DefaultTemplate = LogoPathBox.Text;
            configChanged = true;
        }

        #endregion

        #region "reply address"

        if (ActApp.Settings.ReplyToEmailAddress != replyAddressTextBox.Text)
        {
            // SaveReplyAddress runs before the assignment below, so it receives the new address
            // while ActApp.Settings still holds the old one.
            SaveReplyAddress(ActApp, replyAddressTextBox.Text);

            ActApp.Settings.ReplyToEmailAddress = replyAddressTextBox.Text;
            configChanged = true;
        }

        #endregion

        #region "new default Country values"

        // With no selected item, text typed into the combo is not saved, because the cast below
        // needs a Country item.
        if (CountryCombo.SelectedItem != null)
        {
            if (CountryCombo.Text != ActApp.Settings.DefaultCountry_Name)
            {
                ActApp.Settings.DefaultCountry_Name = CountryCombo.Text;
                configChanged = true;
            }

            Int32 newDefaultCountryValue = ((Country)CountryCombo.SelectedItem).CountryCode;
            if (ActApp.Settings.DefaultCountry != newDefaultCountryValue)
            {
                ActApp.Settings.DefaultCountry = newDefaultCountryValue;
                configChanged = true;
            }
        }

        if (ActApp.Settings.IncludeCountryCode != includeCountryCodeCheckBox.Checked)
        {
            ActApp.Settings.IncludeCountryCode = includeCountryCodeCheckBox.Checked;
            configChanged = true;
        }

        #endregion

        #region "reply logging"

        if (ActApp.Settings.ReplyLogging != AcceptTermsCheck.Checked)
        {
            ActApp.Settings.ReplyLogging = AcceptTermsCheck.Checked;
            configChanged = true;
        }

        #endregion

        #region "new trial info"

        // Trial state is copied only together with some other change, so a change in trial state
        // alone is not written.
        if (configChanged == true)
        {
            ActApp.Settings.inTrial = ActSettings.inTrial;
            ActApp.Settings.trialToken = ActSettings.trialToken;
            ActApp.writeXmlConfiguration(path);
        }

        #endregion

        #region "return"

        // Returns true even when nothing was written; only Cancel in the username prompt gives
        // false.
        return true;

        #endregion
    }

    // ==================

    private void OnFormButtonClicked(object sender, EventArgs e)
    {
        Close();
    }

    private void HandleDialogButtonClick(Object c, EventArgs e)
    {
        Button button2Check = c as Button;
        // Only a button whose caption equals this string-table entry triggers loading; any other
        // button returns at once.
        Boolean bReturn = (button2Check.Text == StringTable.StringTable.WBPbIhuf66(89730));

        if (bReturn == false) return;

        LoadSettingsFromDatabase();
        return;
    }

    // ==================

    private void LoadSettingsFromDatabase()
    {
        String defaultTemplate;
        String activityTemplate;

        Boolean useActivityTypeTemplates = false;

        // If initialisation fails, the form is left unchanged and registerButton stays visible.
        if (ActApp.InitialiseDatabase(out defaultTemplate, out activityTemplate, out useActivityTypeTemplates) == false)
            return;

        registerButton.Visible = false;

        // Database values fill only empty boxes, so paths the user has already entered are kept.
        if (!String.IsNullOrEmpty(defaultTemplate) && String.IsNullOrEmpty(LogoPathBox.Text))
            LogoPathBox.Text = defaultTemplate;
        if (!String.IsNullOrEmpty(activityTemplate) && String.IsNullOrEmpty(TemplatePathBox.Text))
            TemplatePathBox.Text = activityTemplate;

        // Can only turn the checkbox on; a false from the database never clears it.
        if (useActivityTypeTemplates)
            rememberCheck.Checked = useActivityTypeTemplates;
    }

    // ==================

    private void UpdateProxyFieldStates (object sender, EventArgs e)
    {
        // When UseProxyCheck is checked (stored as DefaultProxySettings), the manual proxy fields
        // are switched off. The port input is made read-only rather than disabled.
        ProxyHostBox.Enabled       = !UseProxyCheck.Checked;
        AmountInput.ReadOnly       = !UseProxyCheck.Checked;
        proxyDomainTextBox.Enabled = !UseProxyCheck.Checked;
        ProxyPasswordBox.Enabled   = !UseProxyCheck.Checked;
        ProxyUserBox.Enabled       = !UseProxyCheck.Checked;
    }

    private void ValidateDatabaseAccess(object sender, EventArgs e)
    {
        // Unsubscribes itself first, so these checks run only on the form's first activation.
        Activated -= ValidateDatabaseAccess;

        // Continues only while registerButton shows this particular caption.
        if (registerButton.Text != StringTable.StringTable.WBPbIhuf66(89754))
            return;

        // A user who is not an administrator sees one of two messages, chosen by IsSubscriber, and
        // the register button is disabled in both cases.
        if (ActApp.ac.actfwk.CurrentUser.Role != ActApp.ac.actfwk.Roles.Role_Administrator)
        {
            Boolean IamSubscriber = ActApp.ac.actfwk.ActDatabase.IsSubscriber;
            if (IamSubscriber)
                System.Windows.Forms.MessageBox.Show(StringTable.StringTable.WBPbIhuf66(89778), StringTable.StringTable.WBPbIhuf66(90138), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else
                System.Windows.Forms.MessageBox.Show(StringTable.StringTable.WBPbIhuf66(90158), StringTable.StringTable.WBPbIhuf66(90504), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            registerButton.Enabled = false;
            return;
        }

        // An administrator is blocked only on a subscriber database.
        if (ActApp.ac.actfwk.ActDatabase.IsSubscriber)
        {
            System.Windows.Forms.MessageBox.Show(StringTable.StringTable.WBPbIhuf66(90524), StringTable.StringTable.WBPbIhuf66(90816), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            registerButton.Enabled = false;
        }
    }

    private void OnAutoCheckChanged(Object c, EventArgs e)
    {
        autoCheckMinutesUpDown.Enabled = autoCheckRepliesCheckBox.Checked;
    }

    private void ValidateRequiredField(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Shared Validating handler for required fields. Empty text sets the error and cancels the
        // event, which keeps focus on the control. Non-empty text clears the error by setting an
        // empty string.
        Control controlClass = sender as Control;
        if (String.IsNullOrEmpty(controlClass.Text))
        {
            validationErrors.SetError ( controlClass, StringTable.StringTable.WBPbIhuf66(90836));
            e.Cancel = true;
        }
        else
            validationErrors.SetError ( controlClass, "");
    }

    private void ValidateServerAndPort(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // A port below 1 is rejected only when a server name is entered; with an empty server a
        // port of 0 passes.
        if (!String.IsNullOrEmpty(emailServerTextBox.Text) && (ProxyPortInput.Value < 1))
        {
            validationErrors.SetError(ProxyPortInput, "Email port can't less than 1!");
            e.Cancel = true;
        }
        else
            validationErrors.SetError(ProxyPortInput, "");
    }

    private void ValidateProxyServerAndPort(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Same rule as for email: the proxy port must be at least 1 only when a proxy host is
        // entered.
        if (!String.IsNullOrEmpty(ProxyHostBox.Text) && (AmountInput.Value < 1))
        {
            validationErrors.SetError(AmountInput, StringTable.StringTable.WBPbIhuf66(90918));
            e.Cancel = true;
        }
        else
            validationErrors.SetError(AmountInput, "");
    }

    private void OnNewAccountLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        IxviVex.ActClass2.open_WebPage_InDefaultBrowser(ActApp.newaccount_link);
    }

    private void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        IxviVex.ActClass2.open_WebPage_InDefaultBrowser(ActApp.smssupport_link);
    }

    private void OnWebLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // The link's own text is placed between two string-table fragments to build the address
        // that is opened.
        IxviVex.ActClass2.open_WebPage_InDefaultBrowser(StringTable.StringTable.WBPbIhuf66(90968) + trialAccountLink.Text + StringTable.StringTable.WBPbIhuf66(90986));
    }
}
}
