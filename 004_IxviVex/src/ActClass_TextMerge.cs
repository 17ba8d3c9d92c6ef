/*
 * Fills text templates with values from Act.Framework contact, company, group, opportunity,
 * activity and history records, using two syntaxes: square-bracket fields handled by MergeText and
 * curly-brace fields handled by MergeText_CurlyBackets. The Merge and Merge_Text methods read a
 * template file or take template text, pick the first contact and first company of an opportunity,
 * and pass them to MergeText. Each overload chain fills in defaults (':' as separator, no history,
 * the machine's local time zone, the current user's record) before reaching one worker that scans
 * the template once, character by character. Activity and history fields are resolved by
 * getActivityFieldValue and getHistoryFieldValue, and every record lookup goes through the shared
 * ac field.
 */
namespace IxviVex
{
    /// <summary>
    /// Merge state lives only in locals of each call, so instances carry nothing between merges
    /// except the ac helper.
    /// </summary>
    public class ActClass_TextMerge
    {
        /// <summary>
        /// Supplies the Contacts, Companies, Users, Opportunities and Groups helpers used for field
        /// lookups, for sort orders, and to fetch the current user's or a record manager's record;
        /// every merge path dereferences it, so it must be set before any merge method is called.
        /// </summary>
        private ActClass2 ac;

        #region functions
        /// <summary>
        /// Reads the whole template file and merges it against the opportunity's first contact and
        /// first company, with no activity. If the opportunity has no contacts, contact fields such
        /// as "[c:Name]" stay in the output as written; if it has no company, company fields
        /// produce nothing.
        /// </summary>
        public string Merge(string _TemplateFilename, Act.Framework.Opportunities.Opportunity _Opp)
        {
            string templateText="";
            Act.Framework.Contacts.ContactList allContacts=null;
            Act.Framework.Companies.CompanyList allCompanies=null;
            Act.Framework.Contacts.Contact tempContact=null;
            string retString;

            // Load template text from text file
            using(System.IO.StreamReader sr = new System.IO.StreamReader(_TemplateFilename))
            {
                // The template is read in one piece because MergeText needs the full text to pair
                // each '[' with its ']'.
                templateText = sr.ReadToEnd();
                sr.Close();
            }

            // Get some objects we'll need
            allContacts = _Opp.GetContacts(ac.Contacts.SortBy_ContactName);
            allCompanies = _Opp.GetCompanies(ac.Companies.SortBy_CompanyName);

            // Both a null list and an empty list leave tempContact null, which MergeText accepts.
            if (allContacts != null && allContacts.Count != 0)
                tempContact = allContacts[0];

            // Same first-item rule as for contacts; no company means company fields merge to
            // nothing.
            Act.Framework.Companies.Company tempCompany;
            if (allCompanies != null && allCompanies.Count != 0)
                tempCompany = allCompanies[0];
            else
                tempCompany = null;

            // Merge!
            retString = this.MergeText(templateText, tempContact, tempCompany, _Opp, null);

            return retString;
        }

        /// <summary>
        /// Merges a template file against records the caller chooses; any of them may be null, and
        /// fields for a null record are handled by MergeText's per-prefix rules. No activity is
        /// passed, so activity fields produce nothing.
        /// </summary>
        public string Merge(string _TemplateFilename, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Opportunities.Opportunity _Opp)
        {
            System.IO.StreamReader sr;
            string templateText;
            string result;

            using (sr = new System.IO.StreamReader(_TemplateFilename))
            {
                templateText = sr.ReadToEnd();
                // The merge runs while the reader is still open, but it works only on
                // templateText, which has already been fully read.
                result = this.MergeText(templateText, _Contact, _Company, _Opp, null);
            }

            sr.Close();

            return result;
        }

