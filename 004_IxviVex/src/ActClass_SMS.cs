/*
 * Implements the shared, transport-independent part of an SMS add-in built on the Act framework,
 * and leaves the actual sending, credit checks and reply polling to subclasses as abstract
 * members. The settings model starts with readConfigurationSettings, which layers a local XML
 * file, a per-user alert file and default XML files into Settings. writeXmlConfiguration and
 * loadXmlConfiguration store and read that XML, with passwords passed through EncDec under one
 * key. exisit_HistoryTypes and createHistoryTypes find or create the SMS activity type and its
 * history types and cache them in fields that recordSentHistory and RecordErrorHistory then use.
 * Phone numbers are read from record fields and normalised by formatPhoneNumber before they go
 * into history text. Nearly every member dereferences ac, and many read Settings, so both must be
 * assigned before the class is used.
 */
#region ***			USING			***
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Activities;

using Act.Framework.Contacts;

using Act.Framework.ComponentModel;
using Act.Framework.Phones;
using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Framework.MutableEntities;
using Timer = System.Windows.Forms.Timer;
using Act.Shared.Collections;
using Act.Framework.Companies;
using Act.Framework.Groups;
using System.IO;
using Act.Framework.AddressBook;
using IxviVex.SMS;
#endregion
[assembly: CLSCompliant(false)]
namespace IxviVex
{	
	/// <summary>
	/// Abstract base: subclasses supply the transport-specific send, credit and reply operations
	/// declared below, and reuse the concrete configuration, history and phone-number helpers
	/// defined here.
	/// </summary>
	public abstract class ActClass_SMS
	{
        public static string VersionString = "";
		/// <summary>
		/// Static slot for one shared instance; nothing in this class assigns or reads it.
		/// </summary>
		public static ActClass_SMS Instance;

		/// <summary>
		/// Name of the contact field read by fdLastSent; it must be set before the first access,
		/// because the resolved descriptor is cached afterwards and later changes to the name are
		/// ignored.
		/// </summary>
		public string SQLConnectionStr;
        public string RepliesLogFilename;
        public string LastSent_FieldName;
		public string LastReceived_FieldName;
        /// <summary>
        /// Field name read by fdOptOut, the field HasOptedOut checks; like LastSent_FieldName it is
        /// resolved once and then cached.
        /// </summary>
        public string OptOut_FieldName;
        public string OptOut_Message = "STOP 2 End";

		/// <summary>
		/// Usernames that readConfigurationSettings compares against Settings.Username.ToLower(),
		/// so entries only match when stored in lower case.
		/// </summary>
		List<string> Refresh_Accounts = new List<string>();

		string replyAddress = null;

		#region	***		RECORD MANAGEMENT	***
		/// <summary>
		/// Framework wrapper used by almost every helper for contacts, histories, activities, users
		/// and file paths; calling those helpers before it is assigned throws.
		/// </summary>
		public ActClass2 ac;
		#region ***			SETTINGS		***
		/// <summary>
		/// The effective settings for the current user; readXmlConfiguration replaces the whole
		/// object rather than merging into it.
		/// </summary>
		public PrinoLio_Settings Settings;
		/// <summary>
		/// Defaults loaded from db_defaultXMLFilename or defaultXMLFilename;
		/// readConfigurationSettings may assign this same object to Settings, so the two can share
		/// one instance.
		/// </summary>
		PrinoLio_Settings default_settings;
		#endregion
		
		#region ***			Logs		***
		/// <summary>
		/// Target of LogHistoryFailure; when it is null or blank, failed history writes are not
		/// logged.
		/// </summary>
		public string HistoryFailedLogFilename;
		#endregion
		
		#region ***			HISTORY TYPES	***
		/// <summary>
		/// Filled by exisit_HistoryTypes; recordSentHistory receives one of these as the type of
		/// the history it creates.
		/// </summary>
		public HistoryType htSent;
		public HistoryType htReply;
		public HistoryType htAlert;
        /// <summary>
        /// Optional error history type; exisit_HistoryTypes tolerates a failed lookup, and
        /// RecordErrorHistory does nothing while it is null.
        /// </summary>
        public HistoryType htError;
		#endregion

		#region ***			ACTIVITY TYPES	***
		/// <summary>
		/// SMS activity type that owns the history types; set by exisit_HistoryTypes or
		/// createHistoryTypes.
		/// </summary>
		public ActivityType atSMS;
		#endregion

		#region ***			FIELD DESCRIPTORS	***
		#region			MOBILE
		public ContactFieldDescriptor fdMobilePhone;
		#endregion
		#endregion

		#region			TEXTMERGE
		public ActClass_TextMerge merge;
		#endregion
		#endregion

		#region ***			LINKS			***
		public string newaccount_link;
		public string trialaccount_link;
		public string smssupport_link;
		public string smsdownload_link;
		public string smsuserguide_link;
		public string smsprovider_name;
		#endregion

		#region ***		CLASS VARIABLES		***
		/// <summary>
		/// Backing list for CountryCodeList, filled by CacheCountryPhoneCodes.
		/// </summary>
		List<Country> clc;
		/// <summary>
		/// Loads lazily: a null or empty list triggers CacheCountryPhoneCodes(false, true), which
		/// reads the CSV cache or fetches the full list; if that also yields an empty list, the
		/// next access tries again.
		/// </summary>
		public List<Country> CountryCodeList
		{
			get
			{
				if ( clc == null || clc.Count == 0 )
					CacheCountryPhoneCodes(false, true);

				return clc;
			}
		}

		ContactFieldDescriptor fdlastsent;

		/// <summary>
		/// Resolves the last-sent field descriptor on first use and caches it; a null result is not
		/// cached, so the lookup repeats on each access until it succeeds.
		/// </summary>
		public ContactFieldDescriptor fdLastSent
		{
			get
			{
				if ( fdlastsent == null )
					fdlastsent = ac.Contacts.getFieldDescriptor(LastSent_FieldName);


				return fdlastsent;
			}
		}

		ContactFieldDescriptor fdlastreceived;
		/// <summary>
		/// Same lazy lookup as fdLastSent, for the field named by LastReceived_FieldName.
		/// </summary>
		public ContactFieldDescriptor fdLastReceived
		{
			get
			{
				if ( fdlastreceived == null )
					fdlastreceived = ac.Contacts.getFieldDescriptor(LastReceived_FieldName);

				return fdlastreceived;
			}
		}

		ContactFieldDescriptor fdoptout;
		/// <summary>
		/// Same lazy lookup, for the opt-out field that the HasOptedOut overloads read.
		/// </summary>
		public ContactFieldDescriptor fdOptOut
		{
            get
            {
				if ( fdoptout == null )
					fdoptout = ac.Contacts.getFieldDescriptor(OptOut_FieldName);

				return fdoptout;
			}
		}


        #region				Queue Variables
        /// <summary>
        /// Reply and email queue objects for subclasses; processReplyQueue and processEmailQueue
        /// below do not use them.
        /// </summary>
        public ReplyQueue Q;
        public EmailQueue EQ;
        /// <summary>
        /// Settings file paths: readConfigurationSettings reads localXMLFilename first, prefers
        /// db_defaultXMLFilename over defaultXMLFilename for defaults, and writeXmlConfiguration
        /// writes to defaultXMLFilename when that file exists, otherwise to localXMLFilename.
        /// </summary>
        public string localXMLFilename;
        public string altlocalXMLFilename;
        public string defaultXMLFilename;
        public string db_defaultXMLFilename;
        public string globalQFilename;
        public string localQFilename;

        public string localEmailQFilename;

        #endregion

        #endregion

        /// <summary>
        /// Key passed to both EncDec.encodeString and EncDec.decodeString, so values saved by
        /// encodePassword are read back by decodePassword with this same key; changing it affects
        /// every stored password and activation code.
        /// </summary>
        private string key = "CHANGEME";

		#region ***			OPERATIONS			***

		#region	***		CHECK CREDIT	***

		/// <summary>
		/// The parameterless form is left to the subclass to supply credentials; the second form
		/// receives the account credentials and proxy settings explicitly.
		/// </summary>
		public abstract string CheckAvailableCredit();
		public abstract string CheckAvailableCredit
			(
			string _Username,
			string _Password,
			string Proxy_Server,
			int Proxy_Port,
			bool DefaultProxySettings,
			string Proxy_Username,
			string Proxy_Password
			);
		#endregion		
		#region ***		SEND MESSAGE	***

		#region			SINGLE
		
		#region			FOR COMPANY/ACTIVITY OPERATIONS

		/// <summary>
		/// SendSingleSMS overloads differ by the record they send to (activity, company, contact,
		/// contact with opportunity, contact list or group) and by whether a reply email address is
		/// passed; each returns a success flag and receives a RecordHistory value, which
		/// recordSentHistory checks before writing history.
		/// </summary>
		public abstract bool SendSingleSMS
		(
		Activity _Activity,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
		RecordHistory _RecordHistory
		);
		
