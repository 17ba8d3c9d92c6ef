/*
 * Provides static helpers that take loosely typed object arguments, cast each one to a concrete
 * type and forward it to a single call, such as a message box, a string method, a history or
 * contact lookup, a report gateway query or an email send. Because the signatures use object, a
 * wrong argument type fails only at run time with an InvalidCastException in the helper. A null
 * passes a reference cast and fails later, at the member access or inside the called method.
 * Alongside the helpers sit plain settings holders, and a profile class that writes its fields to
 * an XML file when SaveToXml is called.
 */
namespace IxviVex
{
    using ActDataAccess;
    using IxviVex.DraftEmails;
    using Act.Framework;
    using Act.Framework.Activities;
    using Act.Framework.Contacts;
    using Act.Framework.Histories;
    using Act.Framework.Users;
    using Act.Shared.Collections;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public abstract partial class ActClass_SMS
    {
        /// <summary>
        /// Returns the button the user pressed. The argument is cast, not converted, so a
        /// non-string object throws instead of being shown through ToString.
        /// </summary>
        internal static DialogResult ShowMessage(object text)
        {
            return MessageBox.Show((string)text);
        }

        /// <summary>
        /// Passes the string straight to ActClass2.clean_Details and hands back its result as an
        /// object.
        /// </summary>
        internal static object CleanDetails(object details)
        {
            return ActClass2.clean_Details((string)details);
        }

        internal static object GetHistoryUserName(object history)
        {
            return ((History)history).ManageUserName;
        }

        /// <summary>
        /// The index goes straight to the list indexer, with no range check in this helper.
        /// </summary>
        internal static object GetContactAt(object contacts, int index)
        {
            return ((ContactList)contacts)[index];
        }

        /// <summary>
        /// Sorts the list in place using the given criteria; the second argument must be an actual
        /// SortCriteria array.
        /// </summary>
        internal static void SortData(object list, object criteria)
        {
            ((DataList<IData>)list).Sort((SortCriteria[])criteria);
        }

        internal static void FlushGateway(object gateway)
        {
            ((OleDbReportGateway)gateway).CloseConnection();
        }

        /// <summary>
        /// Runs a query chosen by name and returns its result as an object, so the caller must cast
        /// it back.
        /// </summary>
        internal static object QueryGateway(object gateway, object queryName)
        {
            return ((OleDbReportGateway)gateway).RunNamedQuery((string)queryName);
        }

        internal static object GetRowValue(object row, object columnName)
        {
            // Looks up a column by name. A database null comes back as DBNull.Value, not null, and
            // a missing column name throws rather than returning a default.
            return ((DataRow)row)[(string)columnName];
        }

        /// <summary>
        /// Takes exactly three arguments. Unused ones are ignored, so FormatText("{0}-{1}", "a",
        /// "b", null) gives "a-b". A placeholder of {3} or higher throws FormatException.
        /// </summary>
        internal static object FormatText(object format, object arg0, object arg1, object arg2)
        {
            return string.Format((string)format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Uses the culture-sensitive string overload of IndexOf. It returns -1 when the value is
        /// absent and 0 for an empty value: IndexOfText("abc", "") is 0.
        /// </summary>
        internal static int IndexOfText(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// A char search is ordinal and returns -1 when the character is absent.
        /// </summary>
        internal static int IndexOfChar(object text, char value)
        {
            return ((string)text).IndexOf(value);
        }

        internal static object TrimText(object text)
        {
            return ((string)text).Trim();
        }

        internal static void SetEmailSubject(object item, object subject)
        {
            ((ReplyEmailItem)item).EmailSubject = (string)subject;
        }

        /// <summary>
        /// Uses the shorter sendEmail overload, with no reply-to address, attachments or embedded
        /// items. The to, cc and bcc arguments must be string arrays.
        /// </summary>
        internal static void SendEmailSimple(object from, object subject, bool htmlBody, object body, object to, object cc, object bcc, object server, object username, object password, int port, bool ssl)
        {
            Email.sendEmail((string)from, (string)subject, htmlBody, (string)body, (string[])to, (string[])cc, (string[])bcc, (string)server, (string)username, (string)password, port, ssl);
        }

        internal static void SetEmailBody(object item, object body)
        {
            ((ReplyEmailItem)item).EmailBody = (string)body;
        }

        /// <summary>
        /// Local time, not UTC.
        /// </summary>
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static Type GetExceptionType(object exception)
        {
            return ((Exception)exception).GetType();
        }

        /// <summary>
        /// Returns null at the end of the chain. A loop that walks inner exceptions with this
        /// helper must stop on null.
        /// </summary>
        internal static object GetInnerException(object exception)
        {
            return ((Exception)exception).InnerException;
        }

        internal static object GetEmailSubject(object item)
        {
            return ((ReplyEmailItem)item).EmailSubject;
        }

        internal static object GetSendTo(object item)
        {
            return ((ReplyEmailItem)item).SendTo;
        }

        /// <summary>
        /// Uses the longer overload, where replyTo sits between body and the recipient arrays.
        /// Arguments map by position, so keep this order when calling it.
        /// </summary>
        internal static void SendEmailFull(object from, object subject, bool htmlBody, object body, object replyTo, object to, object cc, object bcc, object attachments, object embedded, object server, object username, object password, int port, bool ssl)
        {
            Email.sendEmail((string)from, (string)subject, htmlBody, (string)body, (string)replyTo, (string[])to, (string[])cc, (string[])bcc, (string[])attachments, (string[])embedded, (string)server, (string)username, (string)password, port, ssl);
        }

        /// <summary>
        /// Passes its arguments unchanged to ComposeDraft. The attachment is a single path string,
        /// not an array.
        /// </summary>
        internal static void SendMailMessage(object sender, object to, object subject, object body, object attachment, bool htmlBody, bool display)
        {
            ((DraftEmailSender)sender).ComposeDraft((string)to, (string)subject, (string)body, (string)attachment, htmlBody, display);
        }

        internal static object GetEmailBody(object item)
        {
            return ((ReplyEmailItem)item).EmailBody;
        }

        internal static object GetNewLine()
        {
            return Environment.NewLine;
        }

        /// <summary>
        /// StringBuilder.AppendLine adds the text followed by Environment.NewLine and returns the
        /// same builder, so the result can be chained.
        /// </summary>
        internal static object AppendLine2(object builder, object text)
        {
            return ((StringBuilder)builder).AppendLine((string)text);
        }

        internal static object GetActivityTypeName(object activityType)
        {
            return ((ActivityType)activityType).Name;
        }

        /// <summary>
        /// String inequality compares by value, ordinally. Two nulls count as equal, and a null
        /// against any string counts as different.
        /// </summary>
        internal static bool NotEqualsText(object left, object right)
        {
            return (string)left != (string)right;
        }

        internal static int GetCountryCount(object countries)
        {
            return ((List<Country>)countries).Count;
        }

        internal static object GetUserLogOn(object user)
        {
            return ((User)user).UserLogOn;
        }

        internal static object GetSettingsUsername(object settings)
        {
            return ((SMS4Web_Settings)settings).Username;
        }

        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        internal static object GetFrameworkHistories(object framework)
        {
            return ((ActFramework)framework).Histories;
        }

        internal static object GetContactHistories(object historyManager, object sortCriteria, object contact)
        {
            // The history manager does the lookup and the sorting, using the criteria array for
            // the given contact.
            return ((HistoryManager)historyManager).GetHistories((HistorySortCriteria[])sortCriteria, (Contact)contact);
        }

        internal static Guid GetActivityId(object activity)
        {
            return ((Activity)activity).ActivityId;
        }

        /// <summary>
        /// Uses the culture-sensitive overload of EndsWith; EndsWithText("abc", "") is true.
        /// </summary>
        internal static bool EndsWithText(object text, object value)
        {
            return ((string)text).EndsWith((string)value);
        }

        internal static object GetDataListEnumerator(object list)
        {
            // Returns a non-generic enumerator as an object; the caller casts it before it can
            // iterate.
            return ((DataList)list).GetEnumerator();
        }
    }

    /// <summary>
    /// Holds three credential-style values behind plain get/set properties, with no validation;
    /// each value stays null until it is assigned.
    /// </summary>
    public class SMS4Web_Settings
    {
        // Fields
        private string username;
        private string password;
        private string replyTo;

        public string Username
        {
            get
            {
                return this.username;
            }

            set
            {
                this.username = value;
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
            }
        }

        public string ReplyTo
        {
            get
            {
                return this.replyTo;
            }

            set
            {
                this.replyTo = value;
            }
        }
    }

    /// <summary>
    /// Holds settings as public fields. Only a few fields get explicit defaults (two-minute reply
    /// wait, proxy port 8080, three flags set to true, empty activation code); all others start as
    /// false, zero or null.
    /// </summary>
    public class PrinoLio_Settings
    {
        // Fields
        public string Activation_Code = "";
        public bool AutoCheck4Replies;
        public int AutoCheck4RepliesWaitMinutes = 2;
        public bool DebugMode;
        public string DefaultActivityTemplate;
        /// <summary>
        /// Nullable, so "no value set" (null) is kept separate from an actual number such as 0.
        /// </summary>
        public Nullable<int> DefaultCountry;
        public string DefaultCountry_Name;
        public string DefaultTemplate;
        public bool DefaultProxySettings = true;
        public string Email_Password;
        public int Email_Port;
        public string Email_Server;
        public bool Email_SSL;
        public string Email_Username;
        public bool Email_TLS;
        public bool EmailReplies = true;
        public bool EmailViaIxviVex;
        public bool EmailViaOutlook;
        public bool EmailViaSMTP;
        public bool IncludeCountryCode = true;
        public bool IncludeOriginalTextInReply;
        public bool Is_Activated;
        public string OleDatabase;
        public string OlePassword;
        public bool LogOnly;
        public string Password;
        /// <summary>
        /// Null here means no value was given, which is kept separate from an explicit number.
        /// </summary>
        public Nullable<int> MaximumMessages_PerSend;
        public string Proxy_Domain;
        public string Proxy_Password;
        public int Proxy_Port = 8080;
        public string Proxy_Server;
        public string Proxy_Username;
        public string ReplyToEmailAddress;
        public bool ReplyLogging;
        public bool Supports_AutoCheck4Replies;
        public bool UseActivityTypeTemplates;
        public string Username;
        /// <summary>
        /// Three states: null when never set, otherwise true or false.
        /// </summary>
        public Nullable<bool> inTrial;
        public string trialToken;
        public string trialEmail;
        public string trialLocation;
    }

  
}


namespace IxviVex.SettingsExtensions
{
    using IxviVex;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Inherits every field of PrinoLio_Settings and adds one private flag, which can only be read
    /// or changed through GetFlag and SetFlag.
    /// </summary>
    internal class ActSettingsExtension : PrinoLio_Settings
    {
        #region Fields

        /// <summary>
        /// The attribute hides this field from debugger variable windows; it has no effect at run
        /// time.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool flag = false;

        #endregion //Fields

        #region Members

        #region Methods

        public bool GetFlag()
        {
            return this.flag;
        }

        public void SetFlag(bool value)
        {
            this.flag = value;
        }

        #endregion //Methods

        #endregion //Members
    }
}


namespace IxviVex.CompanyProfile
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;
    using Environment = System.Environment;

    /// <summary>
    /// Gathers profile values through a mix of properties and Get/Set method pairs, then writes
    /// them out as one XML file.
    /// </summary>
    internal class CompanyProfile2
    {
        #region Fields

        /// <summary>
        /// Starts as an empty string, while the other text fields start as null until they are set.
        /// </summary>
        private string company = "";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string address;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string website;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string email;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string phone;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string country;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string industry;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string notes;

        /// <summary>
        /// Computed once per instance, when it is created: a fixed file name inside the current
        /// user's local application data folder.
        /// </summary>
        private string filePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Forms_Contact.xml");

        #endregion //Fields

        #region Members

        #region Properties

        public string Company
        {
            get
            {
                return this.company;
            }

            set
            {
                this.company = value;
            }
        }

        public string GetAddress()
        {
            return this.address;
        }

        public void SetAddress(string value)
        {
            this.address = value;
        }

        public string GetWebsite()
        {
            return this.website;
        }

        public void SetWebsite(string value)
        {
            this.website = value;
        }

        public string Email
        {
            get
            {
                return this.email;
            }

            set
            {
                this.email = value;
            }
        }

        public string Phone
        {
            get
            {
                return this.phone;
            }

            set
            {
                this.phone = value;
            }
        }

        public string Country
        {
            get
            {
                return this.country;
            }

            set
            {
                this.country = value;
            }
        }

        public string Industry
        {
            get
            {
                return this.industry;
            }

            set
            {
                this.industry = value;
            }
        }

        public string GetNotes()
        {
            return this.notes;
        }

        public void SetNotes(string value)
        {
            this.notes = value;
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Builds a new document on each call, so the file always holds the current field values
        /// and nothing from earlier saves.
        /// </summary>
        public void SaveToXml()
        {
            XmlDocument xmlDoc = default(XmlDocument);
            XmlNode xmlNode = default(XmlNode);

            xmlDoc = new XmlDocument();
            // The root element's name comes from the string table; the same lookup must be used
            // wherever this file is read back.
            xmlNode = xmlDoc.CreateElement(StringTable.StringTable.GetString(44484));
            xmlDoc.AppendChild(xmlNode);

            // Each call adds one child text element under the root. The order of these calls sets
            // the order of the elements in the file.
            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44502),
                this.Company);

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44520),
                this.GetAddress());

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44542),
                GetWebsite());

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44562),
                this.Email);

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44576),
                this.Phone);

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44590),
                this.Country);

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44608),
                this.Industry);

            XmlHelpers.XmlBuilder.AppendTextElement(
                ref xmlDoc,
                ref xmlNode,
                StringTable.StringTable.GetString(44628),
                this.GetNotes());

            // FileInfo is used only to get the folder that holds the target path.
            FileInfo info = new FileInfo(this.filePath);

            bool flag = !Directory.Exists(info.DirectoryName);

            // Creates the folder when it is missing, so that WriteAllText does not fail with a
            // missing-directory error on first use.
            if (flag)
            {
                Directory.CreateDirectory((string)GetDirectoryName(info));
            }

            // Overwrites any existing file. No declaration node was added to the document, so the
            // text written starts directly with the root element.
            File.WriteAllText(this.filePath, xmlDoc.OuterXml);
        }

        internal static object GetFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        /// <summary>
        /// Checks whether a file exists at the path; a null path gives false rather than throwing.
        /// </summary>
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        internal static bool HasChildNodes(object node)
        {
            return ((XmlNode)node).HasChildNodes;
        }

        internal static object GetChildNodes(object node)
        {
            return ((XmlNode)node).ChildNodes;
        }

        /// <summary>
        /// Compares ordinally by value, so null equals only null.
        /// </summary>
        internal static bool TextEquals(object left, object right)
        {
            return (string)left == (string)right;
        }

        /// <summary>
        /// InnerText joins the text of all descendant nodes, not just this node's own text.
        /// </summary>
        internal static object GetInnerText(object node)
        {
            return ((XmlNode)node).InnerText;
        }

        internal static object CreateElement2(object document, object name)
        {
            return ((XmlDocument)document).CreateElement((string)name);
        }

        /// <summary>
        /// Used by SaveToXml to get the folder to create before writing the file.
        /// </summary>
        internal static object GetDirectoryName(object fileInfo)
        {
            return ((FileInfo)fileInfo).DirectoryName;
        }

        #endregion //Methods

        #endregion //Members
    }
}
