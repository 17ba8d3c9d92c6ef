/*
 * Connects an SMS add-in to the host ACT! application and drives its lifecycle. OnLoad sets TLS
 * 1.2 and subscribes to logon and logoff. AfterLogon then builds the SmsSender (pluginCore), may
 * start reply polling, adds menus and toolbar buttons, and enables menus by activation state. Menu
 * and toolbar handlers open modal forms over the current pluginCore or actclass. Saving settings
 * swaps in a new sender and republishes it through SharedState.Sender, while unload_SMS at logoff
 * stops polling and removes the menus. OnLoad must run before AfterLogon, and most handlers assume
 * AfterLogon has set pluginCore.
 */
using System;
using System.Windows.Forms;
using Act.UI;
using Act.Framework;
using Act.Framework.Users;
using Act.Framework.ActDatabase;
using CTJZ0pDIEK1NSVX5QP;

namespace SMSActPlugin
{
    /// <summary>
    /// Entry point the host calls through IPlugin; real setup is deferred to the AfterLogon event
    /// because pluginCore needs a logged-on session.
    /// </summary>
    public class PluginMain : IPlugin
    {
        private ActApplication _ActApplication;
        private ActFramework _ActFramework;
        /// <summary>
        /// Created once in OnLoad; used for all menu operations and handed to senders and forms.
        /// </summary>
        public IxviVex.ActClass2 actclass;
        /// <summary>
        /// Null until AfterLogon runs, and replaced by a new instance each time settings are saved
        /// with OK.
        /// </summary>
        internal SmsGateway.SmsSender pluginCore;