		public abstract bool SendSingleSMS
		(
		Activity _Activity,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory
		);
		#endregion
		
		#region			FOR COMPANY OPERATIONS
		public abstract bool SendSingleSMS
		(
		Company _Company,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory
		);
		#endregion

		#region			FOR CONTACT OPERATIONS
		public abstract bool SendSingleSMS
		(
		Contact _Contact,
		PhoneNumberFieldDescriptor _MobileNumberField,
		uint _MessageID,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory
		);
		
		/// <summary>
		/// Contact-list form with a _DisplayPrompts flag; the overload at 245 takes the same
		/// arguments without it.
		/// </summary>
		public abstract bool SendSingleSMS
		(
		ContactList _Contacts,
		string _MobileNumberFieldName,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory,
		bool _DisplayPrompts
		);

		public abstract bool SendSingleSMS
		(
		Contact _Contact,
		Opportunity _Opportunity,
		PhoneNumberFieldDescriptor _MobileNumberField,
		uint _MessageID,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory
		);

		public abstract bool SendSingleSMS
		(
		ContactList _Contacts,
		string _MobileNumberFieldName,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory
		);
		#endregion

		#region			FOR GROUP OPERATIONS

		public abstract bool SendSingleSMS
		(
		Group _Group,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
		string _ReplyEmailAddress,
		RecordHistory _RecordHistory
		);

		#endregion

		#endregion
		#endregion		
		#region ***		RECEIVE MESSAGE REPLY	***
		/// <summary>
		/// Returns the replies found; processQueues defaults to true.
		/// </summary>
		public abstract List<PrinoLio_Reply> CheckForReplies(bool processQueues = true);
		/// <summary>
		/// Starts periodic reply checks every _WaitMinutes minutes; disableAutoCheck4Replies is the
		/// counterpart.
		/// </summary>
		public abstract void enableAutoCheck4Replies(int _WaitMinutes);
		public abstract void disableAutoCheck4Replies();
		#endregion

		#region ***		ALERT MESSAGE	***

		/// <summary>
		/// Alert sends receive the existing history (compare Is_MessageTheSame), a template, the
		/// user's time zone and out parameters for a log and errors; ActuallySend defaults to true.
		/// </summary>
		public abstract bool SendSingleSMS_Alert
		(
		Activity _Activity,
		History _CurrentHistory,
		string _TemplateFilename,
		string _SendTo,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
        RecordHistory _RecordHistory,
		TimeZoneInfo _UsersTimezone,
		out string _Log,
		out string _Errors,
		bool ActuallySend = true
		);

		public abstract bool SendSingleSMS_Alert
		(
		Contact _Contact,
        string _SendID,
		History _CurrentHistory,
		string _TemplateFilename,
		string _SendTo,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
		RecordHistory _RecordHistory,
		TimeZoneInfo _UsersTimezone,
		out string _Log,
		out string _Errors
		);

		/// <summary>
		/// Alert variant addressed to a user rather than a contact, with a log output but no
		/// separate error output.
		/// </summary>
		public abstract bool SendSingleSMS_Alert_ToUser
		(
		Activity _Activity,
		History _CurrentHistory,
		string _TemplateFilename,
		string _SendTo,
		string _MobileNumberFieldName,
		uint _MessageID,
		string _MessageTxt,
        RecordHistory _RecordHistory,
        TimeZoneInfo _UsersTimezone,
		out string _Log
		);
		#endregion
        #endregion

        #region ***		CONFIGURATION SETTINGS	***

        #region ***		readConfigurationSettings	***
        /// <summary>
        /// Builds Settings in layers: the local XML file if present, then, when an alternate
        /// plugins file carries a user key, the matching alert settings for the current user, then
        /// default settings when still no username, and finally MaximumMessages_PerSend from the
        /// default file if it is missing. loadXmlConfiguration throws on unreadable files, so a
        /// corrupt local or default file aborts the whole method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void readConfigurationSettings()
        {

            // Replaces Settings entirely with the local file's contents; a missing local file
            // leaves Settings unchanged.
            if (System.IO.File.Exists(localXMLFilename))
            {
                readXmlConfiguration(localXMLFilename);
            }

            string alt_local_xml = ac.getPluginsFileName(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11174));

            bool ALT_FILE_EXISTS = System.IO.File.Exists(alt_local_xml);

