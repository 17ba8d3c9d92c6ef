/*
 * Sends SMS messages and alerts for CRM contacts, activities and users through a SOAP client, and
 * reports account credit. Most public SendSingleSMS and SendSingleSMS_Alert entry points follow
 * the same steps: they turn a field name into a phone number field descriptor, take a starting ID
 * from generateMessageID, and hand each recipient to the private sendMessage chain, which
 * validates, merges the text, sends through the shared mm_soap client and writes history. A
 * failure for one recipient is appended to an error string so the loop continues, and the
 * collected text is thrown once at the end as a single exception prefixed 'Error sending from
 * TorroLor'. InitialiseSOAP must run before any send or the no-argument credit check, because
 * those use mm_soap. A one-shot timer set up by enableAutoCheck4Replies is started again by its
 * own Elapsed handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Phones;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using Act.Shared.Collections;

using IxviVex.MessageMedia.Soap;
using System.Timers;
using System.Windows.Forms;


namespace IxviVex
{
    partial class ActClass_SMS_MessageMedia_SOAP : ActClass_SMS
    {
        
        public void InitialiseSOAP()
        {
            // Builds the shared client from the account and proxy values in Settings, so Settings
            // must already be loaded (SetupMessageMediaAccount creates it when null); calling this
            // again replaces the client used by later sends and credit checks.
            mm_soap = new MessageMedia_SoapClient(Settings.Username, Settings.Password, Settings.Proxy_Server, Settings.Proxy_Port, Settings.DefaultProxySettings, Settings.Proxy_Username, Settings.Proxy_Password);
        }
        

        /// <summary>
        /// Makes sure a settings object exists, creating a new PrinoLio_Settings only when none is
        /// loaded, then marks it as supporting automatic reply checks whichever branch ran.
        /// </summary>
        private void SetupMessageMediaAccount()
        {
            // If we don't yet have the Settings, load them now...
            if (Settings == null)
            {
                // load Settings...
                Settings = new PrinoLio_Settings();
            }
            

            Settings.Supports_AutoCheck4Replies = true;
        }
        
        
        /// <summary>
        /// Tests a set of credentials without touching the shared mm_soap client, because a
        /// separate client is built from the arguments. Every path ends in a display text: success
        /// gives the account details, an unknown account gives 'Account not found.', and an
        /// exception gives its message instead of escaping.
        /// </summary>
        public override string CheckAvailableCredit(string _Username, string _Password, string Proxy_Server, int Proxy_Port, bool DefaultProxySettings, string Proxy_Username, string Proxy_Password)
        {
            string result;

            try
            {
                // Create a special SOAP client so that we can check the account straight away--Cost: 0;
                MessageMedia_SoapClient SOAP = new MessageMedia_SoapClient(_Username, _Password, Proxy_Server, Proxy_Port, DefaultProxySettings, Proxy_Username, Proxy_Password);
                // get_UserInfo is the only remote call here; a null answer is treated as an
                // unknown account rather than as an error.
                IxviVex.MessageMedia.Soap.CheckUserResultType UserInfo = SOAP.get_UserInfo();

                if (UserInfo == null)
                {
                    result = "Account not found.";
                }
                else
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();

                    // Account is valid...
                    sb.AppendLine(string.Format("Details for account '{0}'", _Username));
                    sb.AppendLine("");
                    sb.AppendLine("Account Type: " + UserInfo.accountDetails.type);
                    // The {0:0.00} format fixes two decimal places, so a limit of 12.5 shows as
                    // 12.50 and 3 as 3.00.
                    sb.AppendLine(string.Format("Credit Limit: {0:0.00}", UserInfo.accountDetails.creditLimit));
                    // The remaining credit is concatenated with no format, so it appears in
                    // whatever form its type's ToString gives.
                    sb.AppendLine("Available message credit: " + UserInfo.accountDetails.creditRemaining);

                    result = sb.ToString();
                }
            }
            catch (System.Exception e)
            {
                // Error checking credit for account...
                var innerExceptionDetail = e.InnerException != null ? (Environment.NewLine + "Inner Exception: " + e.InnerException.Message) : "";
                // Only the first inner exception's message is added, on its own line; deeper inner
                // exceptions are not shown.
                result = e.Message + innerExceptionDetail;
            }

            return result;
        }
        

        /// <summary>
        /// Reports credit for the account already held in mm_soap, so InitialiseSOAP must have run;
        /// if mm_soap is still null, the resulting exception text is returned as the message rather
        /// than thrown.
        /// </summary>
        public override string CheckAvailableCredit()
        {
            string result;
            
            try
            {
                IxviVex.MessageMedia.Soap.CheckUserResultType _theContact = mm_soap.get_UserInfo();

                result = ("");

                // An unknown account gives an empty string here, unlike the credential overload,
                // which answers 'Account not found.'.
                if (_theContact == null) return result;

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Unlike the overload above there is no header line naming the account, only the
                // three detail lines.
                sb.AppendLine("Account Type: " + _theContact.accountDetails.type);
                sb.AppendLine(string.Format("Credit Limit: {0:0.00}", _theContact.accountDetails.creditLimit));
                sb.AppendLine(string.Format("Available message credit: {0}", _theContact.accountDetails.creditRemaining));
                result = sb.ToString();
            }
            catch (System.Exception e)
            {
                // Only the top-level message is returned; inner exception detail is dropped in
                // this overload.
                result = e.Message;
            }

            return result;
        }
        
        
        
        /// <summary>
        /// Shortest form: records history with htSent as the history type and the framework's
        /// current user as sender, and sends to the contact rather than to a user.
        /// </summary>
        private bool sendMessage(Contact c, PhoneNumberFieldDescriptor fdMobileNumber, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory)
        {
            return sendMessage(c, fdMobileNumber, _MessageID, _MessageTxt, _ReplyEmailAddress, _RecordHistory, htSent, myFramework.actfwk.CurrentUser);
        }

        private bool sendMessage(Contact c, PhoneNumberFieldDescriptor fdMobileNumber, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory, HistoryType _SentHistoryType, User _SendingUser)
        {
            // Passes no alert strings and _SendToUser false, so the number is read from the
            // contact and the history gets no alert marker.
            return sendMessage(c, fdMobileNumber, _MessageID, _MessageTxt, _ReplyEmailAddress, _RecordHistory, _SentHistoryType, null, null, _SendingUser, false);
        }

        /// <summary>
        /// Core send behind every message this class sends. It reports failure only by throwing and
        /// returns true otherwise, so callers treat an exception as the error for that recipient.
        /// All checks run before any merge or network call, so a bad argument or an opted-out
        /// contact never reaches the service. When _SendToUser is true the text is still merged
        /// with c and its company, but the number is read from the sending user's own contact
        /// record.
        /// </summary>
        private bool sendMessage(Contact c, PhoneNumberFieldDescriptor fdMobileNumber, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory, HistoryType _SentHistoryType, string _AlertIDString, string _AlertIDStringAbbr, User _SendingUser, bool _SendToUser)
        {
            // The framework is checked first because every later step goes through it.
            if (myFramework == null)
                throw new System.Exception("Access to the underlying system is null.");

            if (c == null)
                throw new System.Exception("Cannot send an SMS to the null contact.");

            if (_SendToUser && _SendingUser == null)
                throw new System.Exception("Cannot use a null value for _SendingUser");

            if (fdMobileNumber == null)
                throw new System.Exception("Cannot send an SMS without a mobile number field.");

            // Opt-out is checked for c even when the message goes to the sending user, so an
            // opted-out contact also blocks a user alert about them.
            if (HasOptedOut(c))
                throw new System.Exception("Cannot send an SMS message to this recipient, they have opted out of receiving SMS messages from this account.");

            string mobileNumber = string.Empty;
            string sourceNumber = string.Empty;

            //Read in phone number that is required...
            PhoneNumber _PhoneNumber = readPhoneNumber(_SendToUser ? _SendingUser.Contact : c, fdMobileNumber);

            // The number is read from the sending user's contact when _SendToUser is set, else
            // from c; validatePhoneNumber returns whether it passed and, through mobileNumber, the
            // string that is sent and logged.
            bool check = validatePhoneNumber(_PhoneNumber, out mobileNumber);

            if (check == false)
                throw new System.Exception("Error sending SMS message: the mobile number is not valid.");

            // A passed check with an empty result gets its own message, naming the field by its
            // display name.
            if (string.IsNullOrEmpty(mobileNumber))
                throw new System.Exception(string.Format("No mobile number found in the field '{0}'.", fdMobileNumber.DisplayName));

            // Guid.Empty means the contact has no company, so no lookup is made and null goes to
            // the merge.
            Company contactCompany = c.CompanyID != System.Guid.Empty ? myFramework.Companies.getCompanyBy_ID(c.CompanyID.ToString()) : null;

            // The merge helper is created on first use and kept in the field for later sends.
            if (merge == null)
                merge = new ActClass_TextMerge(myFramework);

            // This merge runs on every send, so text that a caller has already merged is merged a
            // second time here with the contact and its company.
            string _MessageTxt_Merged = merge.MergeText(_MessageTxt, c, contactCompany, null, (IActivity)null);

            // Zero means no ID was given and a new one is generated; any other value is sent
            // unchanged, so callers that number a batch keep their sequence.
            uint _MessageID_Local = _MessageID != 0 ? _MessageID : generateMessageID();

            // Are we running in 'Test Only' mode?...
            if (Settings.LogOnly)
                throw new System.Exception(string.Format("skipping {0}\r\n{1}", mobileNumber, _MessageTxt_Merged));

            // In test-only mode (Settings.LogOnly) the step above throws a 'skipping' message
            // holding the number and merged text, so nothing is sent or recorded and callers log
            // it as a per-recipient error. No source number is passed to the service.
            sourceNumber = null;

            var response = mm_soap.SendMessage(sourceNumber, mobileNumber, _MessageTxt_Merged, _MessageID_Local);
            // A non-zero failed count becomes an exception built only from the first entry of
            // errors, with its code after the number and its content after 'ID='.
            if (response.failed != 0)
                throw new System.Exception(string.Format("Error sending SMS to {0}: {1}\r\nID={2}", mobileNumber, response.errors[0].code, response.errors[0].content));

            // pass through Delegate to write to the HISTORY of each CONTACT here!...
            if (_RecordHistory != RecordHistory.NoRecord)
            {
                // History is written only after a successful send and only when _RecordHistory is
                // not NoRecord. The contact is wrapped as a one-item list and passed with the
                // record from Users.get_MyRecord(), the number, merged text, ID, reply address,
                // history type, alert strings, sending user and the _SendToUser flag.
                recordSentHistory(_RecordHistory, myFramework.actfwk.Contacts.GetContactAsContactList(c), (Contact)myFramework.Users.get_MyRecord(), mobileNumber, _MessageTxt_Merged, _MessageID_Local, _ReplyEmailAddress, _SentHistoryType, _AlertIDString, _AlertIDStringAbbr, _SendingUser, _SendToUser);
            }

            // Reached only when the send succeeded; every failure above leaves by exception.
            return true;
        }

        #region new-Send-SingleSMS-to-a-ContactList-object

        public override bool SendSingleSMS(ContactList _Contacts, string _MobileNumberFieldName, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory)
        {
            
            // PrinoLio!'s background form...
            SendSingleSMS_InBackground(_Contacts, _MobileNumberFieldName, _MessageTxt, _ReplyEmailAddress, _RecordHistory, true);
            return true;
        }


        public void SendSingleSMS_InBackground(ContactList _Contacts, string _MobileNumberFieldName, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory, bool _DisplayPrompts)
        { }
    
            
        /// <summary>
        /// Reads the error text that Bgw_DoWork_SendToLookup leaves in e.Result; a null or empty
        /// value means no contact raised an exception. If the DoWork handler itself threw,
        /// RunWorkerCompletedEventArgs.Result rethrows that error when read.
        /// </summary>
        private void Bgw_RunWorkerCompleted_SendToLookup(object sender, RunWorkerCompletedEventArgs e)
        {
            string exceptionMessage = e.Result as string;

            if (string.IsNullOrEmpty(exceptionMessage)) return;

            var error = string.Format("Error sending from TorroLor: {0}", exceptionMessage);
        }


        /// <summary>
        /// Worker body for sending one text to a list. e.Argument must be an object[] holding, in
        /// order, the contact list, the mobile field name, the message text, the reply email and a
        /// RecordHistory. A missing array ends the work with no result; element 4 is unboxed
        /// directly, so a missing or wrongly typed value throws before any contact is tried.
        /// </summary>
        private void Bgw_DoWork_SendToLookup(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Defining the varaibles required for sending the SMS...
            object[] data = e.Argument as object[];
            BackgroundWorker bgw = sender as BackgroundWorker;

            if (data == null)
                return;

            ContactList theContactList = data[0] as ContactList;
            string mobileNumberFieldName = data[1] as string;
            string messageTxt = data[2] as string;
            string replyEmailAddress = data[3] as string;
            RecordHistory _RecordHistory = (RecordHistory)(data[4]);

            // Returning here leaves e.Result unset, which the completed handler treats the same as
            // no errors.
            if (theContactList == null || mobileNumberFieldName == null)
                return;

            // The field name becomes a contact field descriptor and then its phone number form;
            // the loop checks fdMobileNumber, not fd, before each send.
            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(mobileNumberFieldName);

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);

            // One generated ID starts the batch and _MessageID_Local++ hands out consecutive IDs:
            // a start of 500 gives 500, 501 and 502 for three contacts. The increment happens as
            // the call is made, so a failed send still uses its ID, while a skipped null contact
            // does not.
            uint _MessageID_Local = generateMessageID();

            bool success = false;

            string result = "";

            foreach (Contact c in theContactList)
            {
                try
                {
                    
                    // Progress is reported before each contact with a fixed value of 1;
                    // ReportProgress throws InvalidOperationException unless the worker has
                    // WorkerReportsProgress set, and that would land in the catch below for every
                    // contact.
                    bgw.ReportProgress(1, new ProgressForm_Update(c));

                    if (c != null && fdMobileNumber != null)
                        success = sendMessage(c, fd, _MessageID_Local++, messageTxt, replyEmailAddress, _RecordHistory);
                }
                catch (System.Exception ex)
                {
                    // Each failure adds one line and the loop moves on; the stack trace and inner
                    // message are added only in debug mode and only when an inner exception
                    // exists.
                    result += ex.Message + Environment.NewLine;
                    if (Settings.DebugMode)
                        if (ex.InnerException != null)
                            result += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
                }
            }
            // The collected text, empty when nothing failed, is what
            // Bgw_RunWorkerCompleted_SendToLookup reads.
            e.Result = result;
        }


#endregion



        /// <summary>
        /// Sends the same text to each contact in the list on the calling thread. Failures do not
        /// stop the loop. When any occurred, the method returns false if _DisplayPrompts is true
        /// and throws the combined message if it is false; otherwise it returns true.
        /// </summary>
        public override bool SendSingleSMS(ContactList _Contacts, string _MobileNumberFieldName, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory, bool _DisplayPrompts)
        {
            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(_MobileNumberFieldName);

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);

            bool success = true;

            // Consecutive IDs per contact from one generated start, as in the background worker.
            uint _MessageID_Local = generateMessageID();

            string exceptionMessage = "";
            bool check = false;
            foreach (Contact c in _Contacts)
            {
                try
                {
                    // Null entries are skipped without using an ID.
                    if (c != null && fdMobileNumber != null)
                    {
                        check = sendMessage(c, fd, _MessageID_Local++, _MessageTxt, _ReplyEmailAddress, _RecordHistory);
                    }

                }
                catch (System.Exception ex)
                {
                    exceptionMessage += ex.Message + Environment.NewLine;
                    if (Settings.DebugMode)
                        if (ex.InnerException != null)
                            exceptionMessage += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
                }


            }


            // Any collected text means at least one contact failed, even if others were sent.
            if (string.IsNullOrEmpty(exceptionMessage) == false)
            {
                success = false;

                string error = string.Format("Error sending from TorroLor: {0}", exceptionMessage);

                // With prompts on, the error text is not thrown, so the caller sees only false.
                if (!_DisplayPrompts)
                {
                    throw new System.Exception(error);
                }
            }

            return success;


        }

        /// <summary>
        /// Merges opportunity fields into the text first, passing no company, then hands over to
        /// the contact overload; sendMessage later merges the result again with the contact and its
        /// company.
        /// </summary>
        public override bool SendSingleSMS(Contact _Contact, Act.Framework.Opportunities.Opportunity _Opportunity, PhoneNumberFieldDescriptor _MobileNumberField, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory)
        {
            string _MessageTxt_Merged = merge.MergeText(_MessageTxt, _Contact, null, _Opportunity, (IActivity)null);
            return SendSingleSMS(_Contact, _MobileNumberField, _MessageID, _MessageTxt_Merged, _ReplyEmailAddress, _RecordHistory);
        }

        /// <summary>
        /// Single-contact send that turns any failure into an exception prefixed 'Error sending
        /// from TorroLor', so it either returns true or throws. A zero _MessageID is replaced by a
        /// generated one.
        /// </summary>
        public override bool SendSingleSMS(Contact _Contact, PhoneNumberFieldDescriptor _MobileNumberField, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory)
        {
            uint _MessageID_Local = _MessageID != 0 ? _MessageID : generateMessageID();

            bool check = false;
            string exceptionMessage = "";

            try
            {
                check = sendMessage(_Contact, _MobileNumberField, _MessageID_Local++, _MessageTxt, _ReplyEmailAddress, _RecordHistory);

                // A generation-0 collection is requested after each successful send.
                System.GC.Collect(0);
            }
            catch (System.Exception ex)
            {
                exceptionMessage += ex.Message + Environment.NewLine;
                // In debug mode with an inner exception, the inner exception's message and stack
                // trace are added as well as the outer stack trace, more than the other senders
                // include.
                if (Settings.DebugMode && ex.InnerException != null)
                    exceptionMessage += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message + Environment.NewLine + Environment.NewLine + ex.InnerException.StackTrace;
            }

            if (string.IsNullOrEmpty(exceptionMessage) == false)
                throw new System.Exception(string.Format("Error sending from TorroLor: {0}", exceptionMessage));

            return true;
        }

        public override List<PrinoLio_Reply> CheckForReplies(bool processQueues = true)
        {
            List<PrinoLio_Reply> Replies = null;

            return Replies;
        }

        /// <summary>
        /// Picks the opportunity used when merging alert text: the activity's opportunity with the
        /// latest StartDate or, if the activity is null or has none, the contact's opportunity with
        /// the latest OccurDate; null when neither has any.
        /// </summary>
        public Act.Framework.Opportunities.Opportunity GetLinkedOpportunity(IActivity _Activity, Contact _Contact)
        {
            Act.Framework.Opportunities.Opportunity result = null;

            bool b = _Activity != null;

            if (b)
            {
                OpportunityList OppList = _Activity.GetOpportunities();
                if (OppList != null && OppList.Count > 0)
                {
                    // The list is sorted in place, descending, so the first item is the latest.
                    OppList.Sort(new SortCriteria[] { new SortCriteria(myFramework.Opportunities.getFieldDescriptor("StartDate", true), System.ComponentModel.ListSortDirection.Descending) });
                    return OppList[0];
                }
            }

            if (_Contact != null)
            {
                // The contact's list is requested already sorted descending, with no filter
                // criteria.
                OpportunityList oppList = (OpportunityList)_Contact.GetOpportunities(new SortCriteria[] { new SortCriteria(myFramework.Opportunities.getFieldDescriptor("OccurDate", true), System.ComponentModel.ListSortDirection.Descending) }, new IFilterCriteria[0]);
                if (oppList != null && oppList.Count > 0)
                    result = oppList[0];
            }

            return result;
        }

        #region SINGLE ALERTS ...
        
        /// <summary>
        /// Alert for the activity's organizer. It loops over the activity's contacts, but with
        /// _SendToUser true each message goes to the organizing user's own contact number while
        /// being merged with that contact's details. Two duplicate checks use the user's record; a
        /// match returns true at once and stops the remaining contacts. A missing template file
        /// returns false at once. Other per-contact failures are collected and thrown together at
        /// the end.
        /// </summary>
        public override bool SendSingleSMS_Alert_ToUser(Activity _Activity, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log)
        {
            _Log = string.Empty;

            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(_MobileNumberFieldName);

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);

            // IDs for the whole run start here and rise by one per send attempt.
            uint _MessageID_Local = generateMessageID();

            bool result = false;
            
            string exceptionMessage = "";

            try
            {

                List<Contact> _Contacts = new List<Contact>();

                ContactList _ActivityContacts = myFramework.actfwk.Activities.ActivityContactsAsContactList(_Activity, myFramework.Contacts.SortBy_ContactName);
                foreach (Contact activityContact in _ActivityContacts) { _Contacts.Add(activityContact); }
                // The organizer comes from OrganizeUserId; the reply address and the user's
                // contact record (contUser) are taken from that user, and contUser goes to the
                // merges and to the duplicate checks.
                User _User = myFramework.Users.getUser(_Activity.OrganizeUserId);
                string _ReplyEmailAddress = GetReplyEmailAddress(_User);
                Contact contUser = (Contact)myFramework.Users.get_MyRecord(_User);
                // A null or empty _TemplateFilename means no template file, as in the other
                // activity alert.
                bool templateUsesPrinoLioMerge = !string.IsNullOrEmpty(_TemplateFilename) && _TemplateFilename.Contains(Constants.DocumentMergePrefix);

                // Whether a template file is used is decided once, but its name is merged for each
                // contact, so different contacts can read different files.
                foreach (Contact c in _Contacts)
                {
                    string _MessageTxt_Merged = "";

                    // The company lookup and linked opportunity are per contact, so each contact's
                    // merge can draw on a different company and opportunity.
                    Company cCompany = c.CompanyID != System.Guid.Empty ? myFramework.Companies.getCompanyBy_ID(c.CompanyID.ToString()) : null;
                    Act.Framework.Opportunities.Opportunity OppLinkedCompanyContact = GetLinkedOpportunity(_Activity, c);

                    string _TemplateFilename_Merged = _TemplateFilename;
                    string _MessageTemplate = _MessageTxt;

                    if (templateUsesPrinoLioMerge)
                    {
                        // Curly-brace fields in the path are filled from this contact, company,
                        // opportunity, activity and user, with '.' as the separator argument and
                        // _UsersTimezone.
                        _TemplateFilename_Merged = merge.MergeText_CurlyBackets(_TemplateFilename_Merged, c, cCompany, null, OppLinkedCompanyContact, _Activity, contUser, '.', _UsersTimezone);

                        // A missing file ends the whole method with false after logging the path;
                        // later contacts are not tried and earlier sends stand.
                        if (File.Exists(_TemplateFilename_Merged))
                        {
                            _MessageTemplate = File.ReadAllText(_TemplateFilename_Merged);
                        }
                        else
                        {
                            // Log error...
                            _Log += string.Format("Error: file not found: {0}", _TemplateFilename_Merged);
                            return false;
                        }
                    }

                    try
                    {
                        if (!HasOptedOut(c))
                        {
                            // The body merge passes ':' as the separator argument, where the file
                            // name merge passes '.'.
                            _MessageTxt_Merged = merge.MergeText(_MessageTemplate, c, cCompany, OppLinkedCompanyContact, _Activity, null, contUser, ':', _UsersTimezone);

                            // The history marker is "Activity '<id>' Date '<occur date in the
                            // user's time zone>' Template '<file name>'", the text that
                            // ActClass_SMSAlerts.HasMessageBeenSent searches, so keep its layout stable.
                            string newMessageBody = "Activity '" + _Activity.ActivityId.ToString() + string.Format("'" + Constants.DatePrefix + "'{0:yyyy-MM-dd}'", ActClass_TextMerge.ChangeTimezone(_Activity.OccurTime, _UsersTimezone));
                            // Only the file name, not its folder, goes into the marker: a merged
                            // path of C:\T\a.txt adds Template 'a.txt'.
                            if (!string.IsNullOrEmpty(_TemplateFilename_Merged)) newMessageBody = newMessageBody + " Template '" + Path.GetFileName(_TemplateFilename_Merged) + "'";

                            // First duplicate check: the merged text plus the full marker,
                            // compared through Is_MessageTheSame against the user's record
                            // (contUser) with the final flag true.
                            if (Is_MessageTheSame(_CurrentHistory, _ReplyEmailAddress, _MessageID_Local, _MessageTxt_Merged + "\r\n" + newMessageBody, contUser, fdMobileNumber, true))
                            {
                                _Log += string.Format("SMS/Email message with id '{0}' exists, message deemed 'the same' by checking the first alert line '{1}' and the time.\r\n", _Activity.Regarding, _Activity.OccurTime.ToString(@"yyyy-MM-dd hh:mm tt"));
                                // Returning here instead of moving to the next contact means one
                                // matching earlier alert ends the run for all remaining contacts,
                                // with no error raised.
                                return true;
                            }


                            // Second check uses a shorter form, the merged text followed only by
                            // the activity ID, so histories holding that text also count as
                            // already sent.
                            if (Is_MessageTheSame(_CurrentHistory, _ReplyEmailAddress, _MessageID_Local, _MessageTxt_Merged + "\r\n" + _Activity.ActivityId.ToString(), contUser, fdMobileNumber, true))
                            {
                                _Log += string.Format("SMS/Email message with id '{0}' exists, message deemed 'the same' by checking the entire history.\r\n", _Activity.Regarding, _Activity.OccurTime.ToString(@"yyyy-MM-dd hh:mm tt"));
                                return true;
                            }

                            // With _SendToUser true and _User as sender, sendMessage reads the
                            // number from _User.Contact; the marker goes twice, with a leading
                            // line break as the full alert string and bare as the short one.
                            result = sendMessage(c, fd, _MessageID_Local++, _MessageTxt_Merged, _ReplyEmailAddress, _RecordHistory, htAlert, "\r\n" + newMessageBody, newMessageBody, _User, true);

                            if (result)
                            {
                                _Log += string.Format("Sent to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                            }
                            else
                            {
                                _Log += string.Format("Error sending SMS to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                                // The error history is attempted only when htError is set, and any
                                // failure writing it is swallowed so the loop still goes on to the
                                // next contact.
                                if (htError != null)
                                {
                                    try
                                    {
                                        AddHistoryEntry(c, "Error re-sending this SMS ", _MessageTxt_Merged, true);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }

                        else
                        {
                            string optedOut = string.Format("{0} - {1} has opted out of receiving SMS messages.", c.FullName, c.Company);
                            _Log += optedOut + Environment.NewLine;
                            // Opted-out contacts are not errors: the reason is logged and written
                            // to the contact's history, and the loop continues.
                            AddHistoryEntry(c, "Opted out", optedOut); // the error history says why nothing was sent
                        }
                    }

                    catch (System.Exception ex)
                    {
                        // A per-contact error keeps the loop going; the collected text is thrown
                        // after all contacts are tried.
                        exceptionMessage += string.Format("Internal message: {0}, {1}:{2}{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        _Log += string.Format("Error with {0}, {1}: {2}\r\n{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        if (htError != null)
                        {
                            try
                            {
                                AddHistoryEntry(c, ex.Message, _MessageTxt_Merged, true);
                            }
                            catch
                            {

                            }
                        }
                    }
                }

                // A generation-0 collection is requested once the loop ends.
                System.GC.Collect(0);

            }
            catch (System.Exception ex)
            {
                // Failures outside the per-contact try, such as the contact or user lookups, land
                // here and end the loop.
                exceptionMessage += ex.Message + Environment.NewLine;
                if (Settings.DebugMode && ex.InnerException != null)
                    exceptionMessage += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
            }

            // Returns true or throws; false comes only from a missing template file above.
            if (string.IsNullOrEmpty(exceptionMessage))
            { return true; }
            else
            { throw new System.Exception(string.Format("Error sending from TorroLor: {0}", exceptionMessage)); }
        }
        
        /// <summary>
        /// Alert to the activity's contacts at their own numbers. A null activity, an unknown field
        /// name or a field that is not a phone number throws NullReferenceException before anything
        /// is logged. _SendTo chooses recipients: null, empty or any text containing 'Contact'
        /// selects the activity's contacts; any other value leaves the list empty, so nothing is
        /// sent and true is returned. ActuallySend false runs the merges and duplicate checks but
        /// only logs what would be sent.
        /// </summary>
        public override bool SendSingleSMS_Alert(Activity _Activity, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log, out string _Errors, bool ActuallySend)
        {
            if (_Activity == null)
                throw new System.NullReferenceException("The activity is null.");

            _Log = string.Empty;

            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(_MobileNumberFieldName);
            if (fdMobileNumber == null)
                throw new System.NullReferenceException(string.Format("The field '{0}' could not be found.", _MobileNumberFieldName));

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);
            if (fd == null)
                throw new System.NullReferenceException(string.Format("The field '{0}' is not a phone number field.", _MobileNumberFieldName));

            uint _MessageID_Local = generateMessageID();

            bool result = false;

            // _Errors gathers the per-contact failures and is thrown as one exception at the end.
            _Errors = "";

            try
            {

                List<Contact> _Contacts = new List<Contact>();

                if (string.IsNullOrEmpty(_SendTo) || _SendTo.Contains("Contact"))
                {
                    ContactList _ActivityContacts = myFramework.actfwk.Activities.ActivityContactsAsContactList(_Activity, myFramework.Contacts.SortBy_ContactName);
                    foreach (Contact activityContact in _ActivityContacts) { _Contacts.Add(activityContact); }
                }

                User _User = myFramework.Users.getUser(_Activity.OrganizeUserId);
                // An unknown organizer fails the whole run; it is caught below and rethrown with
                // the prefix.
                if (_User == null)
                    throw new System.NullReferenceException(string.Format("Unable to find the user with ID {0}.", _Activity.OrganizeUserId.ToString()));

                string _ReplyEmailAddress = GetReplyEmailAddress(_User);
                Contact contUser = (Contact)myFramework.Users.get_MyRecord(_User);
                bool templateUsesPrinoLioMerge = false;
                // The template file is used only when its name contains
                // Constants.DocumentMergePrefix; otherwise _MessageTxt is the body.
                if (!string.IsNullOrEmpty(_TemplateFilename) && _TemplateFilename.Contains(Constants.DocumentMergePrefix)) templateUsesPrinoLioMerge = true;

                foreach (Contact c in _Contacts)
                {
                    Company cCompany = c.CompanyID != System.Guid.Empty ? myFramework.Companies.getCompanyBy_ID(c.CompanyID.ToString()) : null;
                    Act.Framework.Opportunities.Opportunity OppLinkedCompanyContact = GetLinkedOpportunity(_Activity, c);

                    string _TemplateFilename_Merged = _TemplateFilename;
                    string _MessageTemplate = _MessageTxt;

                    if (templateUsesPrinoLioMerge)
                    {
                        // The unmerged template name is logged before its fields are filled.
                        _Log += string.Format("SURVEY: Document: {0}{1}", _TemplateFilename_Merged, Environment.NewLine);

                        _TemplateFilename_Merged = merge.MergeText_CurlyBackets(_TemplateFilename_Merged, c, cCompany, null, OppLinkedCompanyContact, _Activity, contUser, '.', _UsersTimezone);

                        if (File.Exists(_TemplateFilename_Merged))
                        {
                            _MessageTemplate = File.ReadAllText(_TemplateFilename_Merged);
                        }
                        else
                        {
                            // Log error...
                            _Log += string.Format("Error: file not found: {0}", _TemplateFilename_Merged);
                            // As in the user alert, a missing file ends the method with false for
                            // all remaining contacts.
                            return false;
                        }
                    }

                    // The current history's details are cleaned by ActClass2.clean_Details and
                    // used only for the log line below.
                    string s_existing = _CurrentHistory != null ? ActClass2.clean_Details(_CurrentHistory.Details) : string.Empty;
                    string _MessageTxt_Merged = string.Empty;
                    try
                    {
                        if (!HasOptedOut(c))
                        {
                            _MessageTxt_Merged = merge.MergeText(_MessageTemplate, c, cCompany, OppLinkedCompanyContact, _Activity, null, contUser, ':', _UsersTimezone);

                            string newMessageBody = "Activity '" + _Activity.ActivityId.ToString() + string.Format("'" + Constants.DatePrefix + "'{0:yyyy-MM-dd}'", ActClass_TextMerge.ChangeTimezone(_Activity.OccurTime, _UsersTimezone));
                            if (!string.IsNullOrEmpty(_TemplateFilename_Merged)) newMessageBody = newMessageBody + " Template '" + Path.GetFileName(_TemplateFilename_Merged) + "'";

                            // The duplicate check runs only when a current history is given; a
                            // match skips just this contact, whereas the user alert returns.
                            if (_CurrentHistory != null)
                            {
                                _Log += string.Format("{0}\r\n{1}", _CurrentHistory.Regarding, s_existing) + Environment.NewLine;

                                // Checked against the contact itself (c) with the final flag
                                // false, whereas the user alert checks contUser with true.
                                if (Is_MessageTheSame(_CurrentHistory, _ReplyEmailAddress, _MessageID_Local, _MessageTxt_Merged + "\r\n" + newMessageBody, c, fdMobileNumber, false))
                                {
                                    _Log += string.Format("SMS/Email message with id '{0}' exists, message deemed 'the same' by checking the first alert line '{1}' and the time.", _Activity.Regarding, _Activity.OccurTime.ToString(@"yyyy-MM-dd hh:mm tt")) + Environment.NewLine;
                                    continue;
                                }
                            }

                            // An ID is taken only when a send is attempted, so a dry run with
                            // ActuallySend false uses none.
                            if (ActuallySend)
                            {
                                // With _SendToUser false the number comes from c; _User is still
                                // passed on to recordSentHistory as the sending user.
                                result = sendMessage(c, fd, _MessageID_Local++, _MessageTxt_Merged, _ReplyEmailAddress, _RecordHistory, htAlert, "\r\n" + newMessageBody, newMessageBody, _User, false);

                                if (result)
                                {
                                    _Log += string.Format("Sent to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                                }
                                else
                                {
                                    _Log += string.Format("Error sending SMS to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                                    if (htError != null)
                                    {
                                        try
                                        {
                                            AddHistoryEntry(c, "Error re-sending this SMS ", _MessageTxt_Merged, false);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                            else
                            {
                                _Log += string.Format("Not sent to '{0}' - {1} (sending is switched off){2}", c.FullName, c.Company, Environment.NewLine);
                            }
                        }

                        else
                        {
                            string optedOut = string.Format("{0} - {1} has opted out of receiving SMS messages.", c.FullName, c.Company);
                            _Log += optedOut + Environment.NewLine;
                            // Opt-out is handled as in the user alert: logged, written to history,
                            // and not counted as an error.
                            AddHistoryEntry(c, "Opted out", optedOut); // the error history says why nothing was sent
                        }
                    }

                    catch (System.Exception ex)
                    {
                        _Errors += string.Format("Internal message: {0}, {1}:{2}{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        // The log gets the stack trace as well as the message, while _Errors keeps
                        // only the message.
                        _Log += string.Format("Error with {0}, {1}: {2}{3}\r\n{4}", c.FullName, c.Company, Environment.NewLine, ex.Message, ex.StackTrace);
                        if (htError != null)
                        {
                            try
                            {
                                // The note is the fixed text 'Internal Error' with the merged text
                                // as it stood when the failure happened, empty if it came before
                                // the merge.
                                AddHistoryEntry(c, "Internal Error", _MessageTxt_Merged, false);
                            }
                            catch
                            {

                            }
                        }
                    }
                }

                // A generation-0 collection is requested once the loop ends.
                System.GC.Collect(0);
            }
            catch (System.Exception ex)
            {
                _Errors += ex.Message + Environment.NewLine;
                if (Settings.DebugMode && ex.InnerException != null)
                    _Errors += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
            }

            // True when no contact failed, including when no contact was chosen.
            if (string.IsNullOrEmpty(_Errors))
            { return true; }
            else
            { throw new System.Exception(string.Format("Error sending from TorroLor: {0}", _Errors)); }
        }

        /// <summary>
        /// Alert to one contact, identified by _SendID, whose body always comes from a template
        /// file: the name is merged when it contains Constants.DocumentMergePrefix, and a file that
        /// does not exist returns false. The reply address and sender come from the contact's
        /// record manager. A null _TemplateFilename fails at the Contains call and is thrown as the
        /// combined error.
        /// </summary>
        public override bool SendSingleSMS_Alert(Contact _Contact, string _SendID, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log, out string _Errors)
        {
            _Log = string.Empty;

            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(_MobileNumberFieldName);

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);

            uint _MessageID_Local = generateMessageID();

            _Errors = "";

            try
            {
                // A one-item list keeps the same loop shape as the activity alerts.
                List<Contact> _Contacts = new List<Contact> { _Contact };
                string _ReplyEmailAddress;
                User _User = myFramework.Users.getUser(_Contact.RecordManagerID);
                _ReplyEmailAddress = GetReplyEmailAddress(_User);

                // Writes the reply address to the console output.
                Console.Out.WriteLine(string.Format("Reply-to: {0}", _ReplyEmailAddress));

                Contact contUser = (Contact)myFramework.Users.get_MyRecord(_User);
                bool templateUsesPrinoLioMerge = _TemplateFilename.Contains(Constants.DocumentMergePrefix);

                foreach (Contact c in _Contacts)
                {
                    Company cCompany = c.CompanyID != System.Guid.Empty ? myFramework.Companies.getCompanyBy_ID(c.CompanyID.ToString()) : null;

                    string _TemplateFilename_Merged = _TemplateFilename;
                    string _MessageTxt_Merged = _MessageTxt;

                    if (templateUsesPrinoLioMerge)
                    {
                        // No opportunity or activity is available here, so only contact, company
                        // and user fields can fill the file name.
                        _TemplateFilename_Merged = merge.MergeText_CurlyBackets(_TemplateFilename_Merged, c, cCompany, null, null, null, contUser, '.', _UsersTimezone);
                        _Log += string.Format("SURVEY: Document: {0}{1}", _TemplateFilename_Merged, Environment.NewLine);
                    }

                    // Unlike the activity alerts, the file is read whether or not the name
                    // contained the merge prefix, so a plain file name is used as given.
                    if (File.Exists(_TemplateFilename_Merged))
                    {
                        _MessageTxt_Merged = File.ReadAllText(_TemplateFilename_Merged);
                    }
                    else
                    {
                        // Log error...
                        _Log += string.Format("Error: file not found: {0}", _TemplateFilename_Merged);
                        return false;
                    }

                    string s_existing = _CurrentHistory != null ? ActClass2.clean_Details(_CurrentHistory.Details) : string.Empty;
                    string _Message_Merged = string.Empty;
                    try
                    {
                        if (!HasOptedOut(c))
                        {

                            _Message_Merged = merge.MergeText(_MessageTxt_Merged, c, cCompany, null, null, null, contUser, ':', _UsersTimezone);

                            Console.Out.WriteLine("--");
                            Console.Out.WriteLine(string.Format("_SendID: {0}\r\n_MessageTxt: {1}", _SendID, _TemplateFilename_Merged));

                            // The full marker names the alert and the whole merged path, while the
                            // short form is the ID, '*' and the file name only: _SendID A1 with
                            // C:\T\a.txt gives Alert 'A1' Template 'C:\T\a.txt' and A1*a.txt.
                            string s_history = "Alert '" + _SendID + "'";
                            string s_sent = _SendID;

                            if (!string.IsNullOrEmpty(_TemplateFilename_Merged))
                            {
                                s_history += " Template '" + _TemplateFilename_Merged + "'";

                                s_sent += "*" + Path.GetFileName(_TemplateFilename_Merged);
                            }

                            // Any current history ends this contact's processing after its
                            // Regarding and cleaned details are logged.
                            if (_CurrentHistory != null)
                            {
                                _Log += string.Format("{0}\r\n{1}", _CurrentHistory.Regarding, s_existing) + Environment.NewLine;
                                continue;
                            }

                            var s1 = _Message_Merged + "\r\n" + s_history;

                            int len1 = s1.Length;
                            int len2 = s_existing.Length;

                            // Line endings are normalised to LF and case is ignored under the
                            // current culture, so texts that differ only in CRLF against LF or in
                            // letter case count as equal.
                            string n1 = s1.Replace("\r\n", "\n");
                            string n2 = s_existing.Replace("\r\n", "\n");

                            if (n1.Equals(n2, System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Equal text alone does not skip; Is_MessageTheSame must also
                                // agree before the contact is logged as already sent.
                                if (Is_MessageTheSame(_CurrentHistory, _ReplyEmailAddress, _MessageID_Local, _Message_Merged + "\r\n" + s_history, c, fdMobileNumber, false))
                                {
                                    _Log += string.Format("Message '{0}' ({1}) has already been sent.", _TemplateFilename_Merged, _SendID) + Environment.NewLine;
                                    continue;
                                }
                            }

                            // Both marker strings go to sendMessage as the full and short alert
                            // strings for the history.
                            bool result = sendMessage(c, fd, _MessageID_Local++, _Message_Merged, _ReplyEmailAddress, _RecordHistory, htAlert, s_history, s_sent, _User, false);

                            if (result)
                            {                                    
                                _Log += string.Format("Sent to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                            }
                            else
                            {
                                _Log += string.Format("Error sending SMS to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                                if (htError != null)
                                {
                                    try
                                    {
                                        AddHistoryEntry(c, "Error re-sending this SMS ", _Message_Merged, false);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }

                        else
                        {
                            string optedOut = string.Format("Recipient '{0}' - {1} has opted out of receiving SMS messages", c.FullName, c.Company);
                            _Log += optedOut + Environment.NewLine;
                            // Opt-out is logged and written to history, not counted as an error.
                            AddHistoryEntry(c, "Opted out", optedOut); // the error history says why nothing was sent
                        }
                    }

                    catch (System.Exception ex)
                    {
                        _Errors += string.Format("Internal message: {0}, {1}:{2}{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        _Log += string.Format("Error with {0}, {1}: {2}{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        if (htError != null)
                        {
                            try
                            {
                                AddHistoryEntry(c, "Internal Error", _Message_Merged, false);
                            }
                            catch
                            {

                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                _Errors += ex.Message + Environment.NewLine;
                if (Settings.DebugMode && ex.InnerException != null)
                    _Errors += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
            }

            if (String.IsNullOrEmpty(_Errors))
            { return true; }
            else
            { throw new System.Exception(string.Format("Error sending from TorroLor: {0}", _Errors)); }
        }

        /// <summary>
        /// Single-contact alert with two differences from the overload above: the template file is
        /// read only when its name contains Constants.DocumentMergePrefix, with _MessageTxt as the
        /// body otherwise, and the full marker is the bare _SendID, a line break and the merged
        /// path, with no 'Alert' wording.
        /// </summary>
        public bool SendSingleSMS_Alert_old(Contact _Contact, string _SendID, History _CurrentHistory, string _TemplateFilename, string _SendTo, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory, TimeZoneInfo _UsersTimezone, out string _Log, out string _Errors)
        {
            _Log = string.Empty;

            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(_MobileNumberFieldName);

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);

            uint _MessageID_Local = generateMessageID();

            _Errors = "";
            
            try
            {
                List<Contact> _Contacts = new List<Contact> { _Contact };
                string _ReplyEmailAddress;
                User _User = myFramework.Users.getUser(_Contact.RecordManagerID);
                _ReplyEmailAddress = GetReplyEmailAddress(_User);

                Console.Out.WriteLine(string.Format("Reply-to: {0}", _ReplyEmailAddress));

                Contact contUser = myFramework.Users.get_MyRecord(_User);
                bool templateUsesPrinoLioMerge = _TemplateFilename.Contains(Constants.DocumentMergePrefix);

                foreach (Contact c in _Contacts)
                {
                    Company cCompany = c.CompanyID != System.Guid.Empty ? myFramework.Companies.getCompanyBy_ID(c.CompanyID.ToString()) : null;

                    string _TemplateFilename_Merged = _TemplateFilename;
                    string _MessageTxt_Merged = _MessageTxt;

                    if (templateUsesPrinoLioMerge)
                    {
                        _TemplateFilename_Merged = merge.MergeText_CurlyBackets(_TemplateFilename_Merged, c, cCompany, null, null, null, contUser, '.', _UsersTimezone);
                        _Log += string.Format("SURVEY: Document: {0}{1}", _TemplateFilename_Merged, Environment.NewLine);

                        if (File.Exists(_TemplateFilename_Merged))
                        {
                            _MessageTxt_Merged = File.ReadAllText(_TemplateFilename_Merged);
                        }
                        else
                        {
                            // Log error...
                            _Log += string.Format("Error: file not found: {0}", _TemplateFilename_Merged);
                            return false;
                        }
                    }

                    string s_existing = _CurrentHistory != null ? ActClass2.clean_Details(_CurrentHistory.Details) : string.Empty;
                    string _Message_Merged = string.Empty;
                    try
                    {
                        if (!HasOptedOut(c))
                        {

                            _Message_Merged = merge.MergeText(_MessageTxt_Merged, c, cCompany, null, null, null, contUser, ':', _UsersTimezone);

                            Console.Out.WriteLine("--");
                            Console.Out.WriteLine(string.Format("_SendID: {0}\r\n_MessageTxt: {1}", _SendID, _TemplateFilename_Merged));

                            // For _SendID A1 and C:\T\a.txt the full marker is A1, a line break,
                            // then C:\T\a.txt, and the short form is A1*a.txt.
                            string s_history = _SendID;
                            string s_sent = _SendID;

                            if (!string.IsNullOrEmpty(_TemplateFilename_Merged))
                            {
                                s_history += "\r\n" + _TemplateFilename_Merged;

                                s_sent += "*" + Path.GetFileName(_TemplateFilename_Merged);
                            }

                            // Any current history ends this contact's processing after it is
                            // logged.
                            if (_CurrentHistory != null)
                            {
                                _Log += string.Format("{0}\r\n{1}", _CurrentHistory.Regarding, s_existing) + Environment.NewLine;
                                continue;
                            }

                            var s1 = _Message_Merged + "\r\n" + s_history;

                            int len1 = s1.Length;
                            int len2 = s_existing.Length;

                            string n1 = s1.Replace("\r\n", "\n");
                            string n2 = s_existing.Replace("\r\n", "\n");

                            // Same comparison as above: CRLF becomes LF and case is ignored before
                            // Is_MessageTheSame is consulted.
                            if (n1.Equals(n2, System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (Is_MessageTheSame(_CurrentHistory, _ReplyEmailAddress, _MessageID_Local, _Message_Merged + "\r\n" + s_history, c, fdMobileNumber, false))
                                {
                                    _Log += string.Format("Message '{0}' ({1}) has already been sent.", _TemplateFilename_Merged, _SendID) + Environment.NewLine;
                                    continue;
                                }
                            }

                            bool result = sendMessage(c, fd, _MessageID_Local++, _Message_Merged, _ReplyEmailAddress, _RecordHistory, htAlert, s_history, s_sent, _User, false);

                            if (result)
                            {
                                _Log += string.Format("Sent to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                            }
                            else
                            {
                                _Log += string.Format("Error sending SMS to '{0}' - {1}{2}", c.FullName, c.Company, Environment.NewLine);
                                if (htError != null)
                                {
                                    try
                                    {
                                        AddHistoryEntry(c, "Error re-sending this SMS ", _Message_Merged, false);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }

                        else
                        {
                            string optedOut = string.Format("Recipient '{0}' - {1} has opted out of receiving SMS messages", c.FullName, c.Company);
                            _Log += optedOut + Environment.NewLine;
                            AddHistoryEntry(c, "Opted out", optedOut); // the error history says why nothing was sent
                        }
                    }

                    catch (System.Exception ex)
                    {
                        _Errors += string.Format("Internal message: {0}, {1}:{2}{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        _Log += string.Format("Error with {0}, {1}: {2}\r\n{3}", c.FullName, c.Company, Environment.NewLine, ex.Message);
                        if (htError != null)
                        {
                            try
                            {
                                AddHistoryEntry(c, "Internal Error", _Message_Merged, false);
                            }
                            catch
                            {

                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                _Errors += ex.Message + Environment.NewLine;
                if (Settings.DebugMode && ex.InnerException != null)
                    _Errors += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
            }

            if (string.IsNullOrEmpty(_Errors))
            { return true; }
            else
            { throw new System.Exception(string.Format("Error sending from TorroLor: {0}", _Errors)); }
        }
        
        /// <summary>
        /// Forwards with a null reply address.
        /// </summary>
        public override bool SendSingleSMS(Activity _Activity, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, RecordHistory _RecordHistory)
        {
            return this.SendSingleSMS(_Activity, _MobileNumberFieldName, _MessageID, _MessageTxt, null, _RecordHistory);
        }

        /// <summary>
        /// Sends to the first of the activity's contacts in contact-name order, with activity
        /// fields merged in. If the activity has no contacts, _Contact stays null and reading its
        /// CompanyID throws, which comes back as the prefixed exception. Returns true or throws.
        /// </summary>
        public override bool SendSingleSMS(Activity _Activity, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory)
        {
            ContactFieldDescriptor fdMobileNumber = myFramework.Contacts.getFieldDescriptor(_MobileNumberFieldName);

            PhoneNumberFieldDescriptor fd = myFramework.MutableEntities.getPhoneNumberFieldDescriptor(fdMobileNumber);

            uint _MessageID_Local = generateMessageID();

            bool result = false;
            string exceptionMessage = "";
            try
            {
                Contact _Contact = null;
                
                ContactList _Contacts = myFramework.actfwk.Activities.ActivityContactsAsContactList(_Activity, myFramework.Contacts.SortBy_ContactName);
                
                if (_Contacts != null && _Contacts.Count > 0)
                    _Contact = (Contact)_Contacts[0];

                Company cCompany = _Contact.CompanyID != System.Guid.Empty ? myFramework.Companies.getCompanyBy_ID(_Contact.CompanyID.ToString()) : null;

                // Activity fields are merged here; sendMessage then merges again with the contact
                // and company but no activity.
                string _MessageTxt_Merged = merge.MergeText(_MessageTxt, _Contact, cCompany, null, (IActivity)_Activity);

                result = sendMessage(_Contact, fd, _MessageID_Local++, _MessageTxt_Merged, _ReplyEmailAddress, _RecordHistory);

                System.GC.Collect(0);// Suggest that we free up some memory as we go...
            }
            catch (System.Exception ex)
            {
                exceptionMessage += ex.Message + Environment.NewLine;
                if (Settings.DebugMode && ex.InnerException != null)
                    exceptionMessage += ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;

            }


            if (string.IsNullOrEmpty(exceptionMessage) == false)
            {
                string error = string.Format("Error sending from TorroLor: {0}", exceptionMessage);

                throw new System.Exception(error);
            }

            return true;
        }

        public override bool SendSingleSMS(Company _Company, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress,  RecordHistory _RecordHistory)
        {
            return false;
        }

        public override bool SendSingleSMS(Group _Group, string _MobileNumberFieldName, uint _MessageID, string _MessageTxt, string _ReplyEmailAddress, RecordHistory _RecordHistory)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Starts or restarts the one-shot reply timer. The wait is given in minutes and multiplied
        /// to milliseconds in int arithmetic, so 5 gives 300000 and values above 35791 overflow; a
        /// zero or negative interval is rejected by Timer with ArgumentException.
        /// </summary>
        public override void enableAutoCheck4Replies(int _WaitMinutes)
        {
            if (autoreplies_timer == null)
            {
                autoreplies_timer = new System.Timers.Timer(_WaitMinutes * 60 * 1000);
            }
            else
            {
                autoreplies_timer.Interval = _WaitMinutes * 60 * 1000;
            }

            // Removing before adding keeps exactly one Elapsed handler however often this is
            // called; removing a delegate that is not attached does nothing.
            autoreplies_timer.Elapsed -= new System.Timers.ElapsedEventHandler(autoreplies_timer_Elapsed);
            autoreplies_timer.Elapsed += new System.Timers.ElapsedEventHandler(autoreplies_timer_Elapsed);
            // AutoReset false makes the timer fire once; autoreplies_timer_Elapsed starts it
            // again, so each wait begins after the handler has run rather than at a fixed rate.
            autoreplies_timer.AutoReset = false;
            // Stop then Start restarts the countdown from zero with the interval just set.
            autoreplies_timer.Stop();
            autoreplies_timer.Start();
        }

        /// <summary>
        /// Opens PrinoLio_Replies.log in the user's ApplicationData folder, appending when
        /// Settings.ReplyLogging is true and overwriting when it is false, closes it, then starts
        /// the timer again for the next round.
        /// </summary>
        private void autoreplies_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            StreamWriter log = new StreamWriter(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + "PrinoLio_Replies.log", Settings.ReplyLogging);
            log.AutoFlush = true;

            log.Close();
            autoreplies_timer.Start();
        }

        /// <summary>
        /// Stops pending checks but keeps the timer, so enableAutoCheck4Replies can reuse it; does
        /// nothing before the first enable.
        /// </summary>
        public override void disableAutoCheck4Replies()
        {
            if (autoreplies_timer != null)
            {
                autoreplies_timer.Stop();
            }
        }


#region SOAP client...
        
        /// <summary>
        /// Shared client for sends and the no-argument credit check; null until InitialiseSOAP
        /// runs.
        /// </summary>
        MessageMedia_SoapClient mm_soap;
        
#endregion
        
        /// <summary>
        /// Created by the first enableAutoCheck4Replies call and kept afterwards; null until then.
        /// </summary>
        private System.Timers.Timer autoreplies_timer;
        
    }
}
