/*
 * Abstract base for an SMS integration with the Act framework. Subclasses supply sending, credit
 * checks and reply polling, while this part holds shared configuration, lazily cached contact
 * field descriptors and the settings load and save logic. readConfigurationSettings builds
 * Settings in layers: a local XML file first, then per-user alert credentials for the current
 * database when the plugin settings file gives a root path and the current username is unusable,
 * then the default settings file, and last a fallback for MaximumMessages_PerSend. The field
 * descriptor properties read through Context, so Context must be set before any of them is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using DevComponents.DotNetBar;

using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Phones;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Framework.Groups;
using Act.Framework.Users;
using Act.Framework.Teams;
using Act.Framework.Notes;

using IxviVex;
using IxviVex.SMS;
using IxviVex.ActivationServer;

namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        public static string VersionString = "7.20.1.84";
        public static ActClass_SMS Instance;		// Static instance

        public string SQLConnectionStr;
        public string RepliesLogFilename;

        /// <summary>
        /// Table-qualified names passed to getFieldDescriptor by the lazy properties below. Each
        /// descriptor is cached on first successful lookup, so changing a name after that has no
        /// effect.
        /// </summary>
        public string LastSent_FieldName = "VtigerContacts.cf_950";
        public string LastReceived_FieldName = "VtigerContacts.cf_952";

        public string OptOut_FieldName = "VtigerContacts.cf_954";
        public string OptOut_Message = "Stop";

        /// <summary>
        /// readConfigurationSettings lowercases Settings.Username before checking this list, so
        /// entries must be lowercase to ever match.
        /// </summary>
        private List<string> blockedUserNames = new List<string>(new string[] { "user.one", "user.two", "user.three", "user.four", "user.five" });
        private string fromAddress;

        public ActClass2 Context;
        public PrinoLio_Settings Settings;
        /// <summary>
        /// Filled from the db_default or default XML file only when the plugin settings file yields
        /// a non-blank notes path. It serves as the fallback for Settings and as the username that
        /// marks Settings as still holding default credentials.
        /// </summary>
        private PrinoLio_Settings loadedSettings;

        public string HistoryFailedLogFilename;

        public HistoryType htSent;
        public HistoryType htReply;
        public HistoryType htAlert;
        public HistoryType htError;

        public ActivityType atSMS;

        public ContactFieldDescriptor fdMobilePhone;
        private List<Country> countryCodes;
        /// <summary>
        /// Cache for fdLastSent. A null lookup result is not cached, so every read retries the
        /// lookup while the field is missing.
        /// </summary>
        private ContactFieldDescriptor lastSentField;
        public ContactFieldDescriptor fdLastSent
        {
            get
            {
                if (lastSentField == null)
                {
                    lastSentField = (ContactFieldDescriptor)Context.Contacts.getFieldDescriptor(this.LastSent_FieldName);
                }

                return lastSentField;
            }
        }

        private ContactFieldDescriptor lastReceivedField;
        /// <summary>
        /// Same lazy pattern as fdLastSent. Here the lookup result is stored without a cast.
        /// </summary>
        public ContactFieldDescriptor fdLastReceived
        {
            get
            {
                if (lastReceivedField == null)
                {
                    lastReceivedField = Context.Contacts.getFieldDescriptor(this.LastReceived_FieldName);
                }

                return lastReceivedField;
            }
        }


        private ContactFieldDescriptor optOutField;
        /// <summary>
        /// Same lazy pattern. A null lookup result is not stored, so the lookup repeats on each
        /// read.
        /// </summary>
        public ContactFieldDescriptor fdOptOut
        {
            get
            {
                if (optOutField == null)
                {
                    optOutField = (ContactFieldDescriptor)Context.Contacts.getFieldDescriptor(this.OptOut_FieldName);
                }

                return optOutField;
            }
        }


        public ActClass_TextMerge merge;
        public string newaccount_link = "http://helpdesk.example/editUserInfo.php";
        public string trialaccount_link = "http://sms-provider.example/download/index.php?route=common/home";
        public string smssupport_link = "http://helpdesk.example/";
        public string smsdownload_link = "http://downloads.example/SMS_Download/";
        public string smsuserguide_link = "http://downloads.example/PRINOLIO_User_Guide/";
        public string smsprovider_name = "http://sms-provider.example/";

        public ReplyQueue PendingReplies;
        public EmailQueue PendingEmails;

        public string localXMLFilename;
        public string altlocalXMLFilename;
        public string defaultXMLFilename;
        public string db_defaultXMLFilename;

        public string globalQFilename;
        public string localQFilename;
        public string localEmailQFilename;
        private string EncryptionKey;

        public abstract string CheckAvailableCredit();
        public abstract string CheckAvailableCredit(string _Username, string _Password, string Proxy_Server, int Proxy_Port, bool DefaultProxySettings, string Proxy_Username, string Proxy_Password);

        public abstract bool SendSingleSMS(Activity _Activity, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory);
        public abstract bool SendSingleSMS(Activity _Activity, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory);
        public abstract bool SendSingleSMS(Company _Company, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory);
        public abstract bool SendSingleSMS(Contact _Contact, PhoneNumberFieldDescriptor _MobileNumberField, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory);
        public abstract bool SendSingleSMS(ContactList _Contacts, string _MobileNumberFieldName, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory, bool _DisplayPrompts);
        public abstract bool SendSingleSMS(Contact _Contact, Opportunity _Opportunity, PhoneNumberFieldDescriptor _MobileNumberField, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory);
        public abstract bool SendSingleSMS(ContactList _Contacts, string _MobileNumberFieldName, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory);
        public abstract bool SendSingleSMS(Group _Group, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory);

        public abstract List<PrinoLio_Reply> CheckForReplies(bool processQueues = true);
        public abstract void enableAutoCheck4Replies(int _WaitMinutes);
        public abstract void disableAutoCheck4Replies();

        public abstract bool SendSingleSMS_Alert(Activity _Activity, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log, out string _Errors, bool ActuallySend = true);
        public abstract bool SendSingleSMS_Alert(Contact _Contact, string _SendID, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log, out string _Errors);
        public abstract bool SendSingleSMS_Alert_ToUser(Activity _Activity, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log);

        /// <summary>
        /// Refills the cache through CacheCountryPhoneCodes(false, true) when it is null or empty.
        /// If that call leaves the list empty, every later read calls it again.
        /// </summary>
        public List<Country> CountryCodeList
        {
            get
            {
                if ((countryCodes == null) || (countryCodes.Count == 0))
                    CacheCountryPhoneCodes(false, true);

                return countryCodes;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanIFreeTypeMesssages()
        {
            try
            {
                var team = Context.Teams.getTeam("15x175");
                if (team != null)
                {
                    return Context.Teams.isUserInTeam(Context.actfwk.CurrentUser, team);
                }
            }
            catch { }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void readConfigurationSettings()
        {
            PrinoLio_Settings deSettings_temp;
            string tAttLnk = null;

            // The local file is read first, so its values are the base that the later checks test
            // and may replace.
            if (File.Exists(localXMLFilename))
            {
                readXmlConfiguration(localXMLFilename);
            }

            var accountSettingsPath = (string)GetPluginsFileName(Context, @"UserSettings\PRINOLIO_Settings.txt");

            var success = File.Exists(accountSettingsPath);
            if (success)
            {
                // The notes value is used as a directory root for the alerts file. When it is
                // blank or whitespace, the whole alert-credentials branch is skipped.
                var tAttLink = new LicenseManager(accountSettingsPath);
                tAttLnk = tAttLink.notes;
                if (!String.IsNullOrWhiteSpace(tAttLnk))
                {
                    // The database-specific default is preferred. Each candidate must be non-blank
                    // and exist, otherwise loadedSettings stays as it was.
                    if (!String.IsNullOrWhiteSpace(db_defaultXMLFilename) && File.Exists(db_defaultXMLFilename))
                    { loadedSettings = LoadSettings(db_defaultXMLFilename); }
                    else if (!String.IsNullOrWhiteSpace(defaultXMLFilename) && File.Exists(defaultXMLFilename))
                    { loadedSettings = LoadSettings(defaultXMLFilename); }

                    // Alert credentials are looked up only when the current username is unusable:
                    // Settings is missing, the username is blank, it equals the default file's
                    // username, or it is in the blocked list. The earlier checks short-circuit
                    // before ToLower, so ToLower is never called on a null username.
                    if (Settings == null || string.IsNullOrWhiteSpace(Settings.Username) || (loadedSettings != null && Settings.Username == loadedSettings.Username) || blockedUserNames.Contains(Settings.Username.ToLower()))
                    {
                        // Example: a root of C:\Share and a database named Sales give
                        // C:\Share\UserSettings\Alerts_Sales.txt.
                        var accountAlertsPath = string.Format(@"{0}\UserSettings\Alerts_{1}.txt", tAttLnk, Context.actfwk.CurrentDatabase);
                        if (File.Exists(accountAlertsPath))
                        {
                            SMSAlerts_Settings alertSettings = (SMSAlerts_Settings)LoadSmsAlertSettings(accountAlertsPath);
                            bool alertsFound = alertSettings != null;

                            if (alertsFound)
                            {
                                // Created only here, so an alert match can fill credentials even
                                // when no XML file set Settings.
                                if (Settings == null)
                                {
                                    Settings = new PrinoLio_Settings();
                                }

                                if (alertSettings.Alerts != null)
                                {
                                    foreach (Alert_Settings alert in alertSettings.Alerts)
                                    {
                                        // Users is matched by equality or by substring against
                                        // both the display name and the logon. A substring test
                                        // means a logon of ann also matches a Users value of
                                        // joanne,bob.
                                        if (!string.IsNullOrWhiteSpace(alert.Users)
                                            && (alert.Users == Context.actfwk.CurrentUser.DisplayName
                                            || alert.Users.Contains(Context.actfwk.CurrentUser.DisplayName)
                                            || alert.Users == Context.actfwk.CurrentUser.UserLogOn
                                            || alert.Users.Contains(Context.actfwk.CurrentUser.UserLogOn)))
                                        {
                                            // The first matching alert wins because of the break.
                                            // Its credentials overwrite Settings, automatic reply
                                            // checking is turned off, and activation runs straight
                                            // away.
                                            Settings.Username = alert.SMS_Username;
                                            Settings.Password = alert.SMS_Password;
                                            Settings.ReplyToEmailAddress = getReplyEmailAddress();
                                            Settings.AutoCheck4Replies = false;

                                            ActivateAccount();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Fallback when no usable username exists yet. loadedSettings replaces Settings as a
            // whole, dropping anything read from the local file. Without it, the default file is
            // read directly.
            if (Settings == null || String.IsNullOrWhiteSpace(Settings.Username))
            {
                if (loadedSettings != null)
                {
                    Settings = loadedSettings;
                }
                else if (File.Exists(defaultXMLFilename))
                {
                    readXmlConfiguration(defaultXMLFilename);
                }
            }

            // Only an unset MaximumMessages_PerSend is filled, and only from the default file. A
            // value that is already present is never overwritten.
            if (Settings != null && !Settings.MaximumMessages_PerSend.HasValue && File.Exists(defaultXMLFilename))
            {
                deSettings_temp = LoadSettings(defaultXMLFilename);
                if (deSettings_temp.MaximumMessages_PerSend.HasValue)
                {
                    Settings.MaximumMessages_PerSend = deSettings_temp.MaximumMessages_PerSend;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ActivateAccount()
        {
            // Sends the username to the activation web service. A null or empty code leaves
            // Activation_Code and Is_Activated unchanged. Exceptions are not caught here, so they
            // reach the caller of readConfigurationSettings.
            SMSforACT_Activation ws = new SMSforACT_Activation();
            string actCode = ws.activateSMSforACT(Settings.Username);
            if (!string.IsNullOrEmpty(actCode))
            {
                Settings.Activation_Code = actCode;
                Settings.Is_Activated = true;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void writeXmlConfiguration()
        {
            try
            {
                if (File.Exists(defaultXMLFilename))
                {
                    writeXmlConfiguration(defaultXMLFilename);
                }
                else
                {
                    writeXmlConfiguration(localXMLFilename);
                }
            }
            catch { }
        }

    }

}