            if (ALT_FILE_EXISTS)
            {
                // The ATL object is built from the alternate file, and its notes value serves as
                // the user key; a blank key skips the whole alert branch, including the loading of
                // default_settings below.
                ATL c = new ATL(alt_local_xml);

                string user_key = c.notes;

                if (!string.IsNullOrWhiteSpace(user_key))
                {
                    // The database-specific default file wins over the general one; when neither
                    // exists, default_settings keeps its previous value, which is null on the
                    // first call.
                    if (!string.IsNullOrWhiteSpace(db_defaultXMLFilename) && File.Exists(db_defaultXMLFilename))
                    {
                        default_settings = loadXmlConfiguration(db_defaultXMLFilename);
                    }
                    else if (!string.IsNullOrWhiteSpace(defaultXMLFilename) && File.Exists(defaultXMLFilename))
                    {
                        default_settings = loadXmlConfiguration(defaultXMLFilename);
                    }

                    bool REFRESH_ACCOUNT;

                    // Decides whether the alert file may overwrite the credentials: always when
                    // there is no username, only for listed accounts when the username differs
                    // from the default one, and always when it equals the default. Example:
                    // Settings.Username "Bob" with default "Shared" refreshes only if
                    // Refresh_Accounts holds "bob".
                    if (Settings == null || string.IsNullOrWhiteSpace(Settings.Username))
                        REFRESH_ACCOUNT = true;
                    else if (default_settings == null || Settings.Username != default_settings.Username)
                        REFRESH_ACCOUNT = Refresh_Accounts.Contains(Settings.Username.ToLower());
                    else
                        REFRESH_ACCOUNT = true;

                    if (REFRESH_ACCOUNT)
                    {
                        // The alert file path is formatted from the user key and the current
                        // database name.
                        string alert_xml_file = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11238), user_key, ac.actfwk.CurrentDatabase);

                        if (System.IO.File.Exists(alert_xml_file))
                        {
                            SMSAlerts_Settings alert_settings = SMSAlerts_Settings.Load_Settings(alert_xml_file);

                            bool ASSIGN_SETTINGS = alert_settings != null;

                            if (ASSIGN_SETTINGS)
                            {
                                // Settings is created here so that a matching alert entry has
                                // somewhere to store its credentials.
                                if (Settings == null) Settings = new PrinoLio_Settings();

                                if (alert_settings.Alerts != null)
                                {
                                    foreach (Alert_Settings _as in alert_settings.Alerts)
                                    {
                                        // Entries without a Users value are skipped, which also
                                        // keeps the Contains calls below off a null string.
                                        if (string.IsNullOrWhiteSpace(_as.Users))
                                            continue;

                                        // Matches by exact value or by ordinal, case-sensitive
                                        // substring of either the display name or the logon; with
                                        // a logon "ann", for example, a Users value "joanne" also
                                        // matches. The first matching entry wins because of the
                                        // break.
                                        if ((_as.Users == ac.actfwk.CurrentUser.DisplayName) ||
                                            (_as.Users.Contains(ac.actfwk.CurrentUser.DisplayName)) ||
                                            (_as.Users == ac.actfwk.CurrentUser.UserLogOn) ||
                                            (_as.Users.Contains(ac.actfwk.CurrentUser.UserLogOn)))
                                        {
                                            Settings.Username = _as.SMS_Username;
                                            Settings.Password = _as.SMS_Password;
                                            // getReplyEmailAddress checks
                                            // Settings.ReplyToEmailAddress first, so an address
                                            // already present in Settings is kept rather than
                                            // replaced.
                                            Settings.ReplyToEmailAddress = getReplyEmailAddress();
                                            // Alert-sourced accounts always run with automatic
                                            // reply checking turned off, whatever the file said.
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

            // Runs when no layer above produced a username. Assigning default_settings shares the
            // object, so later edits to Settings also change default_settings. The default file is
            // read directly only when no defaults were loaded, for example when the alternate file
            // is absent.
            if (Settings == null || string.IsNullOrWhiteSpace(Settings.Username))
            {
                bool HasDefaultSettings = default_settings != null;

                if (HasDefaultSettings)
                {
                    Settings = default_settings;
                }
                else if (System.IO.File.Exists(defaultXMLFilename))
                {
                    readXmlConfiguration(defaultXMLFilename);
                }
            }

            // MaximumMessages_PerSend is not written by writeXmlConfiguration, so it is refilled
            // here from the default file on every read; if that file has no valid value, it stays
            // null.
            if (Settings != null && !Settings.MaximumMessages_PerSend.HasValue && System.IO.File.Exists(defaultXMLFilename))
            {
                PrinoLio_Settings default_foruser_settings = loadXmlConfiguration(defaultXMLFilename);
                if (default_foruser_settings.MaximumMessages_PerSend.HasValue)
                {
                    Settings.MaximumMessages_PerSend = default_foruser_settings.MaximumMessages_PerSend;
                }
            }
        }
		#endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ActivateAccount()
        {

        }

		#region ***		writeXmlConfiguration	***

        /// <summary>
        /// Saves to the default file when one exists, otherwise to the local file; every exception,
        /// including a null Settings, is swallowed, so a failed save gives no signal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void writeXmlConfiguration()
		{
			try
			{
				if (System.IO.File.Exists(defaultXMLFilename))
				{
					writeXmlConfiguration(defaultXMLFilename);
				}
				else
				{
					writeXmlConfiguration(localXMLFilename);
				}
			}
			catch
			{ }
		}
        
        /// <summary>
        /// Serialises Settings as XML: DebugMode and ReplyLogging become root attributes, and the
        /// other values become child elements grouped under sub-elements. Passwords go through
        /// encodePassword, while empty ones are stored as empty strings. LogOnly and
        /// MaximumMessages_PerSend are not written, and the method throws if Settings is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void writeXmlConfiguration(string _FileName)
		{
			System.Xml.XmlDocument		doc;
			System.Xml.XmlNode			node;
			System.Xml.XmlNode			subnode, subsubnode;
			System.Xml.XmlAttribute		att;

			doc	= new System.Xml.XmlDocument();
			
			node = doc.CreateElement(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11296));
			
			att	= doc.CreateAttribute(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11314));
			att.Value = Settings.DebugMode.ToString();
            node.Attributes.Append(att);

            att = doc.CreateAttribute(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11328));
            att.Value = Settings.ReplyLogging.ToString();
            node.Attributes.Append(att);

            doc.AppendChild(node);

			ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11352), Settings.Username);
			ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11372), string.IsNullOrEmpty(Settings.Password) ? "" : encodePassword(Settings.Password));
			ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11392), Settings.DefaultTemplate);

			//Advanced Settings
			subnode = doc.CreateElement(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11426));
			// AutoCheck4Replies is stored as an attribute of this sub-element and the wait minutes
			// as a child element, which matches how loadXmlConfiguration reads that section.
			att = doc.CreateAttribute(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11452));
			att.Value = Settings.AutoCheck4Replies.ToString();
			subnode.Attributes.Append(att);
			node.AppendChild(subnode);
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11470), Settings.AutoCheck4RepliesWaitMinutes.ToString());

			subnode = doc.CreateElement(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11496));
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11520), Settings.UseActivityTypeTemplates.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11556), Settings.DefaultActivityTemplate);
			node.AppendChild(subnode);

			// addElement returns the node it created, which then serves as the parent for the
			// nested elements that follow.
			subnode = ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11590), "");
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11604), Settings.EmailViaOutlook.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11638), Settings.EmailViaIxviVex.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11674), Settings.EmailViaSMTP.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11702), Settings.EmailReplies.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11730), Settings.Email_Server);
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11746), Settings.Email_Port.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11758), Settings.Email_Username);
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11778), string.IsNullOrEmpty(Settings.Email_Password) ? "" : encodePassword(Settings.Email_Password));
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11798), Settings.IncludeOriginalTextInReply.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11834), Settings.Email_SSL.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11852), Settings.Email_TLS.ToString());

			subnode = ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11870), "");
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11884), Settings.DefaultProxySettings.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11908), Settings.Proxy_Server);
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11924), Settings.Proxy_Port.ToString());
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11936), Settings.Proxy_Username);
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11956), string.IsNullOrEmpty(Settings.Proxy_Password) ? "" : encodePassword(Settings.Proxy_Password));
			ActClass_XML.addElement(ref doc, ref subnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11976), Settings.Proxy_Domain);

			ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(11992), Settings.Activation_Code);

			subsubnode = ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12016), "");
			ActClass_XML.addElement(ref doc, ref subsubnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12032), string.IsNullOrEmpty(Settings.OlePassword) ? "" : encodePassword(Settings.OlePassword));
            ActClass_XML.addElement(ref doc, ref subsubnode, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12052), Settings.OleDatabase);

            System.Xml.XmlNode subsubnode2 = ActClass_XML.addElement(ref doc, ref node, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12072), "");
            // A DefaultCountry without a value is written as an empty string, and
            // loadXmlConfiguration reads that back as null.
            ActClass_XML.addElement(ref doc, ref subsubnode2, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12090), Settings.DefaultCountry.HasValue ? Settings.DefaultCountry.ToString() : "");
            ActClass_XML.addElement(ref doc, ref subsubnode2, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12108), Settings.DefaultCountry_Name);
            ActClass_XML.addElement(ref doc, ref subsubnode2, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12120), Settings.IncludeCountryCode.ToString());

			// Creates the target folder if needed; WriteAllText replaces any existing file
			// completely.
			FileInfo fi = new FileInfo(_FileName);
			if (!System.IO.Directory.Exists(fi.DirectoryName))
				System.IO.Directory.CreateDirectory(fi.DirectoryName);

			System.IO.File.WriteAllText(_FileName, doc.OuterXml);
        }
		
        /// <summary>
        /// Replaces Settings only when loading succeeds; if loadXmlConfiguration throws, Settings
        /// keeps its old value and the exception reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void readXmlConfiguration(string _FileName)
        {
            Settings = loadXmlConfiguration(_FileName);
        }

        /// <summary>
        /// Parses a settings file into a new object. The root is looked up under two alternative
        /// paths, child elements are matched by name in any order, and unknown names are ignored.
        /// The activation code is then validated, and a DefaultCountry of 0 is replaced from the
        /// user's own record. Any exception is rethrown as a new exception whose message combines
        /// the file name and the original message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private PrinoLio_Settings loadXmlConfiguration(string _FileName) {
            try
            {
                PrinoLio_Settings returnval = new PrinoLio_Settings();

                System.Xml.XmlDocument document;
                System.Xml.XmlNode main;

                document = new System.Xml.XmlDocument();
                document.Load(_FileName);

                //Main
                main = document.SelectSingleNode(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12146));
                // Falls back to a second root path when the first finds nothing.
                if (main == null)
                    main = document.SelectSingleNode(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12164));

                // A missing or childless root skips all parsing and the activation check, so the
                // returned object keeps its constructor defaults apart from the country lookup
                // below.
                if (main != null && main.HasChildNodes)
                {

                    // A missing attribute throws inside the try, which sets false; an unparsable
                    // value is also false, because TryParse writes false on failure.
                    try { bool.TryParse(main.Attributes[eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12182)].Value, out returnval.DebugMode); }
                    catch { returnval.DebugMode = false; }

                    try { bool.TryParse(main.Attributes[eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12196)].Value, out returnval.ReplyLogging); }
                    catch { returnval.ReplyLogging = false; }


                    foreach (System.Xml.XmlNode subnode in main.ChildNodes)
                    {
                        string name = subnode.Name;

                        if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12220))
                        {
                            returnval.Username = subnode.InnerText;
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12240))
                        {
                            // Stored passwords are decoded here; empty text passes through
                            // decodePassword unchanged.
                            returnval.Password = decodePassword(subnode.InnerText);
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12260))
                        {
                            returnval.Activation_Code = subnode.InnerText;
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12284))
                        {
                            if (subnode.HasChildNodes)
                            {
                                foreach (System.Xml.XmlNode subsubnode in subnode.ChildNodes)
                                {
                                    string subname = subsubnode.Name;

                                    if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12482))
                                        returnval.OlePassword = decodePassword(subsubnode.InnerText);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12502))
                                        returnval.OleDatabase = subsubnode.InnerText;
                                }
                            }
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12300))
                        {
                            // The mere presence of this element turns LogOnly on; its content is
                            // not read.
                            returnval.LogOnly = true;
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12318))
                        {
                            try {
                                bool.TryParse(subnode.Attributes[eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12522)].Value, out returnval.AutoCheck4Replies);
                            }
                            catch (Exception) { returnval.AutoCheck4Replies = false; }

                            if (subnode.HasChildNodes)
                            {
                                foreach (System.Xml.XmlNode subsubnode in subnode.ChildNodes)
                                {
                                    if (subsubnode.Name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12540))
                                    {
                                        // An unparsable wait time falls back to 5 minutes; if the
                                        // element is absent, the constructor default stays.
                                        if (!int.TryParse(subsubnode.InnerText, out returnval.AutoCheck4RepliesWaitMinutes))
                                        {
                                            returnval.AutoCheck4RepliesWaitMinutes = 5;
                                        }
                                    }
                                }
                            }
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12344))
                        {
                            if (subnode.HasChildNodes)
                            {
                                foreach (System.Xml.XmlNode subsubnode in subnode.ChildNodes)
                                {
                                    string subname = subsubnode.Name;

                                    if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12566))
                                        bool.TryParse(subsubnode.InnerText, out returnval.UseActivityTypeTemplates);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12602))
                                        returnval.DefaultActivityTemplate = subsubnode.InnerText;
                                }
                            }
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12368))
                        {
                            returnval.DefaultTemplate = subnode.InnerText;
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12402))
                        {
                            // Blank or non-numeric text yields null, and null is what
                            // readConfigurationSettings treats as "fill from the default file".
                            if (!string.IsNullOrWhiteSpace(subnode.InnerText) && int.TryParse(subnode.InnerText, out int x))
                                returnval.MaximumMessages_PerSend = x;
                            else
                                returnval.MaximumMessages_PerSend = null;
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12436))
                        {
                            if (subnode.HasChildNodes)
                            {
                                foreach (System.Xml.XmlNode subsubnode in subnode.ChildNodes)
                                {
                                    string subname = subsubnode.Name;

                                    if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12636))
                                        bool.TryParse(subsubnode.InnerText, out returnval.EmailViaOutlook);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12670))
                                        bool.TryParse(subsubnode.InnerText, out returnval.EmailViaIxviVex);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12706))
                                        bool.TryParse(subsubnode.InnerText, out returnval.EmailViaSMTP);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12734))
                                        bool.TryParse(subsubnode.InnerText, out returnval.EmailReplies);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12762))
                                        returnval.Email_Server = subsubnode.InnerText;
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12778))
                                        int.TryParse(subsubnode.InnerText, out returnval.Email_Port);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12790))
                                        returnval.Email_Username = subsubnode.InnerText;
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12810))
                                        returnval.Email_Password = decodePassword(subsubnode.InnerText);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12830))
                                        bool.TryParse(subsubnode.InnerText, out returnval.IncludeOriginalTextInReply);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12866))
                                        bool.TryParse(subsubnode.InnerText, out returnval.Email_SSL);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12884))
                                        bool.TryParse(subsubnode.InnerText, out returnval.Email_TLS);
                                }
                            }
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12450))
                        {
                            #region		REVISE PROXY SETTINGS
                            if (subnode.HasChildNodes)
                            {
                                foreach (System.Xml.XmlNode subsubnode in subnode.ChildNodes)
                                {
                                    string subname = subsubnode.Name;

                                    if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12902))
                                        bool.TryParse(subsubnode.InnerText, out returnval.DefaultProxySettings);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12926))
                                        returnval.Proxy_Server = subsubnode.InnerText;
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12942))
                                        int.TryParse(subsubnode.InnerText, out returnval.Proxy_Port);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12954))
                                        returnval.Proxy_Username = subsubnode.InnerText;
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12974))
                                        returnval.Proxy_Password = decodePassword(subsubnode.InnerText);
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12994))
                                        returnval.Proxy_Domain = subsubnode.InnerText;
                                }
                            }
                            #endregion
                        }
                        else if (name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(12464))
                        {
                            #region		COUNTRY
                            if (subnode.HasChildNodes)
                            {
                                foreach (System.Xml.XmlNode subsubnode in subnode.ChildNodes)
                                {
                                    string subname = subsubnode.Name;

                                    if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13010))
                                    {
                                        // Non-numeric country text clears DefaultCountry to null
                                        // instead of keeping a previous value.
                                        if (int.TryParse(subsubnode.InnerText, out int i))
                                        {
                                            returnval.DefaultCountry = i;
                                        }
                                        else
                                        {
                                            returnval.DefaultCountry = null;
                                        }
                                    }
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13028))
                                    {
                                        returnval.DefaultCountry_Name = subsubnode.InnerText;
                                    }
                                    else if (subname == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13040))
                                    {
                                        // Empty text means true. Any other value must be text that
                                        // bool.Parse accepts, such as "True" or "false"; anything
                                        // else throws and fails the whole load through the outer
                                        // catch.
                                        if (string.IsNullOrEmpty(subsubnode.InnerText))
                                            returnval.IncludeCountryCode = true;
                                        else
                                            returnval.IncludeCountryCode = bool.Parse(subsubnode.InnerText);
                                    }
                                }
                            }
                            #endregion
                        }
                    }

                    #region		VALIDATE ACTIVATION
                    // A failed activation check clears the activation code, so the code is only
                    // carried forward for an activated account.
                    if (!checkActivation(ref returnval))
                        returnval.Activation_Code = null;
                    #endregion
                }

                // Comparing the nullable against 0 is false for null, so only an explicit 0
                // triggers the lookup of the country from the user's own record.
                if (returnval.DefaultCountry == 0)
                {
                    string str = ac.actfwk.PhoneManager.CountryNameFromMyRecord(true);
                    returnval.DefaultCountry = ac.actfwk.PhoneManager.GetCountryCodeFromCountry(str);
                }

                return returnval;
            }
            catch (Exception e)
            {
                // Only the message is kept; the original exception and its stack trace are not
                // attached.
                throw new Exception(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13066), _FileName, e.Message));
            }
        }
		
        /// <summary>
        /// Null or empty input is returned as is; otherwise it is decoded with key and the result
        /// is trimmed of surrounding whitespace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string decodePassword(string _Encrytped)
        {
            string str;
            if (!string.IsNullOrEmpty(_Encrytped))
            {
                str = EncDec.decodeString(_Encrytped, key);
                if (!string.IsNullOrEmpty(str))
                    str = str.Trim();
            }
            else
            {
                str = _Encrytped;
            }
            return str;
        }
		
        /// <summary>
        /// Counterpart of decodePassword with the same key; callers skip it for empty values and
        /// store an empty string instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string encodePassword(string _PlainText)
        {
            return EncDec.encodeString(_PlainText, key);
        }
		
        /// <summary>
        /// Marks the settings activated when the decoded activation code equals Username exactly,
        /// with ordinal, case-sensitive comparison. If either value is empty, Is_Activated is left
        /// as it was. The diagnostic message boxes appear only in DebugMode and an interactive
        /// session, and any exception yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkActivation(ref PrinoLio_Settings settings) {
            try
            {
                if (settings != null)
                {
                    if (!string.IsNullOrEmpty(settings.Username) &&
                            !string.IsNullOrEmpty(settings.Activation_Code))
                    {
                        string username = decodePassword(settings.Activation_Code);

                        if (settings.DebugMode && Environment.UserInteractive)
                        {
                            System.Windows.Forms.MessageBox.Show(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13084), settings.Username, username), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13174),
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        // Example: Username "Sales1" is activated only if decoding the code gives
                        // "Sales1"; "sales1" does not match.
                        settings.Is_Activated = username == settings.Username;
                    }

                    if (settings.DebugMode && Environment.UserInteractive && !settings.Is_Activated)
                    {
                        System.Windows.Forms.MessageBox.Show(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13218), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13256));
                    }

                    return settings.Is_Activated;
                }
                else
                {
                    if (settings.DebugMode && Environment.UserInteractive)
                    {
                        System.Windows.Forms.MessageBox.Show(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13292), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13342), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    return false;
                }

            }
            catch (Exception e)
            {
                if (Environment.UserInteractive)
                    System.Windows.Forms.MessageBox.Show(e.Message + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13424) + e.StackTrace, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13436),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
        }
		#endregion

		#region ***		isInitialised	***

        /// <summary>
        /// Has a side effect: checking also reassigns atSMS and the history type fields from the
        /// database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isInitialised()
		{
			return exisit_HistoryTypes();
		}
		#endregion

		#region ***		InitialiseDatabase	***
        /// <summary>
        /// Ensures the SMS history types exist, then copies template files from a plugins subfolder
        /// into the template location without overwriting existing copies. Two known file names are
        /// reported through the out parameters, and any other copied file sets
        /// USEACTIVITYTYPE_TEMPLATES. Copy errors are swallowed, and the return value is a fresh
        /// existence check, which also reloads the history type fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InitialiseDatabase(out string DEFAULTTEMPLATE_FILENAME, out string ACTIVITY_FILENAME, out bool USEACTIVITYTYPE_TEMPLATES)
		{
			DEFAULTTEMPLATE_FILENAME = ACTIVITY_FILENAME = "";
			USEACTIVITYTYPE_TEMPLATES = false;

			if ( !exisit_HistoryTypes() )
				createHistoryTypes();

			#region		COPY TEMPLATE FILES
			try
			{
				if ( System.IO.Directory.Exists(ac.PluginsFolder + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13484)) )
				{

					System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(ac.PluginsFolder + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13542));
					FileInfo[] ffi = di.GetFiles(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13600), SearchOption.TopDirectoryOnly);

					for ( int i = 0; i < ffi.Length; i++ )
					{
						FileInfo fi = ffi[i];
						
						if ( System.IO.File.Exists(fi.FullName) )
						{
							string filename = ac.getTemplateFileName(fi.Name);
							// An existing template is left untouched so local edits survive, but
							// its path is still reported below.
							bool BLOCK_UPDATE = File.Exists(filename);
							
							if ( !BLOCK_UPDATE )
								System.IO.File.Copy(fi.FullName, filename);
							
							// File names are compared exactly, so a file that differs only in
							// letter case counts as an activity-type template.
							if ( fi.Name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13614) )
							{
								DEFAULTTEMPLATE_FILENAME = filename;
							}
							else if ( fi.Name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13640) )
							{
								ACTIVITY_FILENAME = filename;
							}
							else
							{
								USEACTIVITYTYPE_TEMPLATES = true;
							}
						}
					}
				}
			}
			catch
			{ }
			#endregion
			return exisit_HistoryTypes();
		}
		#endregion

		#region ***		GetDefaultCountryName	***
        /// <summary>
        /// Derives a display name from the system regional settings through RegionInfo built from
        /// the culture's LCID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDefaultCountryName()
        {
            System.Globalization.CultureInfo culture = ActClass2.getSystemRegionalSettings();
            System.Globalization.RegionInfo regionInfo = new System.Globalization.RegionInfo(culture.LCID);

            string str;

            str = regionInfo.DisplayName;

            return str;
        }
		#endregion

		#region ***		exisit_HistoryTypes	***
        /// <summary>
        /// Looks up the SMS activity type and its sent, reply and alert history types, assigning
        /// all of them to fields. Only those three decide the result; htError is looked up too, but
        /// a failure there is ignored. When the activity type is missing, it returns false and
        /// leaves the history type fields as they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool exisit_HistoryTypes()
        {
            bool returnVal = false;

            atSMS = ac.Activities.get_ActivityType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13668));

            if (atSMS != null)
            {
                htSent = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13678));
                htReply = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13698));
                htAlert = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13720));

                try
                {
                    htError = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13742));
                }
                catch
                { }

                if (htSent != null && htReply != null && htAlert != null)
                    returnVal = true;
                else
                    returnVal = false;
            }

            return returnVal;
        }
		#endregion

		#region ***		createHistoryTypes	***
        /// <summary>
        /// Creates the SMS activity type if needed and adds whichever of the sent, reply and alert
        /// history types are missing, keeping every existing type in the configuration it submits.
        /// It does not re-read the history type fields afterwards, so callers must run
        /// exisit_HistoryTypes, as InitialiseDatabase does, to pick up the new types. htError is
        /// not created here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void createHistoryTypes()
		{
			#region		UPDATE EXISTING PrinoLio ACTIVITY
			bool isActivity = false;
			bool isManual = false;
			atSMS = ac.Activities.get_ActivityType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13764));
			if ( atSMS == null )
			{
				// The new activity type is created with three history type names, then looked up
				// again to obtain the object.
				ac.Activities.new_CustomActivityType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13774), new string[] { eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13784), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13804), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13826) });
				atSMS = ac.Activities.get_ActivityType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13848));
			}
            
            // If the activity type still cannot be found, the method returns without any error.
            if (atSMS == null)
				return;

			htSent = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13858));
            htReply = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13878));
            htAlert = ac.Histories.get_HistoryType(atSMS, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13900));
            #endregion

            #region        UPDATE HISTORY TYPES
            // Counts the missing types to size the array. Example: 4 existing types and 2 missing
            // give a configs array of 6, filled with existing types at 0 to 3 and new ones at 4
            // and 5.
            int no_of_histories = 0;
            if (htSent == null) no_of_histories++;
            if (htReply == null) no_of_histories++;
            if (htAlert == null) no_of_histories++;

            BareCustomHistoryType[] configs;
            HistoryType[] hts = ac.actfwk.Histories.GetHistoryTypes(atSMS, false, true);

            #endregion

            #region		RETAIN EXISTING HISTORY TYPES
            configs = new BareCustomHistoryType[hts.Length + no_of_histories];

            int i;
            for ( i = 0; i < hts.Length; i++ )
            {
                configs[i] = new Act.Framework.Activities.BareCustomHistoryType(hts[i]);

                // Records whether any existing type already uses the AllHistory or ManualOnly
                // clear type, which decides the clear types of the new ones below.
                if (hts[i].ClearType == HistoryClearType.AllHistory)
                {
                    isActivity = true;
                }
                else if ( hts[i].ClearType == HistoryClearType.ManualOnly )
                {
                    isManual = true;
                }
            }
			#endregion

			#region		CREATE NEW HISTORY TYPES

			//Create history type for sent texts
			if ( htSent == null )
			{
                // The sent type takes AllHistory only if no existing type has it; otherwise it
                // gets None. i continues from the end of the existing types.
                configs[i++] = new BareCustomHistoryType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13922), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13942), isActivity ? HistoryClearType.None : HistoryClearType.AllHistory, false);
			}

			//Create history type for replies
			if ( htReply == null )
			{
                // The reply type takes ManualOnly only if no existing type has it; the alert entry
                // below uses the same existing-types test, so when both are new they both get
                // ManualOnly.
                configs[i++] = new BareCustomHistoryType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(13988), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14010), isManual ? HistoryClearType.None : HistoryClearType.ManualOnly, false);
			}

            //Create history type for alerts
            if (htAlert == null)
            {
                configs[i++] = new BareCustomHistoryType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14058), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14080), isManual ? HistoryClearType.None : HistoryClearType.ManualOnly, false);
            }

            #endregion

            #region		UPDATE ACTIVITY WITH HISTORY TYPES
            // The activity type is updated only when something was added; otherwise the configs
            // array is discarded.
            if (htSent == null || htReply == null || htAlert == null)
				ac.actfwk.Activities.UpdateCustomActivityType
					(
					atSMS,
					true,
					configs
					);
			#endregion

			return;
		}
		#endregion

		#region ***		formatPhoneNumber	***
        /// <summary>
        /// Produces a digits-only number. It prefers RawNumber and falls back to FormattedNumber,
        /// uses the record's country code or else the default, then either ensures the code is a
        /// prefix or strips it and applies the local prefix. The starts-with checks are textual, so
        /// with code 1 any number beginning with "1" counts as already prefixed. When no code is
        /// known, intCcode stays 0 and its text "0" is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string formatPhoneNumber(PhoneNumber _PhoneNumberObj,int? _DefaultCountryCode,bool _IncludeCountryCode){
            string strPhoneNum = "";

            int intCcode = 0;

            if (_PhoneNumberObj == null)
            {
                throw new Exception(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14324));
            }

			string PHONE_NUMBER = _PhoneNumberObj.RawNumber;

			if ( string.IsNullOrEmpty(PHONE_NUMBER) ) PHONE_NUMBER = _PhoneNumberObj.FormattedNumber;
			// Throws when neither the raw nor the formatted number has text.
			if ( string.IsNullOrEmpty(PHONE_NUMBER) && string.IsNullOrEmpty(_PhoneNumberObj.RawNumber) )
				throw new Exception(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14132));
			if ( string.IsNullOrEmpty(PHONE_NUMBER) )
				throw new Exception(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14216));

			strPhoneNum = "";
			// Keeps only digit characters, so spaces, brackets, dashes and "+" are dropped; a
			// number with no digits ends up as an empty string and is returned as such.
			foreach( char c in PHONE_NUMBER )
			{
				if( char.IsDigit( c ) )
					strPhoneNum += c.ToString();
			}

            intCcode = _PhoneNumberObj.CountryCode;

            if ( intCcode == 0 && _DefaultCountryCode.HasValue ) intCcode = _DefaultCountryCode.Value;



            if ( _IncludeCountryCode )
            {
              if( !string.IsNullOrEmpty( strPhoneNum ) )
                {
                    if(!strPhoneNum.StartsWith( intCcode.ToString() ) )
                    {
                        // Before prefixing, one leading character is dropped when the digits start
                        // with the looked-up text and are longer than one character.
                        if (strPhoneNum.StartsWith( eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14312) ) && strPhoneNum.Length > 1) strPhoneNum = strPhoneNum.Substring(1);
                        strPhoneNum = intCcode.ToString() + strPhoneNum;
                    }
                }
            }
            else
            {
                // Example: code 44 and digits "447700900123" become "7700900123", which then
                // receives the prefix from the next step because it does not start with '0'.
                // Digits exactly equal to the code are left alone.
                if( !string.IsNullOrEmpty( strPhoneNum ) && strPhoneNum.StartsWith(intCcode.ToString()) && strPhoneNum.Length > intCcode.ToString().Length)
                    strPhoneNum = strPhoneNum.Substring(intCcode.ToString().Length,strPhoneNum.Length - (intCcode.ToString().Length));

                if (!string.IsNullOrEmpty(strPhoneNum) && strPhoneNum[0]!='0')
                    strPhoneNum = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14318) + strPhoneNum;//leading zero
            }

            return strPhoneNum;
        }
		#endregion

		#region ***		readPhoneNumber	***
        /// <summary>
        /// Resolves the record's field by name, builds the phone-number field descriptor from its
        /// table and column names, and reads the value; the as-cast yields null when the value is
        /// not a PhoneNumber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PhoneNumber readPhoneNumber(MutableEntity _ACTRecord, string _MobilePhoneFieldName)
        {
            MutableEntityFieldDescriptor MobilePhoneFieldDescriptor;

            MobilePhoneFieldDescriptor = ac.MutableEntities.getFieldDescriptor(_ACTRecord, _MobilePhoneFieldName);

            PhoneNumberFieldDescriptor mphnf = ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14372), MobilePhoneFieldDescriptor.TableName, MobilePhoneFieldDescriptor.ColumnName));
            PhoneNumber pn = mphnf.GetValue(_ACTRecord) as PhoneNumber;

            return pn;
        }
        
        /// <summary>
        /// Same as the name-based overload, but starting from an already resolved field descriptor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PhoneNumber readPhoneNumber(MutableEntity _ACTRecord, MutableEntityFieldDescriptor _MobilePhoneFieldDescriptor)
        {
            PhoneNumberFieldDescriptor MobilePhoneFieldDescriptor = ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14390), _MobilePhoneFieldDescriptor.TableName, _MobilePhoneFieldDescriptor.ColumnName));
			return MobilePhoneFieldDescriptor.GetValue(_ACTRecord) as PhoneNumber;
        }

        /// <summary>
        /// Reads directly from a phone-number descriptor; a non-PhoneNumber value again becomes
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PhoneNumber readPhoneNumber(MutableEntity _ACTRecord, PhoneNumberFieldDescriptor _MobilePhoneFieldDescriptor)
        {
            return _MobilePhoneFieldDescriptor.GetValue(_ACTRecord) as PhoneNumber;
        }
		#endregion

		#region ***		recordSentHistory	***
        /// <summary>
        /// Convenience form that records no alert identifiers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void recordSentHistory(
			RecordHistory RecHistory,
			ContactList Recipients,
			Contact Sender,
			string _PhoneNumber,
			string _MessageText,
			uint? _MessageID,
			string _ReplyEmail,
			HistoryType _HistoryType,
			User _SendingUser,
			bool sendToUser)
		{
			recordSentHistory(RecHistory, Recipients, Sender, _PhoneNumber, _MessageText, _MessageID, _ReplyEmail, _HistoryType,null,null,_SendingUser, sendToUser);
		}

        /// <summary>
        /// Writes one history of the given type, dated now, for all recipients, then stamps the
        /// last-sent field on each of them. Nothing happens when RecHistory equals
        /// default(RecordHistory). A missing sending user falls back to the current user. Regarding
        /// text comes from Format_HistoryRegarding, and details are wrapped only when an alert ID
        /// is given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void recordSentHistory(
			RecordHistory RecHistory,
			ContactList Recipients,
			Contact Sender,
			string _PhoneNumber,
			string _MessageText,
			uint? _MessageID,
			string _ReplyEmail,
			HistoryType _HistoryType,
            string _AlertIDString,
            string _AlertIDStringAbbr,
			User _SendingUser,
			bool sendToUser)
		{
			if ( RecHistory != default(RecordHistory) )
			{
				if ( _SendingUser == null )
					_SendingUser = ac.actfwk.CurrentUser;

				string details = _MessageText;
				string regarding = Format_HistoryRegarding(_ReplyEmail, _PhoneNumber, _MessageID, sendToUser, _AlertIDStringAbbr);

				if (!string.IsNullOrEmpty(_AlertIDString))
				{
					details = Format_HistoryDetails(details, _AlertIDString);
				}


				try
				{
					ac.actfwk.Histories.CreateHistory(
															Recipients,
															System.Guid.Empty,
															_HistoryType,
															false,
															DateTime.Now,
															DateTime.Now,
															regarding,
															details,
															null, // do not attach file
															_SendingUser.ID,
															_SendingUser.ID
															);

					// Failures while stamping last-sent are swallowed, so contacts processed
					// before an error keep the new date and the rest do not; a null fdLastSent
					// also ends up here.
					try
					{
						foreach (Contact c in Recipients)
						{
							fdLastSent.SetValue(c, DateTime.Now);
							c.Update();
						}

					}
					catch { }


				}
				catch (Exception e)
				{
					// The history failure is logged first and then rethrown with the original as
					// inner exception; if the logging itself throws, that exception escapes
					// instead.
					LogHistoryFailure(Recipients, _HistoryType.HistoryTypeId, DateTime.Now, regarding, details, _SendingUser.ID);
					throw new Exception(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14408) + e.Message, e);
				}
			}
		}
        
        /// <summary>
        /// Appends one formatted line per failure, using only the first contact's ID; nothing is
        /// written when no log file is set or the list is null or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogHistoryFailure(ContactList contacts, int historyTypeId, DateTime historyDateTime, string historyRegarding, string historyDetails, Guid recordMangerId)
        {
            if (string.IsNullOrWhiteSpace(HistoryFailedLogFilename) || contacts == null)
                return;

            if (contacts.Count <= 0)
                return;

            File.AppendAllText(HistoryFailedLogFilename,
                string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14462),
                new object[] { contacts[0].ID, historyTypeId, historyDateTime, recordMangerId, historyRegarding, historyDetails, Environment.NewLine })
                );
        }
		#endregion

		#region ***		Format_HistoryDetails	***
        /// <summary>
        /// Wraps the message and the alert template text in one of two layouts, chosen by the
        /// framework's major version (22 and above, or below), and replaces one substring in the
        /// template text before inserting it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Format_HistoryDetails(string messageText, string activityTemplateString)
		{
			string returnVal = "";
			int i = ac.getVersion_Major();
			if (i >= 22)
			{
				returnVal = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14538)
                        + messageText
                        + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14738)
                        + activityTemplateString.Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14960), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14966))
                        + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(14974);
			} else {
				returnVal = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15198) + Environment.NewLine
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15410) + Environment.NewLine
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15490) + Environment.NewLine
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15590)
						+ messageText
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15622) + Environment.NewLine
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15634) + Environment.NewLine
						+ activityTemplateString.Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15654), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15660))
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15668) + Environment.NewLine
						+ eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15688);
			}

			return returnVal;
		}
		#endregion

		#region ***		Format_HistoryRegarding		***
        /// <summary>
        /// Chooses among four regarding formats by whether a message ID is given and whether the
        /// reply email differs from string.Empty. A null email is not equal to string.Empty, so it
        /// takes the with-email branch. The recipient marker appears only for sendToUser, and a
        /// non-empty alertID is appended at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Format_HistoryRegarding(string _ReplyEmail, string _PhoneNumber, uint? _MessageID, bool sendToUser, string alertID)
		{
            string returnVal=string.Empty;
            string sendTo = "";

            if (sendToUser)
            {
                sendTo = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15694);
            }

            if (_MessageID.HasValue)
            {
                if (_ReplyEmail != string.Empty)
                    returnVal = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15708), new object[] { _MessageID, sendTo, _PhoneNumber, _ReplyEmail });
                else
                    returnVal = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15788), _MessageID, sendTo, _PhoneNumber);
            }
            else
                if (_ReplyEmail != string.Empty)
                    returnVal = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15834) + sendTo + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15852) + _PhoneNumber +
                    eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15860) + _ReplyEmail;
                else
                    returnVal = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15892) + sendTo + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15910) + _PhoneNumber;

            if (!string.IsNullOrEmpty(alertID))
            {
                returnVal = returnVal + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15918) + alertID;
            }

            return returnVal;
        }
		#endregion

		#region ***		Is_MessageTheSame	***
        /// <summary>
        /// Treats a send as a repeat when the existing history's regarding ends with the regarding
        /// that would be built now, without message ID or alert ID, and the two message texts match
        /// after three substrings are removed from each. A null history returns false, while a
        /// missing phone number makes validatePhoneNumber throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Is_MessageTheSame(History _CurrentHistory, string _ReplyEmail, uint _MessageID, string _NewMessage, Contact _SendTo_Contact, ContactFieldDescriptor _PhoneField,bool sendToUser)
		{
            string PhoneNumberStringNew;

            if (_CurrentHistory == null)
            {
                return false;
            }

            string PhoneNumberString = string.Empty;
            PhoneNumber PhNum = readPhoneNumber(_SendTo_Contact, _PhoneField);
            bool Validated = validatePhoneNumber(PhNum, out PhoneNumberString);

            // Passing null for the message ID and alert ID yields the shorter regarding form,
            // which can be matched as the tail of a stored regarding that began with an ID.
            PhoneNumberStringNew = Format_HistoryRegarding(_ReplyEmail, PhoneNumberString, null, sendToUser, null);

            string oldMessage = ActClass2.clean_Details(_CurrentHistory.Details).Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15924), string.Empty).Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15930), string.Empty).Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15936), string.Empty);
            string newMessage = _NewMessage.Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15942), string.Empty).Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15948), string.Empty).Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15954), string.Empty);

            if (_CurrentHistory.Regarding.EndsWith(PhoneNumberStringNew))
            {
                return oldMessage == newMessage;
            }

            return false;
		}
		#endregion

		#region ***		validatePhoneNumber	***
        /// <summary>
        /// Either returns true with the formatted number or throws for a null number; it never
        /// returns false. Formatting uses Settings.DefaultCountry and Settings.IncludeCountryCode,
        /// so Settings must be loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool validatePhoneNumber(PhoneNumber _PhoneNumberObj, out string _CleanedPhoneNumber)
		{
			if (_PhoneNumberObj != null)
			{
				_CleanedPhoneNumber = formatPhoneNumber(_PhoneNumberObj, Settings.DefaultCountry, Settings.IncludeCountryCode);
				return true;
			}
			else
			{
				throw new Exception(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(15960));
			}
		}
		#endregion


		#region ***		generateMessageID	***
        /// <summary>
        /// Builds a numeric ID from the clock: the last digit of the day, then hour, minute and
        /// second, then the first two digits of the millisecond padded to two. Example: at
        /// 14:05:09.345 on day 23 the pieces are "3", "14", "5", "9" and "34", combined by the
        /// format string and parsed with Convert.ToUInt32.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint generateMessageID()
		{
            DateTime Now = DateTime.Now;

			string strID=string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16008),
				new object[]{
                         Now.Day.ToString()[Now.Day.ToString().Length-1],
                         Now.Hour.ToString(),
                         Now.Minute.ToString(),
                         Now.Second.ToString(),
                         Now.Millisecond.ToString().PadLeft(2, '0').Substring(0,2)
					 });

			uint returnVal=Convert.ToUInt32(strID);

			return returnVal;
		}
		#endregion
		#endregion


		#region ***			MISC			***
		#region		EMAIL REPLIES
        /// <summary>
        /// Uses the full name alone when the company is empty, the company alone when the name is
        /// empty, and both otherwise; a contact with neither value takes the first branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string formatEmailReplyName(Contact _Contact)
        {
            if (string.IsNullOrEmpty(_Contact.Company))
            {
                return string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16042), _Contact.FullName);
            }
            else if (string.IsNullOrEmpty(_Contact.FullName))
            {
                return string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16052), _Contact.Company);
            }
            return string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16062), _Contact.FullName, _Contact.Company);
        }

        /// <summary>
        /// Returns the text after a marker, cut at the first ';' and trimmed, or an empty string
        /// when the marker is absent or nothing follows it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string extractReplyEmailAddressFromRegarding(string regarding)
        {
            string returnVal = string.Empty;
            int indexStart = regarding.IndexOf(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16084));

            if (indexStart != -1 && indexStart + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16110).Length < regarding.Length)
            {
                returnVal = regarding.Substring(indexStart + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16136).Length);

                int indexStop = returnVal.IndexOf(';');

                if (indexStop > -1)
                {
                    returnVal = returnVal.Substring(0, indexStop);
                }

                returnVal = returnVal.Trim();
            }
            else
            {
                returnVal = string.Empty;
            }

            return returnVal;
        }
		#endregion
		#region		REPLY QUEUE
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<PrinoLio_Reply> processReplyQueue(out string Log)
		{
			StringBuilder s = new StringBuilder();

			Log=s.ToString();

			return null;
		}
		#endregion

		#region		Email Queue
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string processEmailQueue()
        {
            StringBuilder s = new StringBuilder();

            return s.ToString();
        }
		#endregion
		#region		REPLY MAIL
        /// <summary>
        /// A per-user file under the application data folder takes precedence, and its contents are
        /// returned untrimmed; without the file, the email field of the current user's own record
        /// is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetReplyEmailAddress()
		{
			string returnVal, path;

			// Check if it has been saved on a per User basis
			path = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16162), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

			if ( System.IO.File.Exists(path) )
			{
				returnVal = System.IO.File.ReadAllText(path);
			} 
			else 
			{
                returnVal = ac.Contacts.getField_String(ac.Users.get_MyRecord(), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16254), null);
            }
			
			return returnVal;
		}

        /// <summary>
        /// Resolves the given user's own contact record and delegates to the Contact overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetReplyEmailAddress(User MESSAGE_SENDER)
		{
			return GetReplyEmailAddress(ac.Users.get_MyRecord(MESSAGE_SENDER));
		}
        
        /// <summary>
        /// Uses the sender's email field when it has a value. Only a null sender checks the
        /// per-user file; a sender with an empty field skips the file and falls back to the current
        /// user's record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetReplyEmailAddress(Contact MESSAGE_SENDER)
        {
            string returnVal;

            if (MESSAGE_SENDER != null)
            {
                returnVal = ac.Contacts.getField_String(MESSAGE_SENDER, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16270), null);

                if (!string.IsNullOrEmpty(returnVal))
                    return returnVal;
            }
            else
            {
                #region		READ EMAIL FROM FILE ON PER USER BASE
                string path;

                // Check if it has been saved on a per User basis
                path = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16286), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }
                #endregion
            }

            returnVal = ac.Contacts.getField_String(ac.Users.get_MyRecord(), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16378), null);

            return returnVal;
        }
		#endregion


		#region		TEMPLATE FILENAMES

        /// <summary>
        /// Returns the per-activity-type template when that option is on and the file exists,
        /// otherwise the default activity template if it exists, otherwise null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetActivityTemplate(ActivityType ACTIVITYTYPE)
		{
            string file_name, returnVal;

            if (Settings.UseActivityTypeTemplates)
            {
                file_name = ac.getTemplateFileName(ACTIVITYTYPE.Name + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16394));

                if (File.Exists(file_name))
                {
                    return file_name;
                }
            }

            if (!string.IsNullOrWhiteSpace(Settings.DefaultActivityTemplate) && File.Exists(Settings.DefaultActivityTemplate))
            {
                returnVal = Settings.DefaultActivityTemplate;
            }
            else
            {
                returnVal = null;
            }

            return returnVal;
		}
		#endregion

		#region		REPLY EMAIL

        /// <summary>
        /// Resolution order: Settings.ReplyToEmailAddress, then the per-user file, then the current
        /// user's record whenever the result is still empty, including an empty file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getReplyEmailAddress()
        {
            string current_user_globalfile, returnVal = null;

            current_user_globalfile = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16406), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

            if (!string.IsNullOrEmpty(Settings.ReplyToEmailAddress))
            {
                returnVal = Settings.ReplyToEmailAddress;
            }
            else if (File.Exists(current_user_globalfile))
            {
                returnVal = File.ReadAllText(current_user_globalfile);
            }

            if (string.IsNullOrEmpty(returnVal))
            {
                returnVal = ac.Contacts.getField_String(ac.Users.get_MyRecord(), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16498), null);
            }

            return returnVal;
		}
		#endregion
		#region		SAVE REPLY EMAIL
        /// <summary>
        /// Writes the address to the per-user file only when it differs from
        /// Settings.ReplyToEmailAddress, creating the folder first; Settings itself is not updated,
        /// and write errors are swallowed. Because getReplyEmailAddress checks Settings first, a
        /// non-empty Settings value still wins over the saved file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveReplyEmailAddress(string EMAIL_ADDRESS)
		{
			if (Settings.ReplyToEmailAddress!=EMAIL_ADDRESS)
			{
				string path, path2;
                path2 = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16554), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
				path = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16600), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

                try
				{
					if(!Directory.Exists(path2))
						Directory.CreateDirectory(path2);

					if (Directory.Exists(path2))
						File.WriteAllText(path, EMAIL_ADDRESS);
				}
				catch
				{	}

			}
			return;
		}
		#endregion

		#region		COUNTRY CODE (PHONE PREFIX)

        /// <summary>
        /// Loads country dialling codes from a CSV cache under application data unless
        /// LOAD_FROM_REGISTRY is set, and returns early when the cache produced a non-empty list.
        /// Otherwise it fetches the full list through ac, makes that the current list and rewrites
        /// the cache with one line per country.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CacheCountryPhoneCodes
		(
		bool LOAD_FROM_REGISTRY,
		bool DISPLAY_LOAD_PROGRESS
		)
		{
            string countrycode_folder, filename;

            countrycode_folder = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16692), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

            filename = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16738), countrycode_folder);

			#region	READ FROM CACHE
            if (!LOAD_FROM_REGISTRY && File.Exists(filename))
            {
                string errorCode = "";

                clc = ParseTextToDataSet.ProcessCountryCodeCSVFile(filename, out errorCode);
            }
			#endregion

			// With LOAD_FROM_REGISTRY true, the cache file is neither read nor trusted; the list
			// is always fetched again and the file overwritten.
			if ( !LOAD_FROM_REGISTRY && clc != null && clc.Count > 0 )
				return;

			#region		PARSE LIST FROM WEBPAGE
			List<Country> countryList = ac.getCountryPhoneCodes_All(DISPLAY_LOAD_PROGRESS);
			clc = countryList;
			#endregion

			#region		SAVE TO CACHE
			StringBuilder sb = new StringBuilder();
			foreach (Country c in countryList)
			{
                sb.AppendLine(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16804), c.Name, c.CountryCode));
			}

			if ( !Directory.Exists(countrycode_folder) ) Directory.CreateDirectory(countrycode_folder);

			System.IO.File.WriteAllText(filename, sb.ToString());
			#endregion
		}
		#endregion

		#region		OPTED OUT
        /// <summary>
        /// Reads the opt-out flag; any failure, such as an unresolved field, counts as not opted
        /// out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasOptedOut(Contact CONTACT)
		{
			bool returnval;

			try
			{
				bool b = ac.Contacts.getField_Bool(CONTACT, fdOptOut);
				returnval = b;
			}
			catch
			{
				return false;
			}
			return returnval;
		}

        /// <summary>
        /// An opt-in field makes explicit consent required: a false value means opted out, and a
        /// true value falls through to the opt-out flag. Without a field name, only the opt-out
        /// flag counts, and errors give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasOptedOut(Contact CONTACT, string OPTIN_FIELDNAME)
		{
			try
			{
                if (!string.IsNullOrEmpty(OPTIN_FIELDNAME))
                {
                    bool b = ac.Contacts.getField_Bool(CONTACT, OPTIN_FIELDNAME);
                    if (b)
                    {
                        return HasOptedOut(CONTACT);
                    }
					else
					{
						return true;
					}
                    
				}
				else
				{
					return HasOptedOut(CONTACT);
				}
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// Counts opted-out and opted-in contacts and returns whether any opted out. Example: 5
        /// contacts with 2 flagged give true, OptOutCount 2, OptInCount 3. Any error resets the
        /// counts to 0 opted out and all opted in, returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasOptedOut(ContactList CONTACTS,out int OptOutCount,out int OptInCount)
		{
			try
			{
				OptOutCount = OptInCount = 0;
				foreach ( Contact c in CONTACTS )
				{
					if ( ac.Contacts.getField_Bool(c, fdOptOut) )
						OptOutCount++;
					else
						OptInCount++;
				}

				return OptOutCount > 0;
			}
			catch
			{
				OptOutCount = 0;
				OptInCount = CONTACTS.Count;
				return false;
			}
		}
		#endregion
		#endregion


		#region
        /// <summary>
        /// One web settings file per install path, database and user logon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetWebSettingsFilename() { return string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16828), ac.installpath, ac.actfwk.CurrentDatabase, ac.actfwk.CurrentUser.UserLogOn); }

        /// <summary>
        /// Loads the web settings file through loadXmlConfiguration when it exists; in both cases a
        /// missing reply address is filled from the current user's own record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrinoLio_Settings GetWebSettings()
		{
			PrinoLio_Settings returnval = new PrinoLio_Settings();
			string FILENAME = GetWebSettingsFilename();
			if (System.IO.File.Exists(FILENAME))
			{
				#region		READ FROM FILE
				returnval = loadXmlConfiguration(FILENAME);
				#endregion
			}
			else
			{
				#region		BLANK SETTINGS
                returnval.Username = FILENAME;
				#endregion
			}

			if(string.IsNullOrEmpty(returnval.ReplyToEmailAddress))
				returnval.ReplyToEmailAddress = ac.Contacts.getField_String(ac.Users.get_MyRecord(), eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16896), null);

			return returnval;
		}

        /// <summary>
        /// Writes username, encoded password and reply-to address as XML to the per-user web
        /// settings file, creating its folder and overwriting any existing file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveWebSettings(SMS4Web_Settings SETTINGS)
		{
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            System.Xml.XmlNode main = document.CreateElement(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16952));

            document.AppendChild(main);

            ActClass_XML.addElement(ref document, ref main, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16970), SETTINGS.Username);
            ActClass_XML.addElement(ref document, ref main, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(16996), string.IsNullOrEmpty(SETTINGS.Password) ? "" : encodePassword(SETTINGS.Password));
            ActClass_XML.addElement(ref document, ref main, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17016), SETTINGS.ReplyTo);

            FileInfo fi = new FileInfo(GetWebSettingsFilename());

            if (!Directory.Exists(fi.DirectoryName))
                Directory.CreateDirectory(fi.DirectoryName);

            System.IO.File.WriteAllText(fi.FullName, document.OuterXml);
		}
		#endregion



		
		#region		ALERT
        /// <summary>
        /// Reports whether an alert was already sent. It first checks whether the activity's
        /// regarding ends with a marker. It then scans the contact's histories of one type, newest
        /// first, for cleaned details ending in the formatted activity ID plus separator plus
        /// template name, and then for the activity ID alone. The most recent match is returned
        /// through CURRENTHISTORY, and any error gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasMessageBeenSent_Old(Activity ACTIVITY, Contact CONTACT, string TEMPLATE_NAME, out History CURRENTHISTORY)
		{
			CURRENTHISTORY = null;

			if (ACTIVITY != null && !string.IsNullOrEmpty(ACTIVITY.Regarding))
			{
				if (ACTIVITY.Regarding.EndsWith(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17034)))
				{
					return true;
				}
			}

            try
            {
                Contact c = CONTACT;
                HistoryList hl = ac.actfwk.Histories.GetHistories(new HistorySortCriteria[1] {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.HistoryDateTime),System.ComponentModel.ListSortDirection.Descending)
                },c);

                // Without an activity, the search key is the template name alone, and the ID-only
                // second pass is skipped.
                string actId_template_name = (ACTIVITY != null ? ACTIVITY.ActivityId.ToString(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17042)) + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17048) : "") + TEMPLATE_NAME;
                string cleaned_history = null;

                foreach (History h in hl)
                {
                    if (h.HistoryType.Name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17054))
                    {
                        cleaned_history = ActClass2.clean_Details(h.Details);

                        if (cleaned_history.EndsWith(actId_template_name))
                        {
                            CURRENTHISTORY = h;
                            return true;
                        }
                    }
                }

                if (ACTIVITY != null)
                {
                    actId_template_name = ACTIVITY.ActivityId.ToString(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17076));
                    cleaned_history = null;

                    foreach (History h in hl)
                    {
                        if (h.HistoryType.Name == eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17082))
                        {
                            cleaned_history = ActClass2.clean_Details(h.Details);

                            if (cleaned_history.EndsWith(actId_template_name))
                            {
                                CURRENTHISTORY = h;
                                return true;
                            }
                        }
                    }
                }
            }
            catch { }

            return false;
        }
		
        /// <summary>
        /// Adds an error history to the contact unless one with the same regarding and details
        /// already exists, so repeated identical failures are recorded once. A failed duplicate
        /// search still proceeds to create the history, and all errors are swallowed. Nothing
        /// happens while htError is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void RecordErrorHistory(Contact c, string error_message, string send_message, bool sendToUser = false)
        {
            try
            {
                if (htError != null)
                {

                    // The regarding holds a fixed prefix, an optional user marker and the error
                    // message, so the same error text sent to a user and to a contact produces
                    // different entries.
                    string regarding = eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17104) + (sendToUser ? eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17154) : "") + eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp(17174) + error_message;

                    try
                    {
                        Contact sc = c;
                        HistoryList hl = ac.actfwk.Histories.GetHistories(new HistorySortCriteria[1] {
                        new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.HistoryDateTime),System.ComponentModel.ListSortDirection.Descending)
                        },sc, new IFilterCriteria[] { new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.HistoryTypeId), ComparisonFilterCriteria.Operation.Equal, htError.HistoryTypeId) }
                        );


                        foreach (Act.Framework.Histories.History h in hl)
                        {
                            if (h.Regarding == regarding && h.Details == send_message)
                            {
                                return;
                            }
                        }
                    }
                    catch { }


                    ac.Histories.new_History(c, htError, DateTime.Now, regarding, send_message, null, false);
                }
            }
            catch
            { }
        }
		#endregion
	}
}