        /// <summary>
        /// Same record selection as Merge(string, Opportunity), but the template text is passed in
        /// directly rather than read from a file.
        /// </summary>
        public string Merge_Text(string _TemplateText, Act.Framework.Opportunities.Opportunity _Opp)
        {
            Act.Framework.Contacts.ContactList allContacts = null;
            Act.Framework.Companies.CompanyList allCompanies = null;
            Act.Framework.Contacts.Contact tempContact;
            string retString;

            // Get some objects we'll need
            allContacts = _Opp.GetContacts(ac.Contacts.SortBy_ContactName);
            allCompanies = _Opp.GetCompanies(ac.Companies.SortBy_CompanyName);

            if (allContacts != null && allContacts.Count != 0)
                tempContact = allContacts[0];
            else
                tempContact = null;

            Act.Framework.Companies.Company tempCompany;
            if (allCompanies != null && allCompanies.Count != 0)
                tempCompany = allCompanies[0];
            else
                tempCompany = null;

            // Merge!
            retString = this.MergeText(_TemplateText, tempContact, tempCompany, _Opp, null);

            return (retString);
        }

        /// <summary>
        /// Shifts DATE by the difference between the target zone's UTC offset and the machine's
        /// local UTC offset, so DATE is treated as local machine time. Example: local UTC-5 and
        /// user UTC+1 give 1 - (-5) = 6 hours, so 09:00 becomes 15:00. A fractional difference such
        /// as 5.5 is applied as 5 hours 30 minutes.
        /// </summary>
        public static System.DateTime ChangeTimezone(System.DateTime DATE, System.TimeZoneInfo _UsersTimezone)
        {
            System.DateTime retDate;
            double offsetDifferenceInHours;

            // Both offsets are taken at DATE itself, so daylight saving in either zone is applied
            // as of that date and not as of today.
            offsetDifferenceInHours = _UsersTimezone.GetUtcOffset(DATE).TotalHours - System.TimeZoneInfo.Local.GetUtcOffset(DATE).TotalHours;
            retDate = DATE.AddHours(offsetDifferenceInHours);
            return retDate;
        }

        /// <summary>
        /// Maps an activity field name to text; only exact lower-case names match, so
        /// "ActivityType" returns an empty string, as does any unknown name. Start and end dates
        /// and times are moved into _UsersTimezone with ChangeTimezone and then formatted in the
        /// current culture's short date or time pattern.
        /// </summary>
        private string getActivityFieldValue(string _FieldName, Act.Framework.Activities.IActivity _Activity, System.TimeZoneInfo _UsersTimezone)
        {
            string retString = string.Empty;
            string fieldName = _FieldName;
            System.DateTime tempDate;

            switch (fieldName)
            {
                case "activitycurrenttimezone":
                    // Daylight or standard is decided at the activity's start time, and the zone
                    // name is cut to initials: for example "Eastern Daylight Time" becomes "EDT".
                    if (_UsersTimezone.IsDaylightSavingTime(_Activity.OccurTime))
                        retString = getInitals(_UsersTimezone.DaylightName);
                    else
                        retString = getInitals(_UsersTimezone.StandardName);
                    break;

                case "activitydetails":
                    // Null or whitespace-only details give an empty string. Text starting with
                    // "{\rtf" is stripped as RTF, and anything else is converted from HTML to
                    // plain text.
                    if (!string.IsNullOrWhiteSpace(_Activity.Details))
                    {
                        if (_Activity.Details.StartsWith("{\\rtf"))
                            retString = ActClass2.remove_RichTextFormating(_Activity.Details);
                        else
                            retString = ActClass_HTML.ToPlainText(_Activity.Details);
                    }
                    break;

                case "activityduration":
                    retString = _Activity.Duration;
                    break;

                case "activityenddate":
                    tempDate = ChangeTimezone(_Activity.OccurEndTime, _UsersTimezone);
                    retString = tempDate.ToShortDateString();
                    break;

                case "activityendtime":
                    System.DateTime endTime2 = ChangeTimezone(_Activity.OccurEndTime, _UsersTimezone);
                    retString = endTime2.ToShortTimeString();
                    break;

                case "activitygmthourdifference":
                    // The offset is the user zone's UTC offset at the activity's start, in hours,
                    // with no local-offset subtraction. A positive value gets a '+' prefix, a
                    // negative one keeps its own '-', and zero prints as "0"; for example +5.5
                    // gives "+5.5" and -8 gives "-8".
                    System.TimeSpan dateDifference4 = _UsersTimezone.GetUtcOffset(_Activity.OccurTime);
                    retString = string.Format("{0}{1}", (dateDifference4.TotalHours > 0 ? "+" : ""), dateDifference4.TotalHours);
                    break;

                case "activitylocation":
                    retString = _Activity.Location;
                    break;

                case "activityoccurtimezone":
                    // Gives the full zone name, where "activitycurrenttimezone" gives only its
                    // initials.
                    if (_UsersTimezone.IsDaylightSavingTime(_Activity.OccurTime))
                        retString = _UsersTimezone.DaylightName;
                    else
                        retString = _UsersTimezone.StandardName;
                    break;

                case "activitypriority":
                    retString = _Activity.Priority.Name;
                    break;

                case "activityregarding":
                    retString = _Activity.Regarding;
                    break;

                case "activityscheduledby":
                    retString = _Activity.ScheduledBy;
                    break;

                case "activityscheduledfor":
                    retString = _Activity.ScheduledFor;
                    break;

                case "activityscheduledwith":
                    retString = _Activity.ScheduledWith;
                    break;

                case "activityscheduledwithcompany":
                    retString = _Activity.ScheduledWithCompany;
                    break;

                case "activityscheduledwithphone":
                    retString = _Activity.ScheduledWithPhone;
                    break;

                case "activitystartdate":
                    tempDate = ChangeTimezone(_Activity.OccurTime, _UsersTimezone);
                    retString = tempDate.ToShortDateString();
                    break;

                case "activitystarttime":
                    System.DateTime timezoneDateTime3 = ChangeTimezone(_Activity.OccurTime, _UsersTimezone);
                    retString = timezoneDateTime3.ToShortTimeString();
                    break;

                case "activitytimeanddurationstring":
                    retString = _Activity.TimeAndDurationString;
                    break;

                case "activitytype":
                    retString = _Activity.Type.Name;
                    break;

                // Unknown field names merge to nothing instead of raising an error, so a mistyped
                // activity field disappears from the output.
                default:
                    retString = string.Empty;
                    break;
            }

            return (retString);
        }

