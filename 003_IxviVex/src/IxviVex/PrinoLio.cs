/*
 * Wraps a shared SMS sender held in mySMS and a parent object parentWM behind calls for
 * credentials, reply checks, templates and sending to Act contacts, activities or contact lists.
 * The interactive SendSMS overloads check activation and initialisation, show a settings dialog
 * when either fails, rebuild mySMS from that dialog's settings and call themselves again, then
 * open a compose dialog whose OK result becomes the return value. The SendSMS_Immediately
 * overloads show no dialogs: they turn a single contact into a contact list and end in one
 * SendSingleSMS call with full history details. Credential setters either update and save the
 * current settings or replace mySMS outright.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Act.Framework.Activities;
using Act.Framework.Contacts;
using CTJZ0pDIEK1NSVX5QP;

namespace IxviVex
{
    /// <summary>
    /// This class provides access to SMS Message sending through the Act Addin
    /// of the same name.
    /// </summary>
    public partial class PrinoLio
    {
        /// <summary>
        /// Supplies the Act application, framework and template path, so it must be set before
        /// SendSMS, SendSMS_Immediately or GetSMSTemplates run.
        /// </summary>
        private ActClass2 parentWM = null;
        /// <summary>
        /// Every member reads this sender's settings, and several replace it with a new
        /// SmsGateway.SmsSender, so later calls see the new settings.
        /// </summary>
        private ActClass_SMS mySMS = null;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CheckForReplies(string LogFile = null, string SQLConnectionStr = null)
        {
            // The username is read before anything else, so mySMS and its Settings must already
            // exist here.
            Logging.WriteLine("Checking for SMS replies [" + mySMS.Settings.Username, null, true, false);

            // Both values are stored before the check, so passing null clears any earlier
            // connection string or log file name.
            mySMS.SQLConnectionStr = SQLConnectionStr;
            mySMS.RepliesLogFilename = LogFile;

            mySMS.CheckForReplies(true);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetSMSCredentials(out string USERNAME, out string PASSWORD)
        {
            // With no sender both outputs come back null instead of throwing.
            if (mySMS != null)
            {
                USERNAME = mySMS.Settings.Username;
                PASSWORD = mySMS.Settings.Password;
            }
            else
            {
                USERNAME = null;
                PASSWORD = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSMSCredentials(string USERNAME, string PASSWORD)
        {
            // With no sender the call does nothing and nothing is saved.
            if (mySMS == null)
                return;

            // Creating settings first keeps the assignments below from failing on null settings.
            if (mySMS.Settings == null)
                mySMS.Settings = new PrinoLio_Settings();

            mySMS.Settings.Username = USERNAME;
            mySMS.Settings.Password = PASSWORD;

            // Writes to the sender's local XML file, so the new credentials persist beyond this
            // object.
            mySMS.writeXmlConfiguration(mySMS.localXMLFilename);
        }

        // Get ready to send the SMS message.
        // Old method - assumes current contact in amp
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS()
        {
            // Only actapp is checked; parentWM itself must already be non-null.
            if (parentWM.actapp == null)
                throw new NullReferenceException("Act Application must be defined!");

            // Use the contact currently active in the Act.  This may write to multiple contacts if a list is loaded.
            return SendSMS(parentWM.actapp.ApplicationState.CurrentContact, parentWM.actapp.ApplicationState.CurrentContactList, null);
        }
        /// <summary>
        /// Sends to one contact with no list and no preset text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS(Contact CONTACT)
        {
            return SendSMS(CONTACT, null, null);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS(Contact CONTACT, ContactList CONTACT_LIST, string MESSAGES_TEXT)
        {
            // True only when settings are activated and the sender reports it is initialised;
            // activated but not initialised still gives false and leads to the settings dialog.
            bool result = false;
            // Load and initialise settings if required..
            if (mySMS.Settings.Is_Activated)
                result = (mySMS.isInitialised());
            else
                result = false;

            if (!result)
            {
                // Check if DLL has been initialized yet.

                // Use locally stored credentials..
                SettingsForm f = new SettingsForm(mySMS);

                // OK replaces mySMS with a sender built from the dialog's settings and retries;
                // cancel returns false with nothing sent, so the loop ends only when checks pass
                // or the user cancels.
                if (f.ShowDialog() == DialogResult.OK)
                    mySMS = new SmsGateway.SmsSender(parentWM, f.ActApp.Settings);
                else
                    return false;

                // Retry with the same contact, list and text, and return the retry's result.
                return SendSMS(CONTACT, CONTACT_LIST, MESSAGES_TEXT);
            }

            // The cast needs mySMS to be an SmsGateway.SmsSender; the compose dialog does the
            // sending, and its OK result alone decides the return value.
            SmsSending.SmsComposeForm f2 = new SmsSending.SmsComposeForm((SmsGateway.SmsSender)mySMS, CONTACT, CONTACT_LIST, MESSAGES_TEXT);

            if (f2.ShowDialog() != DialogResult.OK)
                return false;

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS_Immediately(Contact CONTACT, string PHONE_FIELDNAME, string MESSAGE_TEXT, string REPLY_EMAILADDRESS)
        {
            // Calls the sender directly, so the activation and initialisation checks of the
            // contact-list overload are not applied on this path.
            return mySMS.SendSingleSMS
                (
                parentWM.actfwk.Contacts.GetContactAsContactList(CONTACT),
                PHONE_FIELDNAME,
                MESSAGE_TEXT,
                REPLY_EMAILADDRESS,
                RecordHistory.FullHistoryDetails,
                _DisplayPrompts: false
                );
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS(Activity ACTIVITY, string MESSAGE_TEXT)
        {
            // Same gate as the contact overload: activated and initialised, or the settings dialog
            // is shown.
            bool result = false;
            // Load and initialise settings if required..
            if (mySMS.Settings.Is_Activated)
                result = (mySMS.isInitialised());
            else
                result = false;

            if (!result)
            {
                // Check if DLL has been initialized yet.

                // Use locally stored credentials..
                SettingsForm f = new SettingsForm(mySMS);

                // A new sender from the dialog replaces mySMS before the retry; cancel returns
                // false.
                if (f.ShowDialog() == DialogResult.OK)
                    mySMS = new SmsGateway.SmsSender(parentWM, f.ActApp.Settings);
                else
                    return false;

                // Retry with the same activity and text, and return the retry's result.
                return SendSMS(ACTIVITY, MESSAGE_TEXT);
            }

            // This compose dialog is built from the activity and text instead of a contact.
            SmsSending.SmsComposeForm f2 = new SmsSending.SmsComposeForm((SmsGateway.SmsSender)mySMS, ACTIVITY, MESSAGE_TEXT);

            if (f2.ShowDialog() != DialogResult.OK)
                return false;

            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS_Immediately(Contact CONTACT, string MESSAGE_TEXT)
        {
            // The contact becomes a list, so this call lands in the contact-list overload with its
            // checks; the phone field is fixed to "MOBILE" and the reply address comes from the
            // sender.
            return SendSMS_Immediately
                (
                parentWM.actfwk.Contacts.GetContactAsContactList(CONTACT),
                "MOBILE",
                MESSAGE_TEXT,
                mySMS.getReplyEmailAddress()
                );
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS_Immediately(Contact CONTACT, string PHONE_FIELDNAME, string MESSAGE_TEXT)
        {
            // Like the two-argument form, but the caller names the phone field.
            return SendSMS_Immediately
                (
                parentWM.actfwk.Contacts.GetContactAsContactList(CONTACT),
                PHONE_FIELDNAME,
                MESSAGE_TEXT,
                mySMS.getReplyEmailAddress()
                );
        }

        /// <summary>
        /// Unlike SendSMS, failed checks here raise exceptions and never open a dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SendSMS_Immediately(ContactList CONTACTS, string PHONE_FIELDNAME, string MESSAGE_TEXT, string REPLY_EMAILADDRESS)
        {
            // Use locally stored credentials..
            if (mySMS.Settings == null || !mySMS.Settings.Is_Activated)
                throw new PrinoLio_ActivationException();

            // Check that the DLL has been initialized yet.
            if ( !mySMS.isInitialised())
                throw new PrinoLio_InitialisationException();


            // Returns whatever SendSingleSMS reports, with full history details recorded.
            return mySMS.SendSingleSMS(CONTACTS, PHONE_FIELDNAME, MESSAGE_TEXT
                , REPLY_EMAILADDRESS, RecordHistory.FullHistoryDetails, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveWebCredentials(string MESSAGEMEDIA_USERNAME, string MESSAGEMEDIA_PASSWORD, string REPLYTO_EMAILADDRESS)
        {
            // Web settings are built separately and handed to the sender; the SMS settings are
            // left unchanged.
            SMS4Web_Settings newsettings = new SMS4Web_Settings()
            {
                Username = MESSAGEMEDIA_USERNAME,
                Password = MESSAGEMEDIA_PASSWORD,
                ReplyTo = REPLYTO_EMAILADDRESS
            };

            mySMS.SaveWebSettings(newsettings);
        }

        /// <summary>
        /// Legacy - Stores credentials for both SMS and Web access.
        /// </summary>
        /// <param name="MESSAGEMEDIA_USERNAME"></param>
        /// <param name="MESSAGEMEDIA_PASSWORD"></param>
        /// <param name="REPLYTO_EMAILADDRESS"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSMSCredentials(string MESSAGEMEDIA_USERNAME, string MESSAGEMEDIA_PASSWORD, string REPLYTO_EMAILADDRESS)
        {
            // Starts from a new settings object rather than the current one, so only the fields
            // set here come from the caller.
            PrinoLio_Settings newsettings = new PrinoLio_Settings();

            newsettings.Username = MESSAGEMEDIA_USERNAME;
            newsettings.Password = MESSAGEMEDIA_PASSWORD;

            newsettings.ReplyToEmailAddress = REPLYTO_EMAILADDRESS;
            // Replaces the sender; unlike the two-argument overload, nothing is written to the XML
            // file.
            mySMS = new SmsGateway.SmsSender(parentWM, newsettings);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetWebCredentials(out string ACCOUNTNAME, out string PASSWORD, out string REPLYTO_EMAILADDRESS)
        {
            // The web settings are cast to PrinoLio_Settings and must not be null.
            PrinoLio_Settings settings = (PrinoLio_Settings)mySMS.GetWebSettings();

            // The username alone decides success: null or empty yields empty strings in all three
            // outputs and false.
            if (!string.IsNullOrEmpty(settings.Username))
            {
                ACCOUNTNAME = settings.Username;
                PASSWORD = settings.Password;
            }
            else
            {
                ACCOUNTNAME = "";
                REPLYTO_EMAILADDRESS = "";
                PASSWORD = "";
                return false;
            }

            // The reply address is filled from settings only on the success path.
            REPLYTO_EMAILADDRESS = settings.ReplyToEmailAddress;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string[] GetSMSTemplates()
        {
            // For a template path of C:\T this searches C:\T\sms and returns full paths of .rtf
            // files in that folder only, not subfolders; Directory.GetFiles throws if the folder
            // is missing.
            string templatepath = parentWM.templatepath + @"\sms";
            return Directory.GetFiles(templatepath, "*.rtf");
        }
    }

}