        public void OnLoad(ActApplication actApp)
        {
            #region load

            try
            {
                // Assigns only Tls12 process-wide, so every later ServicePointManager-based
                // connection in the host process uses it.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                _ActApplication = actApp;
                _ActFramework = actApp.ActFramework;
                _ActApplication.AfterLogon += new EventHandler(AfterLogon);
                _ActApplication.BeforeLogoff += new EventHandler(unload_SMS);
                actclass = new IxviVex.ActClass2(_ActApplication);
            }
            catch (Exception ex)
            {
                // Outside interactive sessions load errors are swallowed without any message.
                if (Environment.UserInteractive)
                    MessageBox.Show(ex.Message, StringTable.StringTable.WBPbIhuf66(1888), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            #endregion
        }

        /// <summary>
        /// Left empty because cleanup is done per session in unload_SMS on BeforeLogoff.
        /// </summary>
        public void OnUnLoad()
        {
        }

        /// <summary>
        /// Runs only from AfterLogon and only when the sender has settings; each handler registered
        /// here reads pluginCore or actclass at click time.
        /// </summary>
        private void LoadUIs()
        {
            #region LoadUIs
            try
            {
                // Add Menu Items
                actclass.UI.new_MenuItem("Tools>PrinoLio!", StringTable.StringTable.WBPbIhuf66(2064), StringTable.StringTable.WBPbIhuf66(2084), null, true);
                // Removes any Preferences entry so the add-in is reached from the Tools item added
                // just above.
                if (actclass.UI.exists_MenuItem("Preferences>PrinoLio!"))
                    actclass.UI.remove_MenuItem("Preferences>PrinoLio!", false);

                actclass.UI.new_MenuItem("PrinoLio!>Create Single Address", "SMS_ACT_NEW", "Send single new SMS message", new CommandHandler(NewSingleActivity), true);
                actclass.UI.new_MenuItem(StringTable.StringTable.WBPbIhuf66(2518), StringTable.StringTable.WBPbIhuf66(2634), "", new CommandHandler(ShowReplies), false);
                actclass.UI.new_MenuItem(StringTable.StringTable.WBPbIhuf66(2672), "SMS Search", "", new CommandHandler(SMSSearch), false);
                actclass.UI.new_MenuItem(StringTable.StringTable.WBPbIhuf66(2828), StringTable.StringTable.WBPbIhuf66(2946), "", new CommandHandler(SMSConfigMenuFunction), false);
                actclass.UI.new_MenuItem(StringTable.StringTable.WBPbIhuf66(2978), StringTable.StringTable.WBPbIhuf66(3112), "", new CommandHandler(here), false);

                try
                {
                    // The toolbar reuses the same actions through EventHandler wrappers; its
                    // failure is ignored so the menu items already added stay usable.
                    ActMenus.ActMenuFactory.BuildActMenu(new EventHandler(menubuthandler), new EventHandler(SMSSearch), new EventHandler(menuConfigButton), new EventHandler(ShowReplies));
                }
                catch
                { }
            }
            catch (System.Exception ex)
            {
                if (Environment.UserInteractive)
                    MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "LoadUIs ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            #endregion
        }

        /// <summary>
        /// Enables or disables two menu items by the flag, but always enables the SMS_SETTINGS
        /// toolbar button so settings stay reachable before activation.
        /// </summary>
        private void step2_2enablingMenus(bool trueorfalse)
        {
            #region step2_2Settings

            actclass.UI.enable_MenuItem(StringTable.StringTable.WBPbIhuf66(3226), trueorfalse);
            actclass.UI.enable_MenuItem(StringTable.StringTable.WBPbIhuf66(3332), trueorfalse);

            actclass.UI.enable_ToolBarButton("SMSMenuBar","SMS_SETTINGS", true);

            // Each flag value calls a different SharedState method; unload_SMS calls the same one
            // as false.
            if (trueorfalse)
                SharedState.EU9bCsKMQY();
            else
                SharedState.t2jbJaxhoJ();

            #endregion
        }

        /// <summary>
        /// Order matters: the sender must exist before its settings pick polling, menus and enable
        /// state, and it is published to SharedState last.
        /// </summary>
        private void AfterLogon(object o, EventArgs e)
        {
            #region AfterLogon

            try
            {
                // Stops HTTP requests from waiting for a 100-Continue reply before sending a
                // request body.
                System.Net.ServicePointManager.Expect100Continue = false;
                _ActApplication.ViewLoaded += new ViewEventHandler(view_Loaded);
                // The null is cast to string to pick the constructor overload taking a string
                // rather than the one taking settings.
                pluginCore = new SmsGateway.SmsSender(actclass, (string)null);

                // If Settings is null, no menus are built and SharedState.Sender is left
                // unchanged.
                if (pluginCore != null && pluginCore.Settings != null)
                {
                    if (pluginCore.Settings.AutoCheck4Replies)
                        pluginCore.enableAutoCheck4Replies(pluginCore.Settings.AutoCheck4RepliesWaitMinutes);

                    LoadUIs();

                    if (pluginCore.Settings.DebugMode && Environment.UserInteractive)
                        MessageBox.Show(string.Format(StringTable.StringTable.WBPbIhuf66(3602), pluginCore.Settings.Is_Activated, pluginCore.isInitialised()));

                    // Menus are enabled only when both are true; for example activated but not
                    // initialised gives false.
                    if (!pluginCore.Settings.Is_Activated || !pluginCore.isInitialised())
                        step2_2enablingMenus(false);
                    else
                        step2_2enablingMenus(true);

                    SharedState.Sender = pluginCore;
                }
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                    MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, StringTable.StringTable.WBPbIhuf66(3692), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            #endregion
        }

        /// <summary>
        /// Detaches itself once the named view loads; removal with a new delegate works because
        /// delegates compare by target and method.
        /// </summary>
        private void view_Loaded(object sender, ViewEventArgs e)
        {
            #region argh
            if (e.View.InterfaceDisplayName() == StringTable.StringTable.WBPbIhuf66(3736))
                _ActApplication.ViewLoaded -= new ViewEventHandler(view_Loaded);
            #endregion
        }

        /// <summary>
        /// Reverses AfterLogon: disables shared state, stops polling when the setting is on, then
        /// removes the menu items and toolbar items.
        /// </summary>
        private void unload_SMS(object o, EventArgs e)
        {
            #region unload_sms
            SharedState.t2jbJaxhoJ();
            if (pluginCore.Settings.AutoCheck4Replies)
                pluginCore.disableAutoCheck4Replies();
            actclass.UI.remove_MenuItem(StringTable.StringTable.WBPbIhuf66(3768), true);
            actclass.UI.remove_MenuItem(StringTable.StringTable.WBPbIhuf66(3874), false);
            actclass.UI.remove_MenuItem(StringTable.StringTable.WBPbIhuf66(3990), false);
            actclass.UI.remove_MenuItem(StringTable.StringTable.WBPbIhuf66(4108), false);
            ActMenus.ActMenuFactory.RemoveMatchingItems();
            #endregion
        }

        private void ShowReplies(object Sender, EventArgs e)
        {
            ShowReplies(StringTable.StringTable.WBPbIhuf66(6292));
        }

        /// <summary>
        /// Opens the replies dialog modally over whichever sender pluginCore holds at that moment.
        /// </summary>
        private void ShowReplies(string urn)
        {
            SmsReplies.RepliesForm f = new SmsReplies.RepliesForm(pluginCore);
            f.ShowDialog();
        }

        private void SMSSearch(object Sender, EventArgs e)
        {
            SMSSearch(StringTable.StringTable.WBPbIhuf66(6416));
        }

        /// <summary>
        /// Unlike the other dialogs, this form is given actclass rather than the sender.
        /// </summary>
        private void SMSSearch(string urn)
        {
            SettingsDialogs.MainForm f = new SettingsDialogs.MainForm(actclass);
            f.ShowDialog();
        }

        private void menuConfigButton(object Sender, EventArgs e)
        {
            SMSConfigMenuFunction(StringTable.StringTable.WBPbIhuf66(6350));
        }

        /// <summary>
        /// Remembers the polling flag before the dialog so an on-to-off change can be handled; a
        /// non-OK result changes nothing.
        /// </summary>
        public void SMSConfigMenuFunction(string urn)
        {
            #region smstop3
            bool backupGeneralInfo = pluginCore.Settings.AutoCheck4Replies;
            SettingsForm SMSSettingsForm = new SettingsForm(pluginCore);
            if (SMSSettingsForm.ShowDialog() != DialogResult.OK)
                return;

            // The old sender's automatic reply check is stopped before it is replaced, and is
            // started on the new sender when its settings enable it.
            try
            {
                pluginCore.disableAutoCheck4Replies();
            }
            catch { }
            // The new sender takes the settings edited in the form, not the old sender's object.
            pluginCore = new SmsGateway.SmsSender(actclass, SMSSettingsForm.ActApp.Settings);
            if (pluginCore.Settings.AutoCheck4Replies)
                pluginCore.enableAutoCheck4Replies(pluginCore.Settings.AutoCheck4RepliesWaitMinutes);

            // Only enables; a save that is not activated leaves menu state as it was.
            if (pluginCore.Settings.Is_Activated)
            {
                step2_2enablingMenus(true);
            }

            SharedState.Sender = pluginCore;
            // The on-to-off transition leaves the timer stopped.
            if (backupGeneralInfo && !pluginCore.Settings.AutoCheck4Replies)
            {
                try
                {
                    pluginCore.disableAutoCheck4Replies();
                }
                catch { }
            }
            #endregion

        }

        private void menubuthandler(object sender, EventArgs e)
        {
            NewSingleActivity(StringTable.StringTable.WBPbIhuf66(4206));
        }

        /// <summary>
        /// When the database is not initialised, subscriber databases are refused, only
        /// administrators and managers may continue, and the user must confirm before
        /// InitialiseDatabase runs.
        /// </summary>
        private void NewSingleActivity(string urn)
        {
            if (!pluginCore.isInitialised())
            {
                ActFramework framework = pluginCore.Context.actfwk;
                if (((ActDatabaseManager)framework.ActDatabase).IsSubscriber)
                {
                    MessageBox.Show(StringTable.StringTable.WBPbIhuf66(4264), StringTable.StringTable.WBPbIhuf66(5024), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                if (framework.CurrentUser.Role != framework.Roles.Role_Administrator && framework.CurrentUser.Role != framework.Roles.Role_Manager)
                {
                    MessageBox.Show(StringTable.StringTable.WBPbIhuf66(5044), StringTable.StringTable.WBPbIhuf66(5808), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                if (MessageBox.Show(StringTable.StringTable.WBPbIhuf66(5828), StringTable.StringTable.WBPbIhuf66(6232), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    return;

                string defaultTemplate;
                string defaultActivityTemplate;
                bool created;
                // A false result stops here, so neither default template is stored and no form
                // opens.
                if (!pluginCore.InitialiseDatabase(out defaultTemplate, out defaultActivityTemplate, out created))
                    return;

                // Defaults only fill empty settings: a returned "A" replaces an empty value but
                // not an existing "B".
                if (!string.IsNullOrEmpty(defaultTemplate) && string.IsNullOrEmpty(pluginCore.Settings.DefaultTemplate))
                    pluginCore.Settings.DefaultTemplate = defaultTemplate;
                if (!string.IsNullOrEmpty(defaultActivityTemplate) && string.IsNullOrEmpty(pluginCore.Settings.DefaultActivityTemplate))
                    pluginCore.Settings.DefaultActivityTemplate = defaultActivityTemplate;
            }

            // Sign-up is shown only when both the trial token and the username are blank or
            // whitespace; otherwise the compose form opens.
            if (string.IsNullOrWhiteSpace(pluginCore.Settings.trialToken) && string.IsNullOrWhiteSpace(pluginCore.Settings.Username))
            {
                IxviVex.Trials.SignUpForm signUpForm = new IxviVex.Trials.SignUpForm(this);
                signUpForm.ShowDialog();
            }
            else
            {
                SmsSending.SmsComposeForm sendSMSForm = new SmsSending.SmsComposeForm(pluginCore);
                sendSMSForm.ShowDialog();
            }
        }

        /// <summary>
        /// Handler for the last Tools menu item added in LoadUIs; it asks a fresh PrinoLio for web
        /// credentials into local variables.
        /// </summary>
        private void here(string urn)
        {
            #region here
            IxviVex.PrinoLio sms = new IxviVex.PrinoLio();

            string url;
            string username;
            string password;

            // The out arguments come in the order url, password, username, which differs from the
            // order they are declared above.
            sms.GetWebCredentials(out url, out password, out username);
            #endregion
        }
    }
}