        /// <summary>
        /// Builds an abbreviation from the upper-cased first letter of each space-separated word;
        /// runs of spaces are skipped by RemoveEmptyEntries. Example: "Central European Summer
        /// Time" gives "CEST". An empty or all-space string gives "".
        /// </summary>
        private string getInitals(string TEXT)
        {
            string[] words;
            string value;
            string word;
            int intCounter;

            words = TEXT.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            value = "";

            // Loop through all of the words and take the first letter of each
            for (intCounter = 0; intCounter < words.Length; intCounter++)
            {
                word = words[intCounter];

                // Only the first character is used, so upper-casing the whole word has the same
                // effect as upper-casing that character.
                value += word.ToUpper()[0];
            }

            return value;
        }


        /// <summary>
        /// Maps a history field name to text. It uses the same exact lower-case matching as
        /// getActivityFieldValue, but the dates and times are formatted as stored, with no
        /// time-zone shift, and Details is returned raw, with no RTF or HTML conversion. Unknown
        /// names give an empty string.
        /// </summary>
        private string getHistoryFieldValue(string FIELDNAME, Act.Framework.Histories.History HISTORY)
        {
            string retString = string.Empty;
            string fieldName = FIELDNAME;
            System.DateTime tempDate;

            switch (fieldName)
            {
                case "activitydetails":
                    retString = HISTORY.Details;
                    break;

                case "activityduration":
                    retString = HISTORY.Duration;
                    break;

                case "activityenddate":
                    tempDate = HISTORY.EndTime;
                    retString = tempDate.ToShortDateString();
                    break;

                case "activityendtime":
                    tempDate = HISTORY.EndTime;
                    retString = tempDate.ToShortTimeString();
                    break;

                case "activityregarding":
                    retString = HISTORY.Regarding;
                    break;

                case "activitystartdate":
                    tempDate = HISTORY.StartTime;
                    retString = tempDate.ToShortDateString();
                    break;

                case "activitystarttime":
                    tempDate = HISTORY.StartTime;
                    retString = tempDate.ToShortTimeString();
                    break;

                // For history records this key returns the same value as "activityduration".
                case "activitytimeanddurationstring":
                    retString = HISTORY.Duration;
                    break;

                case "activitytype":
                    retString = HISTORY.HistoryType.Name;
                    break;

                case "activitytypename":
                    retString = HISTORY.HistoryType.ActivityTypeName;
                    break;

                case "creationdate":
                    tempDate = HISTORY.CreateDate;
                    retString = tempDate.ToShortDateString();
                    break;

                case "editdate":
                    tempDate = HISTORY.EditDate;
                    retString = tempDate.ToShortDateString();
                    break;

                case "editoremailaddress":
                    retString = HISTORY.ManageUserName;
                    break;

                default:
                    retString = string.Empty;
                    break;
            }

            return retString;
        }

