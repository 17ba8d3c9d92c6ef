/*
 * Runs the settings dialog's activation and save logic. LoadRegistration fetches trial
 * registration data on a background worker and hands it back through the event result.
 * RefreshPanels switches the layout between a restricted button view and the full settings view
 * when the alerts panel becomes visible. UpdateActivationStatus clears the activation flag
 * whenever the username box stops matching the stored username. SaveButtonClick then runs
 * validation, optional online activation and optional database initialisation before it writes the
 * settings file and closes the dialog with OK.
 */
namespace CTJZ0pDIEK1NSVX5QP
{
using StringTable = NpjBrfBvflTis5LpTjx.StringTable;
using TrialRegistration;
internal partial class SettingsForm : System.Windows.Forms.Form
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LoadRegistration(object c, System.ComponentModel.DoWorkEventArgs e)
    {
        RegistrationClient registrationClient = new RegistrationClient();
        // Blocking on Result is acceptable here because this DoWork handler runs on the
        // BackgroundWorker thread, not the UI thread; any exception is caught by BackgroundWorker
        // and surfaces in the completed event's Error instead of Result.
        IxviVex.Registration registration = registrationClient.FetchTrialAsync(ActApp.Settings.trialToken).Result;
        e.Result = registration;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RefreshPanels(object c, System.EventArgs e)
    {
        if (alertsFlowPanel.Visible)
        {
            // The handler detaches itself so that changing control visibility below cannot
            // re-enter it. Only the restricted branch reattaches it, so after the full view has
            // loaded once it no longer reacts to visibility changes.
            alertsFlowPanel.VisibleChanged -= RefreshPanels;
            // Comparing htAlert with null selects the restricted view. The full settings groups
            // and toolbar are hidden and the button panel fills the form.
            bool flag2 = AreHistoryTypesEqual(ActApp.htAlert, null);
            if (flag2)
            {
                DatabaseGroup.Visible = (activationGroup.Visible = (actionPanel.Visible = (toolStrip.Visible = false)));
                this.hasPendingChanges = false;
                this.buttonPanel.Visible = true;
                this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                this.databaseLabel.Visible = IsDatabaseSubscriber(ActApp.Context.actfwk.ActDatabase);
                // lastCheckLabel is shown only when the current user is neither an administrator
                // nor a manager.
                this.lastCheckLabel.Visible = (((Act.Framework.Roles.Role)GetUserRole(GetCurrentUser(ActApp.Context.actfwk)) != ActApp.Context.actfwk.Roles.Role_Administrator) && (ActApp.Context.actfwk.CurrentUser.Role != ((Act.Framework.Roles.RoleManager)GetFrameworkRoles(ActApp.Context.actfwk)).Role_Manager));
                // adminButton appears only when both labels are hidden, for example for an
                // administrator on a database where IsDatabaseSubscriber returns false.
                this.adminButton.Visible = ((!this.lastCheckLabel.Visible) && (!this.databaseLabel.Visible));
                alertsFlowPanel.VisibleChanged += new System.EventHandler(RefreshPanels);
                return;
            }
            this.buttonPanel.Visible = false;
            DatabaseGroup.Visible = (activationGroup.Visible = (actionPanel.Visible = (toolStrip.Visible = true)));
            string text = BuildConnectionName();
            // Saved settings are loaded from the path BuildConnectionName returns when that file
            // exists. Otherwise LoadAlertSettings fills the form with its own values.
            if (System.IO.File.Exists(text))
            {
                LoadSettings(text);
            }
            else
            {
                LoadAlertSettings(null, null);
            }
            this.hasPendingChanges = true;
            this.currentSettings = this.AlertSettings;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateActivationStatus(object c, System.EventArgs e)
    {
        // This runs on every change to the username box. If the user types back the original name,
        // usernameChanged becomes false again, but Is_Activated stays false until a successful
        // activation.
        usernameChanged = IsStringNotEqual(ActApp.Settings.Username, usernameBox.Text);
        if (this.usernameChanged)
        {
            this.ActSettings.Is_Activated = false;
            ActivateButton.Text = StringTable.Get(88066);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SaveButtonClick(object c, System.EventArgs e)
    {
        // A failed child-control validation aborts the whole save before any prompt is shown.
        bool flag7 = ValidateChildControls(this);
        if (!flag7)
        {
            return;
        }
        bool flag10 = System.String.IsNullOrEmpty(replyAddressTextBox.Text);
        if (flag10)
        {
            // An empty reply address only triggers a warning; choosing OK lets the save continue.
            bool flag11 = System.Windows.Forms.MessageBox.Show(StringTable.Get(88086), StringTable.Get(88478), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Cancel;
            if (flag11)
            {
                return;
            }
        }
        // The activation prompt appears only for an unactivated account with a non-blank username.
        // Declining it still continues to the initialisation check and the save.
        bool flag12 = !this.ActSettings.Is_Activated && !string.IsNullOrWhiteSpace(usernameBox.Text);
        if (flag12)
        {
            bool flag8 = System.Windows.Forms.MessageBox.Show(StringTable.Get(88540), StringTable.Get(88814), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes;
            if (flag8)
            {
                try
                {
                    IxviVex.ActivationServer.SMSforACT_Activation SMSforACT_Activation = new IxviVex.ActivationServer.SMSforACT_Activation();
                    // A checked UseProxyCheck uses the system default proxy. Otherwise a manual
                    // proxy is built only when a host is entered, and credentials are attached
                    // only when a proxy user name is given.
                    bool flag13 = UseProxyCheck.Checked;
                    if (flag13)
                    {
                        SMSforACT_Activation.Proxy = System.Net.WebRequest.DefaultWebProxy;
                    }
                    else
                    {
                        bool flag14 = !System.String.IsNullOrEmpty(ProxyHostBox.Text);
                        if (flag14)
                        {
                            System.Net.WebProxy webProxy = new System.Net.WebProxy(ProxyHostBox.Text, (int)DecimalToInt16(ProxyPortInput.Value));
                            bool isChecked = UseProxyCheck.Checked;
                            if (isChecked)
                            {
                                webProxy.UseDefaultCredentials = true;
                            }
                            else
                            {
                                bool flag15 = !System.String.IsNullOrEmpty(ProxyUserBox.Text);
                                if (flag15)
                                {
                                    webProxy.Credentials = new System.Net.NetworkCredential(ProxyUserBox.Text, ProxyPasswordBox.Text);
                                }
                            }
                            SMSforACT_Activation.Proxy = webProxy;
                        }
                    }
                    string text = SMSforACT_Activation.activateSMSforACT(usernameBox.Text);
                    // Only a non-empty activation code counts as success. It marks the settings
                    // activated and ends the trial by clearing inTrial and the trial token. An
                    // empty reply leaves the activation state untouched but still runs database
                    // initialisation.
                    bool flag16 = !IsStringEmpty(text);
                    if (flag16)
                    {
                        ActSettings.Activation_Code = text;
                        this.ActSettings.Is_Activated = true;
                        this.usernameChanged = false;
                        this.ActSettings.inTrial = new bool?(false);
                        this.ActSettings.trialToken = "";
                    }
                    string text2 = null;
                    string userEmail2 = null;
                    bool flag17 = false;
                    // The first out value fills LogoPathBox and the second fills TemplatePathBox,
                    // each only when that box is empty, so values the user typed are kept. The
                    // flag can only set rememberCheck to true, never clear it.
                    bool flag18 = ActApp.InitialiseDatabase(out text2, out userEmail2, out flag17);
                    if (flag18)
                    {
                        bool flag19 = !IsStringEmpty(text2) && string.IsNullOrEmpty(LogoPathBox.Text);
                        if (flag19)
                        {
                            LogoPathBox.Text = text2;
                        }
                        bool flag20 = !IsStringEmpty(userEmail2) && string.IsNullOrEmpty(TemplatePathBox.Text);
                        if (flag20)
                        {
                            TemplatePathBox.Text = userEmail2;
                        }
                        bool flag21 = flag17;
                        if (flag21)
                        {
                            rememberCheck.Checked = flag17;
                        }
                    }
                }
                catch (System.Exception ex2)
                {
                    // Any failure during activation or initialisation shows the error and abandons
                    // the save, leaving the dialog open.
                    System.Windows.Forms.MessageBox.Show((string)ConcatStrings(StringTable.Get(88856), ex2.Message), StringTable.Get(88916), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    return;
                }
            }
        }
        // This check runs whether or not activation was attempted, so a database initialised by a
        // successful activation is not prompted for again.
        bool flag22 = !ActApp.isInitialised();
        if (flag22)
        {
            bool flag23 = System.Windows.Forms.MessageBox.Show(StringTable.Get(88974), StringTable.Get(89280), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes;
            if (flag23)
            {
                try
                {
                    string value = null;
                    string userEmail = null;
                    bool flag2 = false;
                    bool flag3 = ActApp.InitialiseDatabase(out value, out userEmail, out flag2);
                    if (flag3)
                    {
                        bool flag4 = !string.IsNullOrEmpty(value) && string.IsNullOrEmpty(LogoPathBox.Text);
                        if (flag4)
                        {
                            LogoPathBox.Text = value;
                        }
                        bool flag5 = !IsStringEmpty(userEmail) && IsStringEmpty(TemplatePathBox.Text);
                        if (flag5)
                        {
                            TemplatePathBox.Text = userEmail;
                        }
                        bool flag6 = flag2;
                        if (flag6)
                        {
                            rememberCheck.Checked = flag2;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(StringTable.Get(89326) + ex.Message, StringTable.Get(89390), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    return;
                }
            }
        }
        // A false result from SaveSettings keeps the form open without setting DialogResult.
        if (!SaveSettings(ActApp.localXMLFilename))
        {
            return;
        }
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }
}
}
