/*
 * Replaces placeholder codes in template text with values taken from Act contact, company,
 * opportunity, activity, history, group and user records. There are two scanners. The
 * square-bracket scanner, MergeText, reads "[Entity:Field]" codes; the curly-brace scanner,
 * MergeText_CurlyBackets, reads the same shape in braces and also a few bare date keywords. Each
 * walks the text one character at a time, collects the characters between the delimiters, splits
 * them at the first separator into an entity and a field, and appends the looked-up value. The
 * Merge and Merge_Text entry points and the shorter MergeText overloads fill in defaults (the ':'
 * separator, no history, the machine's local timezone, the current user's own record) before
 * reaching the full scanner. Activity and history codes go to two switch-based helpers, and
 * activity times are shifted into a user timezone by ChangeTimezone.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Act.Shared;
using Act.Framework;

namespace IxviVex
{
    /// <summary>
    /// This is to merge template fields with real values
    /// </summary>
    public class ActClass_TextMerge
    {
        /// <summary>
        /// Every lookup in this class goes through this helper: field descriptors, field values,
        /// users and their own records. If it is null, the first merge throws a
        /// NullReferenceException.
        /// </summary>
        private ActClass2 ActClass2;    // access to the database and other commonly used functions.
        
        /// <summary>
        /// Only the helper is stored. Each merge keeps its scanning state in locals, so one
        /// instance can run any number of merges one after another.
        /// </summary>
        public ActClass_TextMerge(ActClass2 _ActClass2)
        {
            ActClass2 = _ActClass2; // set our ActClass as the one from above
        }

        #region TEXT MERGING

        /// <summary>
        /// Merge with Opportunity Template - uses its first contact and first company
        /// </summary>
        public string Merge(string _TemplateFilename, Act.Framework.Opportunities.Opportunity _Opp)
        {
            // Reads the whole template file into memory. If the file is missing, the StreamReader
            // constructor throws before any merging starts.
            StreamReader sr = new System.IO.StreamReader(_TemplateFilename);
            string stTemplateText = sr.ReadToEnd();
            sr.Close();

            // The sort order passed here decides which linked contact counts as the first one
            // below.
            Act.Framework.Contacts.ContactList lacContacts = _Opp.GetContacts(this.ActClass2.Contacts.SortBy_ContactName);
            // Likewise, the company sort order decides which linked company is used.
            Act.Framework.Companies.CompanyList lacCompanies = _Opp.GetCompanies(this.ActClass2.Companies.SortBy_CompanyName);
            // An opportunity with no linked contacts, or a null list, gives a null contact. The
            // scanner then takes its contact-missing branch for contact codes.
            Act.Framework.Contacts.Contact ctContact = lacContacts == null || lacContacts.Count == 0 ? null : lacContacts[0];
            // The same rule for companies: with none linked, company codes produce no text.
            Act.Framework.Companies.Company cmCompany = lacCompanies == null || lacCompanies.Count == 0 ? null : lacCompanies[0];

            // No activity is passed, so activity codes merge to nothing. The overload chain also
            // supplies a null history, the local timezone and the current user's own record.
            string stNewText = this.MergeText(stTemplateText, ctContact, cmCompany, _Opp, null);          

            return stNewText;
        }

        /// <summary>
        /// Merge with contact & company Template
        /// </summary>
        public string Merge(string _TemplateFilename, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Opportunities.Opportunity _Opp)
        {
            // Same file loading as the opportunity overload. Here the caller picks the contact and
            // company, and any of the three records may be null.
            StreamReader sr = new System.IO.StreamReader(_TemplateFilename);
            string stTemplateText = sr.ReadToEnd();
            sr.Close();
          
            // Passes all three records straight through, with no activity.
            string stNewText = this.MergeText(stTemplateText, _Contact, _Company, _Opp, null);

            return stNewText;
        }

        /// <summary>
        /// This merges a template using an opportunity for reference
        /// </summary>
        public string Merge_Text(string _TemplateText, Act.Framework.Opportunities.Opportunity _Opp)
        {
            // Same first-contact and first-company selection as Merge, but for template text
            // already held in memory instead of a file.
            Act.Framework.Contacts.ContactList lacContacts = _Opp.GetContacts(this.ActClass2.Contacts.SortBy_ContactName);
            Act.Framework.Companies.CompanyList lacCompanies = _Opp.GetCompanies(this.ActClass2.Companies.SortBy_CompanyName);

            // The explicit casts do the same job as the implicit selection in the file-based
            // overload.
            Act.Framework.Contacts.Contact ctContact = lacContacts != null && lacContacts.Count != 0 ? (Act.Framework.Contacts.Contact)lacContacts[0] : null;
            Act.Framework.Companies.Company cmCompany = lacCompanies != null && lacCompanies.Count != 0 ? (Act.Framework.Companies.Company)lacCompanies[0] : null;

            // As in Merge, no activity is supplied.
            string stNewText = this.MergeText(_TemplateText, ctContact, cmCompany, _Opp, null);

            return stNewText;
        }

        /// <summary>
        /// Convert a date to a different timezone
        /// </summary>
        public static DateTime ChangeTimezone(DateTime DATE, TimeZoneInfo _UsersTimezone)
        {
            // Difference in hours between the target zone's UTC offset and the machine's local
            // offset, both taken at DATE. Example: local UTC+1 and target UTC-5 give -6, so 15:00
            // becomes 09:00. A +5:30 target from a UTC local machine gives 5.5. When the target is
            // the local zone, the difference is 0 and the date is unchanged.
            double dbHours = _UsersTimezone.GetUtcOffset(DATE).TotalHours - System.TimeZoneInfo.Local.GetUtcOffset(DATE).TotalHours;
            // Only the clock value is shifted. The DateTime's Kind is left as it was.
            return DATE.AddHours(dbHours);            
        }

        /// <summary>
        /// Gets the TextMerge of an Activity
        /// </summary>
        private string GetActivityMergeText(string StringName, Act.Framework.Activities.IActivity _Activity, TimeZoneInfo _UsersTimezone)
        {
            // Code names that no case matches, and blank details, return this empty string, so the
            // code simply disappears from the output.
            string stMergeTextOfActvity = string.Empty;                       

            // C# string switches compare ordinally and case-sensitively, so the field part must
            // match the Activity.TextMaskedValue_* constant exactly.
            switch (StringName)
            {
                case Act.Framework.Activities.Activity.TextMaskedValue_Type:                    
                    stMergeTextOfActvity = _Activity.Type.Name;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_OccurDate:
                    // The occurrence time is shifted into the user's zone before formatting. The
                    // short date uses the current culture's pattern.
                    DateTime dtOccurDate = ChangeTimezone(_Activity.OccurTime, _UsersTimezone);
                    stMergeTextOfActvity = dtOccurDate.ToShortDateString();
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_OccurTime:
                    DateTime dtOccurTime = ChangeTimezone(_Activity.OccurTime, _UsersTimezone);
                    // Same shift as the date case, but only the time is formatted, again in the
                    // current culture.
                    stMergeTextOfActvity = dtOccurTime.ToShortTimeString();
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_ScheduledFor:
                    stMergeTextOfActvity = _Activity.ScheduledFor;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_ScheduledWith:
                    stMergeTextOfActvity = _Activity.ScheduledWith;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_ScheduledWithCompany:
                    stMergeTextOfActvity = _Activity.ScheduledWithCompany;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_ScheduledWithPhone:
                    stMergeTextOfActvity = _Activity.ScheduledWithPhone;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_ScheduledBy:
                    stMergeTextOfActvity = _Activity.ScheduledBy;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_Priority:
                    // Priority and Type are objects, so the merge uses their Name rather than the
                    // object itself.
                    stMergeTextOfActvity = _Activity.Priority.Name;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_Regarding:
                    stMergeTextOfActvity = _Activity.Regarding;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_Details:

                    // Null, empty or whitespace-only details leave the result empty.
                    if (!string.IsNullOrWhiteSpace(_Activity.Details))
                    {
                        // Text starting with an RTF header is stripped of formatting by the
                        // helper. Anything else goes through TextNormalizer.
                        if (_Activity.Details.StartsWith("{\\rtf"))
                        {
                            stMergeTextOfActvity = ActClass2.remove_RichTextFormating(_Activity.Details);
                        }
                        else
                        {
                            stMergeTextOfActvity = TextNormalization.TextNormalizer.NormalizeText(_Activity.Details);
                        }
                    }
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_Duration:
                    stMergeTextOfActvity = _Activity.Duration;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_Location:
                    stMergeTextOfActvity = _Activity.Location;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_TimeAndDurationString:
                    stMergeTextOfActvity = _Activity.TimeAndDurationString;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_UTCOffset:
                    // The offset comes from the user's zone at the occurrence time, not from the
                    // machine zone. A '+' is added only for positive values: 2 gives "+2", -5
                    // keeps its own sign as "-5", and 0 gives "0".
                    TimeSpan dt = _UsersTimezone.GetUtcOffset(_Activity.OccurTime);
                    stMergeTextOfActvity = string.Format(@"{0}{1}", dt.TotalHours > 0 ? "+" : "", dt.TotalHours);
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_CurrentTimeZone:
                    // The daylight or standard name is chosen by whether the occurrence time falls
                    // in daylight saving time in the user's zone. It is then shortened to
                    // initials, for example "Pacific Standard Time" becomes "PST".
                    if (_UsersTimezone.IsDaylightSavingTime(_Activity.OccurTime))
                    {
                        stMergeTextOfActvity = this.FormatName(_UsersTimezone.DaylightName);
                    }
                    else
                    {
                        stMergeTextOfActvity = this.FormatName(_UsersTimezone.StandardName);
                    }
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_DaylightName:
                    // Same daylight or standard choice as the CurrentTimeZone case, but the full
                    // name is returned without abbreviation.
                    bool daylightsavings = _UsersTimezone.IsDaylightSavingTime(_Activity.OccurTime);
                    stMergeTextOfActvity = daylightsavings ? _UsersTimezone.DaylightName : _UsersTimezone.StandardName;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_EndTime:
                    // The end time gets the same timezone shift as the start, using OccurEndTime.
                    DateTime dtEndTime = ChangeTimezone(_Activity.OccurEndTime, _UsersTimezone);
                    stMergeTextOfActvity = dtEndTime.ToShortTimeString();
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_EndDateTime:
                    DateTime dtEndDateTime = ChangeTimezone(_Activity.OccurEndTime, _UsersTimezone);
                    // Despite the EndDateTime name, only the date part of the shifted end is
                    // written.
                    stMergeTextOfActvity = dtEndDateTime.ToShortDateString();
                    break;           

                default:
                    break;
            }

            return stMergeTextOfActvity;
        }

        /// <summary>
        /// Builds the initials of a name, e.g. of a timezone name
        /// </summary>
        private string FormatName(string _RawName)
        {
            // Builds the result from the first character of each space-separated word. Empty or
            // all-space input returns an empty string, and a null name throws at Split.
            string stFormattedString = "";
            // RemoveEmptyEntries drops the gaps left by repeated spaces. That guarantees each word
            // has a first character to take.
            string[] lastWords = _RawName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lastWords.Length; i++)
            {
                string val = lastWords[i];
                // Each word is upper-cased before its first character is taken, so "central
                // european time" gives "CET".
                stFormattedString += val.ToUpper()[0];
            }

            return stFormattedString;
        }

        /// <summary>
        /// Merge History TextMergetStrings
        /// </summary>
        private string GetHistoryMergeText(string StringName, Act.Framework.Histories.History _History)
        {
            // As in the activity helper, unknown code names and null properties leave the code
            // merged as empty or null text.
            string stMergeText = string.Empty;
            switch (StringName)
            {
                case Act.Framework.Histories.History.TextMaskedValue_Type:
                    stMergeText = _History.HistoryType.Name;
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_Details:
                    stMergeText = _History.Details;
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_EditDate:
                    // History dates are formatted as stored. Unlike activity times, they are not
                    // shifted into a user timezone.
                    DateTime dtEditDateAndTime = _History.EditDate;
                    stMergeText = dtEditDateAndTime.ToShortDateString();
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_CreateDate:
                    DateTime dtCreateDate = _History.CreateDate;
                    stMergeText = dtCreateDate.ToShortDateString();
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_Regarding:
                    stMergeText = _History.Regarding;
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_Duration:
                    // Duration is already a string on the history record and is copied as is.
                    stMergeText = _History.Duration;
                    break;

                case Act.Framework.Activities.Activity.TextMaskedValue_TimeAndDurationString:
                    stMergeText = _History.Duration;
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_EndTime:
                    DateTime dtHEndTime = _History.EndTime;
                    stMergeText = dtHEndTime.ToShortTimeString();
                    break;
                case Act.Framework.Histories.History.TextMaskedValue_EndDateTime:
                    // Only the date part of the end time is written, in the current culture's
                    // short pattern.
                    DateTime dtHEndDateTime = _History.EndTime;
                    stMergeText = dtHEndDateTime.ToShortDateString();
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_StartDateTime:
                    DateTime dtStartDateTime = _History.StartTime;
                    // Only the date part of the start time is written.
                    stMergeText = dtStartDateTime.ToShortDateString();
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_StartTime:
                    DateTime dtStartTime = _History.StartTime;
                    // Only the time part of the start is written.
                    stMergeText = dtStartTime.ToShortTimeString();
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_ManagerName:
                    stMergeText = _History.ManageUserName;
                    break;

                case Act.Framework.Histories.History.TextMaskedValue_ActivityType:
                    // The activity type name comes from the history type, not from a linked
                    // activity.
                    stMergeText = _History.HistoryType.ActivityTypeName;
                    break;

                default:                   
                    break;
            }

            return stMergeText;
        }

        /// <summary>
        /// Replace the [Entity:Field] codes with their values, using ':' as the field name separator
        /// </summary>
        public string MergeText(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.IActivity _Activity)
        {
            // Colon is the default separator between entity and field, as in "[Contact:Phone]".
            string newText = MergeText(_TemplateText, _Contact, _Company, _Opp, _Activity, ':');
            return newText;
        }

        /// <summary>
        /// Merge without a history
        /// </summary>
        public string MergeText(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.IActivity _Activity, char _FieldNameSeparator)
        {
            // Passes a null history, so history codes produce no text through this path.
            string newText = MergeText(_TemplateText, _Contact, _Company, _Opp, _Activity, null, _FieldNameSeparator);
            return newText;
        }

        /// <summary>
        /// Merge using the local timezone
        /// </summary>
        public string MergeText(string TEMPLATETEXT, Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Opportunities.Opportunity OPPORTUNITY, Act.Framework.Activities.IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, char FIELD_SEPARATOR)
        {
            // Activity times are left unshifted here because the target zone is the local one,
            // which makes ChangeTimezone add 0 hours.
            string newText = MergeText(TEMPLATETEXT, CONTACT, COMPANY, OPPORTUNITY, ACTIVITY, HISTORY, FIELD_SEPARATOR, TimeZoneInfo.Local);
            return newText;
        }       

        /// <summary>
        /// Perform the field substitutions
        /// </summary>
        public string MergeText(string TEMPLATETEXT, Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Opportunities.Opportunity OPPORTUNITY, Act.Framework.Activities.IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, char FIELD_SEPARATOR, TimeZoneInfo USERS_TIMEZONE)
        {
            // The current user's own record supplies the values for mydata codes.
            string newText = MergeText(TEMPLATETEXT, CONTACT, COMPANY, OPPORTUNITY, ACTIVITY, HISTORY, ActClass2.Users.MyRecord, FIELD_SEPARATOR, USERS_TIMEZONE);
            return newText;
        }

        /// <summary>
        /// Perform the field substitutions of the [Entity:Field] codes
        /// </summary>
        public string MergeText(string TEMPLATETEXT, Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Opportunities.Opportunity OPPORTUNITY, Act.Framework.Activities.IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, Act.Framework.Contacts.Contact MY_RECORD, char FIELD_SEPARATOR, TimeZoneInfo USERS_TIMEZONE)
        {
            // The output is built by appending one character or value at a time. Text outside
            // brackets is copied unchanged.
            string newText = string.Empty;

            // True between an opening and a closing bracket. While it is set, characters go into
            // fieldName instead of the output.
            bool isInsideFieldName = false;
            string fieldName = string.Empty;

            // Shared by the contact, mydata and record-manager branches. Each branch assigns it
            // again before use.
            Act.Framework.Contacts.ContactFieldDescriptor contactField = null;

            // the record manager of the contact
            Act.Framework.Contacts.Contact recordManager = CONTACT != null ? this.ActClass2.Users.get_MyRecord(this.ActClass2.Users.getUser(CONTACT.RecordManagerID)) : null;

            // A second '[' before a ']' keeps the characters already collected, so "[a[b]" is read
            // as the code "ab". Text after an unclosed '[' at the end never reaches the output.
            for (int I = 0; I < TEMPLATETEXT.Length; I++)
            {
                char ch = TEMPLATETEXT[I];

                switch (ch)
                {
                    case '[':
                        isInsideFieldName = true;
                        continue;
                    case ']':
                        // The text is split only at the first separator. "Contact:Phone:Ext" gives
                        // the entity "Contact" and the field "Phone:Ext". Text with no separator
                        // yields one item and goes to the else branch.
                        string[] items = fieldName.Split(new char[] { FIELD_SEPARATOR }, 2);
                        // Reset for every code, so a format picked for one code never carries over
                        // to the next.
                        string specialFormat = null;

                        if (items != null && items.Length == 2)
                        {
                            try
                            {
                                // Only the entity part is lower-cased, so "Company", "COMPANY" and
                                // "company" all match. The field part keeps its case for the
                                // display-name lookup.
                                string tempVariable = items[0].ToLower();

                                switch (tempVariable)
                                {
                                    case "company":
                                        if (COMPANY != null)
                                        {
                                            if (items[1] == "")
                                            {
                                                newText = newText + COMPANY.ID.ToString("");
                                            }
                                            else
                                            {
                                                // Lookup or formatting failures for this one code
                                                // are swallowed. The code yields no text and
                                                // scanning continues.
                                                try
                                                {
                                                    if (items[1].EndsWith(""))
                                                    {
                                                        specialFormat = "";
                                                    }

                                                    // Trailing '#' characters are trimmed before the
                                                    // lookup, so "Revenue#" looks up the display name
                                                    // "Revenue".
                                                    Act.Framework.Companies.CompanyFieldDescriptor companyField = this.ActClass2.Companies.getFieldDescriptor_ByDisplayName(items[1].TrimEnd('#'));
                                                    // The helper formats the value, using specialFormat
                                                    // when it is set.
                                                    newText = newText + this.ActClass2.Companies.getField_String(COMPANY, companyField, specialFormat);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        break;

                                    case "contact":
                                        if (CONTACT != null)
                                        {
                                            if (items[1] == "")
                                            {
                                                newText = newText + CONTACT.ID.ToString("");
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    if (items[1].EndsWith(""))
                                                    {
                                                        specialFormat = "";
                                                    }

                                                    // Resolves the contact field by display name, with
                                                    // trailing '#' characters removed as for companies.
                                                    contactField = this.ActClass2.Contacts.getFieldDescriptor_ByDisplayName(items[1].TrimEnd('#'));
                                                    // An unknown display name gives a null descriptor.
                                                    // The code then adds nothing to the output.
                                                    if (contactField != null)
                                                    {
                                                        newText = newText + this.ActClass2.Contacts.getField_String(CONTACT, contactField, specialFormat);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else
                                        {
                                            newText = newText + "" + fieldName + "";
                                        }
                                        break;

                                    case "mydata":
                                        if (MY_RECORD != null)
                                        {
                                            if (items[1] == "")
                                            {
                                                // This uses the own record passed in as
                                                // MY_RECORD.
                                                newText = newText + MY_RECORD.ID.ToString("");
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    if (items[1].EndsWith(""))
                                                    {
                                                        specialFormat = "";
                                                    }

                                                    // The own record is a contact, so its fields resolve
                                                    // through the contact field descriptors.
                                                    contactField = this.ActClass2.Contacts.getFieldDescriptor_ByDisplayName(items[1].TrimEnd('#'));
                                                    // A failed lookup is caught by the surrounding try,
                                                    // and the code then contributes nothing.
                                                    newText = newText + this.ActClass2.Contacts.getField_String(MY_RECORD, contactField, specialFormat);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        break;

                                    case "opp":
                                        if (OPPORTUNITY != null)
                                        {
                                            // Opportunity display names are used as written, with
                                            // no '#' trimming and no special format. There is no
                                            // inner try, so a failure here goes to the outer
                                            // catch.
                                            Act.Framework.MutableEntities.MutableEntityFieldDescriptor oppField = this.ActClass2.Opportunities.getFieldDescriptor_ByDisplayName(items[1]);
                                            newText = newText + this.ActClass2.Opportunities.getField_String(OPPORTUNITY, oppField, null);
                                        }
                                        break;

                                    case "activity":
                                        if (ACTIVITY != null)
                                        {
                                            // The user's timezone is passed on so activity dates
                                            // and times come out in that zone.
                                            newText = newText + this.GetActivityMergeText(items[1], ACTIVITY, USERS_TIMEZONE);
                                        }
                                        break;

                                    case "history":
                                        if (HISTORY != null)
                                        {
                                            // History values are never timezone-shifted; see
                                            // GetHistoryMergeText.
                                            newText = newText + this.GetHistoryMergeText(items[1], HISTORY);
                                        }
                                        break;

                                    case "":
                                        // Uses the record manager resolved once before the loop.
                                        // It is null when no contact was supplied, and the code
                                        // then yields nothing.
                                        if (recordManager != null)
                                        {
                                            if (items[1] == "")
                                            {
                                                newText = newText + recordManager.ID.ToString("");
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    if (items[1].EndsWith(""))
                                                    {
                                                        specialFormat = "";
                                                    }

                                                    // The record manager is a contact record, so contact
                                                    // field descriptors apply, with trailing '#'
                                                    // removed.
                                                    contactField = this.ActClass2.Contacts.getFieldDescriptor_ByDisplayName(items[1].TrimEnd('#'));
                                                    newText = newText + this.ActClass2.Contacts.getField_String(recordManager, contactField, specialFormat);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        break;

                                    default:
                                        break;
                                }
                            }
                            catch (Exception exception)
                            {
                                // The message box appears only in an interactive session. In a
                                // service or other non-interactive process, the error is dropped
                                // silently. Either way the failing code adds no text and the merge
                                // goes on.
                                if (Environment.UserInteractive)
                                {
                                    MessageBox.Show(exception.Message);
                                }
                            }
                        }
                        else
                        {
                            newText = newText + string.Format("", fieldName);
                        }

                        // Clearing the collected name and leaving field mode after every ']' makes
                        // each code start fresh. A stray ']' outside a code is consumed with an
                        // empty name.
                        fieldName = string.Empty;
                        isInsideFieldName = false;
                        continue;
                    default:

                        // Ordinary characters go either into the code name being collected or
                        // straight into the output.
                        if (isInsideFieldName == true)
                        {
                            fieldName = fieldName + ch;
                        }
                        else
                        {
                            newText = newText + ch;
                        }

                        continue;
                }
            }

            // Any code left unclosed at the end of the template is not included.
            return newText;
        }


        /// <summary>
        /// Perform the field substitutions
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, char _FieldNameSeparator)
        {
            // Uses the machine's local timezone, so activity times are not shifted.
            string newText = MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, _FieldNameSeparator, TimeZoneInfo.Local);
            return newText;
        }

        /// <summary>
        /// Perform the field substitutions
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, string _CompanyContactName, char _FieldNameSeparator)
        {
            // Same as the overload above, but with a company-contact name for regarding codes.
            string newText = MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, _CompanyContactName, _FieldNameSeparator, TimeZoneInfo.Local);
            return newText;
        }

        /// <summary>
        /// Perform the field substitutions
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, char _FieldNameSeparator, TimeZoneInfo _UsersTimezone)
        {
            // Supplies an empty company-contact name, so regarding codes add nothing through this
            // path.
            string newText = MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, "", _FieldNameSeparator, _UsersTimezone);
            return newText;
        }

        /// <summary>
        /// Perform the field substitutions
        /// </summary>
        public string MergeText_CurlyBackets(string _TemplateText, Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opp, Act.Framework.Activities.Activity _Activity, Act.Framework.Contacts.Contact _MyRecord, string _CompanyContactName, char _FieldNameSeparator, TimeZoneInfo _UsersTimezone)
        {
                // Same character-by-character scanner as MergeText, but delimited by '{' and '}'.
                // It also recognises bare keywords that have no separator.
                string newText = "";

                bool isInsideFieldName = false;
                // Collects the characters between '{' and '}'. It is cleared after each closing
                // brace.
                string fieldName = "";

                // without an own record, use the record manager of the contact
                if (_MyRecord == null && _Contact != null)
                {
                        // When no own record is given, the contact's record manager stands in.
                        // This affects mydata codes and the record branch below.
                        _MyRecord = this.ActClass2.Users.get_MyRecord(this.ActClass2.Users.getUser(_Contact.RecordManagerID));
                }

                for (int I = 0; I < _TemplateText.Length; I++)
                {
                        char ch = _TemplateText[I];                          

                        switch (ch)
                        {
                                case '{':
                                        isInsideFieldName = true;
                                        continue;
                                case '}':
                                        // Split at the first separator only, as in the bracket
                                        // scanner.
                                        string[] items = fieldName.Split(new char[] { _FieldNameSeparator }, 2);

                                        if (items != null && items.Length == 2)
                                        {
                                                try
                                                {
                                                        string fieldText = "";
                                                        // Reset for every code, so a format from one code
                                                        // never applies to another.
                                                        string specialFormat = null;

                                                        if (!string.IsNullOrEmpty(items[1]) && items[1].Contains(""))
                                                        {
                                                                // The field part is split at ':' into a field name
                                                                // and a format. With ':' as the separator,
                                                                // "{Contact:Birth Date:d}" gives the field "Birth
                                                                // Date" and the format "d". Any further parts are
                                                                // ignored.
                                                                string[] formatParts = items[1].Split(':');
                                                                items[1] = formatParts[0];
                                                                specialFormat = formatParts[1];
                                                        }

                                                        // The entity is matched case-insensitively. The
                                                        // field and format keep their case.
                                                        string tempVariable = items[0].ToLower();
                                                      
                                                        switch (tempVariable)
                                                        {
                                                        case "group":
                                                                if (items[1] == "")
                                                                {
                                                                        fieldText += _Group.ID.ToString("");
                                                                }
                                                                else
                                                                {
                                                                        // Group fields are looked up by name through the
                                                                        // helper, together with the optional format.
                                                                        fieldText += this.ActClass2.Groups.getField_String(_Group, items[1], specialFormat);
                                                                }
                                                                break;

                                                        case "opp":
                                                            if (_Opp != null)
                                                            {                                                                        
                                                                // Unlike the bracket scanner, opportunity fields
                                                                // here are looked up by name string with the
                                                                // optional format.
                                                                fieldText += this.ActClass2.Opportunities.getField_String(_Opp, items[1], specialFormat);
                                                            }

                                                            break;
                                                        case "activity":
                                                            if (_Activity != null)
                                                            {
                                                                // Activity codes are shifted into _UsersTimezone by
                                                                // GetActivityMergeText.
                                                                fieldText += this.GetActivityMergeText(items[1], _Activity, _UsersTimezone);
                                                            }
                                                            break;

                                                        case "company":
                                                                if (_Company != null)
                                                                {
                                                                        if (items[1] == "")
                                                                        {
                                                                                fieldText += _Company.ID.ToString("");
                                                                        }
                                                                        else
                                                                        {
                                                                                // Company fields are looked up by name string, with
                                                                                // the optional format.
                                                                                fieldText += this.ActClass2.Companies.getField_String(_Company, items[1], specialFormat);
                                                                        }
                                                                }
                                                                break;

                                                        case "mydata":
                                                            if (items[1] == "")
                                                            {
                                                                fieldText += _MyRecord.ID.ToString("");
                                                            }
                                                            else
                                                            {
                                                                // If the own record is still null, for example when
                                                                // no contact was given either, the current user's
                                                                // own record is used.
                                                                fieldText += this.ActClass2.Contacts.getField_String(_MyRecord ?? this.ActClass2.Users.MyRecord, this.ActClass2.Contacts.getFieldDescriptor_ByDisplayName(items[1]), specialFormat);
                                                            }

                                                            break;

                                                        case "contact":
                                                                if (_Contact != null)
                                                                {
                                                                        if (items[1] == "")
                                                                        {
                                                                                fieldText += _Contact.ID.ToString("");
                                                                        }
                                                                        else
                                                                        {
                                                                                // The contact field is resolved by display name
                                                                                // before the value is formatted.
                                                                                fieldText += this.ActClass2.Contacts.getField_String(_Contact, this.ActClass2.Contacts.getFieldDescriptor_ByDisplayName(items[1]), specialFormat);
                                                                        }
                                                                }
                                                                break;

                                                        case "":
                                                            if (_MyRecord != null)
                                                            {
                                                                if (items[1] == "")
                                                                {
                                                                    fieldText += _MyRecord.ID.ToString("");
                                                                }
                                                                else
                                                                {
                                                                    // This branch reads the own record, or the record
                                                                    // manager standing in for it, by field name string
                                                                    // rather than by descriptor.
                                                                    fieldText += this.ActClass2.Contacts.getField_String(_MyRecord, items[1], specialFormat);
                                                                }
                                                            }

                                                            break;

                                                        case "regarding":
                                                                //For opportunities, its the name of the potential contact, otherwise its the company's name
                                                                if (items[1] == "")
                                                                {
                                                                        // Appends the supplied company-contact name
                                                                        // unchanged.
                                                                        fieldText += _CompanyContactName;
                                                                }
                                                                else if (items[1] == "")
                                                                {
                                                                        if (!string.IsNullOrEmpty(_CompanyContactName))
                                                                        {
                                                                                string[] words = _CompanyContactName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                                                if (words != null && words.Length != 0)
                                                                                {
                                                                                        fieldText += words[0];
                                                                                }
                                                                        }
                                                                }
                                                                break;

                                                        default:
                                                                break;
                                                        }

                                                        // The code's text is appended only after its switch
                                                        // finishes. An exception anywhere inside discards
                                                        // the whole code's text.
                                                        newText = newText + fieldText;
                                                }
                                                catch (Exception exception)
                                                {
                                                        // As in the bracket scanner, the error is shown only
                                                        // in interactive sessions and is otherwise dropped.
                                                        if (Environment.UserInteractive)
                                                        {
                                                                MessageBox.Show(exception.Message);
                                                        }
                                                }
                                        }

                                        else
                                        {
                                                // Codes without a separator are matched against
                                                // fixed keywords. The match is exact and
                                                // case-sensitive. Every date or time keyword uses
                                                // DateTime.Now on this machine, not _UsersTimezone.
                                                switch (fieldName)
                                                {
                                                        case "today":
                                                                // The short date is lower-cased. This only changes
                                                                // output in cultures whose short pattern contains
                                                                // letters.
                                                                newText = newText + DateTime.Now.ToShortDateString().ToLower();
                                                                break;

                                                        case "todaylong":
                                                                // Long date in the current culture, for example
                                                                // including the weekday and month name.
                                                                newText = newText + DateTime.Now.ToLongDateString();
                                                                break;

                                                        case "today~":
                                                                newText = newText + DateTime.Now.ToShortDateString();
                                                                break;

                                                        case "todayupper":
                                                                // Same short date, upper-cased.
                                                                newText = newText + DateTime.Now.ToShortDateString().ToUpper();
                                                                break;

                                                        case "time":
                                                                // Current local time in the culture's short pattern.
                                                                newText = newText + DateTime.Now.ToShortTimeString();
                                                                break;

                                                        default:
                                                                newText = newText + "" + fieldName + "";
                                                                break;
                                                }
                                        }

                                        // Leaves field mode and clears the name so the next '{'
                                        // starts a new code.
                                        isInsideFieldName = false;
                                        fieldName = "";
                                        continue;
                                default:

                                        // Outside braces the character is copied. Inside, it
                                        // extends the code name.
                                        if (isInsideFieldName == true)
                                        {
                                                fieldName = fieldName + ch;
                                        }
                                        else
                                        {
                                                newText = newText + ch;
                                        }

                                        continue;

                        }
                }

                // Text after an unclosed '{' at the end is not included in the result.
                return newText;
        }

        #endregion TEXT MERGING
    }
}