        /// <summary>
        /// Uses ':' as the prefix/field separator, so fields are written like "[c:First Name]".
        /// </summary>
        public string MergeText(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.IActivity _Activity)
        {
            return this.MergeText(_TemplateText, _Contact, _Company, _Opp, _Activity, ':');
        }

        public string MergeText(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.IActivity _Activity, char _FieldNameSeparator)
        {
            // Adds a null history record, so "h:" fields merge to nothing through this path.
            return MergeText(_TemplateText, _Contact, _Company, _Opp, _Activity, null, _FieldNameSeparator);
        }

        public string MergeText(string TEMPLATETEXT, Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Opportunities.Opportunity OPPORTUNITY, Act.Framework.Activities.IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, char FIELD_SEPARATOR)
        {
            // Times for activity fields are shown in the machine's own zone, so ChangeTimezone
            // shifts them by zero hours.
            return MergeText(TEMPLATETEXT, CONTACT, COMPANY, OPPORTUNITY, ACTIVITY, HISTORY, FIELD_SEPARATOR, System.TimeZoneInfo.Local);
        }

        public string MergeText(string TEMPLATETEXT, Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Opportunities.Opportunity OPPORTUNITY, Act.Framework.Activities.IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, char FIELD_SEPARATOR, System.TimeZoneInfo USERS_TIMEZONE)
        {
            // Fills the "my" record with the current user's record.
            return MergeText(TEMPLATETEXT, CONTACT, COMPANY, OPPORTUNITY, ACTIVITY, HISTORY, ac.Users.get_MyRecord(), FIELD_SEPARATOR, USERS_TIMEZONE);
        }

        /// <summary>
        /// Core square-bracket merge. Characters outside brackets are copied as they are;
        /// characters after '[' are collected until ']', and that text is split at the first
        /// FIELD_SEPARATOR into a record prefix and a field name. The prefix chooses the record,
        /// and the field is looked up and appended. A ']' with nothing open produces "[]", and a
        /// '[' never closed before the end drops the collected text.
        /// </summary>
        public string MergeText(string TEMPLATETEXT, Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Opportunities.Opportunity OPPORTUNITY, Act.Framework.Activities.IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, Act.Framework.Contacts.Contact MY_RECORD, char FIELD_SEPARATOR, System.TimeZoneInfo USERS_TIMEZONE)
        {
            string retString = string.Empty;
            bool isInsertField = false;
            string curlyBracketsValue = string.Empty;
            Act.Framework.Contacts.Contact managerRecord;
            Act.Framework.Contacts.ContactFieldDescriptor fieldDescriptor = null;
            string templateText;
            int stateInt;
            char tempChar;
            string[] splitStringArray = null;
            string fieldFormat = null;
            char specialCharacter;

            // Get the record of the contact's record manager
            if (CONTACT != null)
                managerRecord = ac.Users.get_MyRecord(ac.Users.getUser(CONTACT.RecordManagerID));
            else
                managerRecord = null;

            templateText = TEMPLATETEXT;

            // Loop thought every character in the template text
            for (stateInt = 0; stateInt < templateText.Length; stateInt++)
            {
                // Start looking at template text characters
                tempChar = templateText[stateInt];
                specialCharacter = tempChar;

                // Start of insert phrase
                if (specialCharacter == '[')
                {
                    isInsertField = true;
                }
                // End of insert phrase
                else if (specialCharacter == ']')
                {
                    // The split yields at most two parts, so "c:Phone:Ext" gives prefix "c" and
                    // field "Phone:Ext". Bracketed text with no separator gives one part and is
                    // written back unchanged, so "[note]" survives the merge.
                    splitStringArray = curlyBracketsValue.Split(new char[] { FIELD_SEPARATOR }, 2);
                    fieldFormat = null;

                    if (splitStringArray != null && splitStringArray.Length == 2)
                    {
                        try
                        {
                            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor2;
                            string fieldName;

                            // Get the record type of the insert phrase
                            fieldName = splitStringArray[0].ToLower();

                            switch (fieldName)
                            {
                                case "co":
                                case "company":
                                    if (COMPANY != null)
                                    {
                                        // "id" is a reserved field that outputs the record ID
                                        // formatted with "D" instead of looking up a field.
                                        if (splitStringArray[1] == "id")
                                            retString += COMPANY.ID.ToString("D");
                                        else
                                        {
                                            // A failing lookup is swallowed here, so a bad company
                                            // field adds nothing and the merge goes on.
                                            try
                                            {
                                                // A trailing '#' requests the "#" format and is
                                                // stripped before lookup, so "co:Revenue#" looks up
                                                // "Revenue" with format "#".
                                                if (splitStringArray[1].EndsWith("#"))
                                                    fieldFormat = "#";

                                                Act.Framework.Companies.CompanyFieldDescriptor companyFieldDescriptor = ac.Companies.getFieldDescriptor_ByDisplayName(splitStringArray[1].TrimEnd(new char[] { '#' }));
                                                retString += ac.Companies.getField_String(COMPANY, companyFieldDescriptor, fieldFormat);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    break;

                                case "c":
                                case "contact":
                                    // Unlike every other prefix, a missing contact keeps the field
                                    // in the output as written, for example "[c:Name]", where the
                                    // other record types drop it.
                                    if (CONTACT != null)
                                    {
                                        if (splitStringArray[1] == "id")
                                            retString += CONTACT.ID.ToString("D");
                                        else
                                        {
                                            try
                                            {
                                                if (splitStringArray[1].EndsWith("#"))
                                                    fieldFormat = "#";

                                                fieldDescriptor = ac.Contacts.getFieldDescriptor_ByDisplayName(splitStringArray[1].TrimEnd(new char[] { '#' }));
                                                // A display name that matches no contact field gives
                                                // a null descriptor, and the field is skipped.
                                                if (fieldDescriptor != null)
                                                    retString += ac.Contacts.getField_String(CONTACT, fieldDescriptor, fieldFormat);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    else
                                        retString += "[" + curlyBracketsValue + "]";
                                    break;

                                case "m":
                                case "my":
                                    // The "my" record comes from the caller or, through the
                                    // shorter overloads, from the current user; it uses the same
                                    // "id" and '#' rules as contacts.
                                    if (MY_RECORD != null)
                                    {
                                        if (splitStringArray[1] == "id")
                                            retString += MY_RECORD.ID.ToString("D");
                                        else
                                        {
                                            try
                                            {
                                                if (splitStringArray[1].EndsWith("#"))
                                                    fieldFormat = "#";

                                                fieldDescriptor = ac.Contacts.getFieldDescriptor_ByDisplayName(splitStringArray[1].TrimEnd(new char[] { '#' }));
                                                retString += ac.Contacts.getField_String(MY_RECORD, fieldDescriptor, fieldFormat);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    break;

                                case "o":
                                case "opportunity":
                                    if (OPPORTUNITY != null)
                                    {
                                        // Opportunity fields have no "id" or '#' handling; the
                                        // whole field text is used as the display name, and no
                                        // format is passed.
                                        fieldDescriptor2 = ac.Opportunities.getFieldDescriptor_ByDisplayName(splitStringArray[1]);
                                        retString += ac.Opportunities.getField_String(OPPORTUNITY, fieldDescriptor2, null);
                                    }
                                    break;

                                case "a":
                                case "activity":
                                    if (ACTIVITY != null)
                                        retString += getActivityFieldValue(splitStringArray[1], ACTIVITY, USERS_TIMEZONE);
                                    break;

                                case "h":
                                case "history":
                                    if (HISTORY != null)
                                        retString += getHistoryFieldValue(splitStringArray[1], HISTORY);
                                    break;

                                case "rm":
                                case "recordmanager":
                                    // The record manager is the one resolved from the contact
                                    // before the loop; it uses the same "id" and '#' handling as
                                    // contacts.
                                    if (managerRecord != null)
                                    {
                                        if (splitStringArray[1] == "id")
                                            retString += managerRecord.ID.ToString("D");
                                        else
                                        {
                                            try
                                            {
                                                if (splitStringArray[1].EndsWith("#"))
                                                    fieldFormat = "#";

                                                fieldDescriptor = ac.Contacts.getFieldDescriptor_ByDisplayName(splitStringArray[1].TrimEnd(new char[] { '#' }));
                                                retString += ac.Contacts.getField_String(managerRecord, fieldDescriptor, fieldFormat);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Any other failure while resolving a field is shown in a message box
                            // only in an interactive session. Either way that field adds nothing,
                            // and scanning continues with the next character.
                            if (System.Environment.UserInteractive)
                                System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }
                    else
                        retString += string.Format("[{0}]", curlyBracketsValue);

                    // Resetting after every ']' keeps text from one field from leaking into the
                    // next.
                    curlyBracketsValue = string.Empty;
                    isInsertField = false;
                }
                // If its an insert character, save it as the fieldname for merging later
                else if (isInsertField)
                    curlyBracketsValue += tempChar.ToString();
                // If its a regular character, add it to the output string.
                else
                    retString += tempChar.ToString();
            }

            return retString;
        }

        /// <summary>
        /// Uses the machine's local time zone and an empty company-contact name, so "s:" fields
        /// produce nothing.
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, char _FieldNameSeparator)
        {
            return MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, _FieldNameSeparator, System.TimeZoneInfo.Local);
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the company-contact name used by
        /// "s:" fields.
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, string _CompanyContactName, char _FieldNameSeparator)
        {
            return MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, _CompanyContactName, _FieldNameSeparator, System.TimeZoneInfo.Local);
        }

        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, char _FieldNameSeparator, System.TimeZoneInfo _UsersTimezone)
        {
            // Passes an empty company-contact name, so "s:contact" produces "" and "s:first name"
            // produces nothing.
            return MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, "", _FieldNameSeparator, _UsersTimezone);
        }

        /// <summary>
        /// Core curly-brace merge, structured like the square-bracket MergeText. In addition, a
        /// field may end in ":modifier" for upper or lower case or a field format, a "g" prefix
        /// reads group fields, an "s" prefix reads _CompanyContactName, and brace text with no
        /// separator can be a date token such as {day}. There is no '#' handling, and contact and
        /// company lookups are not wrapped in their own try blocks, so a failing field goes to the
        /// shared catch.
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, string _CompanyContactName, char _FieldNameSeparator, System.TimeZoneInfo _UsersTimezone)
        {
            string retString = "";
            bool insertFieldName = false;
            string insertFieldValue = "";
            Act.Framework.Contacts.Contact myRecord = null;
            string fieldName = null;

            myRecord = _MyRecord;
            // myRecord serves both the "m" and "rm" prefixes. When _MyRecord is given, both read
            // that record; when it is null and a contact is present, both read the contact's
            // record manager.
            if (myRecord == null && _Contact != null)
                myRecord = ac.Users.get_MyRecord((ac.Users.getUser(_Contact.RecordManagerID)));

            for (int stateInt = 0; stateInt < _TemplateText.Length; stateInt++)
            {
                char tempChar = _TemplateText[stateInt];

                switch (tempChar)
                {
                    case '{':
                        insertFieldName = true;
                        break;

                    case '}':
                    {
                        // Splits at the first separator only, so any further ':' stays in the
                        // field part for the modifier step below.
                        string[] fieldNameSplit = insertFieldValue.Split(new char[] { _FieldNameSeparator }, 2);

                        if (fieldNameSplit != null && fieldNameSplit.Length == 2)
                        {
                            try
                            {
                                string fieldValue = "";
                                string fieldFormat = null;
                                string fieldModifier = null;

                                // A trailing ":xxx" is either a case modifier or a field format
                                if (!string.IsNullOrEmpty(fieldNameSplit[1]) && fieldNameSplit[1].Contains(":"))
                                {
                                    string[] modifierSplit = fieldNameSplit[1].Split(new char[] { ':' });
                                    fieldNameSplit[1] = modifierSplit[0];
                                    fieldModifier = modifierSplit[1];

                                    // The listed words are case modifiers and leave fieldFormat
                                    // null. Any other modifier is passed as the format instead, so
                                    // "o:Close Date:yyyy" hands "yyyy" to getField_String.
                                    switch (fieldModifier)
                                    {
                                        case "u":
                                        case "U":
                                        case "upper":
                                        case "Upper":
                                        case "UPPER":
                                        case "uppercase":
                                        case "Uppercase":
                                        case "UPPERCASE":
                                        case "l":
                                        case "L":
                                        case "lower":
                                        case "Lower":
                                        case "LOWER":
                                        case "lowercase":
                                        case "Lowercase":
                                        case "LOWERCASE":
                                            break;

                                        default:
                                            fieldFormat = fieldModifier;
                                            break;
                                    }
                                }

                                // Only the prefix is lower-cased; "id", "contact" and "first name"
                                // are compared exactly as written.
                                fieldName = fieldNameSplit[0].ToLower();
                                switch (fieldName)
                                {
                                    case "c":
                                    case "contact":
                                        if (_Contact != null)
                                        {
                                            if (fieldNameSplit[1] == "id")
                                                fieldValue += _Contact.ID.ToString("D");
                                            else
                                                fieldValue += ac.Contacts.getField_String(_Contact, ac.Contacts.getFieldDescriptor_ByDisplayName(fieldNameSplit[1]), fieldFormat);
                                        }
                                        break;

                                    case "m":
                                    case "my":
                                        // For field lookups, a null myRecord falls back to the
                                        // current user's record from get_MyRecord().
                                        if (fieldNameSplit[1] == "id")
                                            fieldValue += myRecord.ID.ToString("D");
                                        else
                                            fieldValue += ac.Contacts.getField_String(myRecord ?? ac.Users.get_MyRecord(), ac.Contacts.getFieldDescriptor_ByDisplayName(fieldNameSplit[1]), fieldFormat);
                                        break;

                                    case "co":
                                    case "company":
                                        if (_Company != null)
                                        {
                                            if (fieldNameSplit[1] == "id")
                                                fieldValue += _Company.ID.ToString("D");
                                            else
                                                fieldValue += ac.Companies.getField_String(_Company, fieldNameSplit[1], fieldFormat);
                                        }
                                        break;

                                    case "g":
                                        // Only the short "g" prefix selects groups. The null check
                                        // applies to "id"; other group fields pass _Group to the
                                        // helper as it is.
                                        if (fieldNameSplit[1] == "id")
                                        {
                                            if (_Group != null)
                                                fieldValue += _Group.ID.ToString("D");
                                        }
                                        else
                                            fieldValue += ac.Groups.getField_String(_Group, fieldNameSplit[1], fieldFormat);
                                        break;

                                    case "o":
                                    case "opportunity":
                                        if (_Opp != null)
                                            fieldValue += ac.Opportunities.getField_String(_Opp, fieldNameSplit[1], fieldFormat);
                                        break;

                                    case "a":
                                    case "activity":
                                        if (_Activity != null)
                                            fieldValue += getActivityFieldValue(fieldNameSplit[1], _Activity, _UsersTimezone);
                                        break;

                                    case "rm":
                                    case "recordmanager":
                                        if (myRecord != null)
                                        {
                                            if (fieldNameSplit[1] == "id")
                                                fieldValue += myRecord.ID.ToString("D");
                                            else
                                                fieldValue += ac.Contacts.getField_String(myRecord, fieldNameSplit[1], fieldFormat);
                                        }
                                        break;

                                    // "s" fields come from the supplied name string, not from a
                                    // record. For example, with "Ann Lee", "s:contact" gives "Ann
                                    // Lee" and "s:first name" gives "Ann"; an empty name gives
                                    // nothing for "first name".
                                    case "s":
                                        if (fieldNameSplit[1] == "contact")
                                            fieldValue += _CompanyContactName;
                                        else if (fieldNameSplit[1] == "first name" && !string.IsNullOrEmpty(_CompanyContactName))
                                        {
                                            string[] nameParts = _CompanyContactName.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                                            if (nameParts != null && nameParts.Length != 0)
                                                fieldValue += nameParts[0];
                                        }
                                        break;
                                }

                                // Apply the case modifier
                                if (!string.IsNullOrEmpty(fieldModifier))
                                {
                                    switch (fieldModifier)
                                    {
                                        case "u":
                                        case "U":
                                        case "upper":
                                        case "Upper":
                                        case "UPPER":
                                        case "uppercase":
                                        case "Uppercase":
                                        case "UPPERCASE":
                                            fieldValue = fieldValue.ToUpper();
                                            break;

                                        case "l":
                                        case "L":
                                        case "lower":
                                        case "Lower":
                                        case "LOWER":
                                        case "lowercase":
                                        case "Lowercase":
                                        case "LOWERCASE":
                                            fieldValue = fieldValue.ToLower();
                                            break;
                                    }
                                }

                                // Appended only on success; an unknown prefix leaves fieldValue
                                // empty, so the field vanishes from the output.
                                retString += fieldValue;
                            }
                            catch (System.Exception ex)
                            {
                                // A failing field is reported in a message box only in an
                                // interactive session, adds nothing to the output, and does not
                                // stop the merge.
                                if (System.Environment.UserInteractive)
                                    System.Windows.Forms.MessageBox.Show(ex.Message);
                            }
                        }
                        else
                        {
                            // With no separator, the text is matched exactly as one of the date
                            // tokens, read from DateTime.Now when the token is reached. {day}
                            // gives two digits, so the 5th gives "05". The month name comes from
                            // the current culture: {month} is lower case, {Month} keeps the
                            // culture's casing, and {MONTH} is upper case.
                            fieldName = insertFieldValue;
                            switch (fieldName)
                            {
                                case "day":
                                case "Day":
                                case "DAY":
                                    retString += System.DateTime.Now.ToString("dd");
                                    break;

                                case "month":
                                    retString += System.DateTime.Now.ToString("MMMM").ToLower();
                                    break;

                                case "Month":
                                    retString += System.DateTime.Now.ToString("MMMM");
                                    break;

                                case "MONTH":
                                    retString += System.DateTime.Now.ToString("MMMM").ToUpper();
                                    break;

                                case "year":
                                case "Year":
                                case "YEAR":
                                    retString += System.DateTime.Now.ToString("yyyy");
                                    break;

                                default:
                                    // Any other brace text is written back unchanged, for example
                                    // "{note}"; a '}' with nothing open produces "{}".
                                    retString += "{" + insertFieldValue + "}";
                                    break;
                            }
                        }

                        // Clearing here lets the next '{' start a fresh field.
                        insertFieldValue = "";
                        insertFieldName = false;
                        break;
                    }

                    default:
                        // Text inside an unclosed '{' is only collected, so it is dropped if the
                        // template ends before a '}'. Square brackets have no meaning here and are
                        // copied through.
                        if (insertFieldName)
                            insertFieldValue += tempChar.ToString();
                        else
                            retString += tempChar.ToString();

                        break;
                }
            }

            // Return the string and dote
            return retString;
        }

        #endregion
    }
}
