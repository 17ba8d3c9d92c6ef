/*
 * Records outgoing SMS messages as Act! contact histories and matches incoming replies back to the
 * contact a message was sent to. recordSentHistory builds a Regarding line with
 * Format_HistoryRegarding and, when an alert ID is given, wraps the body with
 * Format_HistoryText_NewMessage. It then creates one history for all recipients and stamps each
 * recipient's last-sent field. If history creation fails, the entry goes to a tab-separated
 * fallback file before the error is rethrown. recordReplyHistory finds the original recipient
 * through getSentHistory, writes a reply history, applies opt-out, and forwards the reply by
 * e-mail. A reply it cannot place is queued in PendingReplies, and a reply e-mail that fails is
 * queued in PendingEmails.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        /// <summary>
        /// The stored value is cast with "as", so a field holding something other than a
        /// PhoneNumber yields null rather than an exception; validatePhoneNumber then throws on
        /// that null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Act.Framework.Phones.PhoneNumber readPhoneNumber(Act.Framework.MutableEntities.MutableEntity _ACTRecord, Act.Framework.Phones.PhoneNumberFieldDescriptor _MobilePhoneFieldDescriptor)
        {
            Act.Framework.Phones.PhoneNumber _returnValue = _MobilePhoneFieldDescriptor.GetValue(_ACTRecord) as Act.Framework.Phones.PhoneNumber;
            return _returnValue;
        }

        /// <summary>
        /// Passes null for both alert strings, so the body is stored unwrapped and the Regarding
        /// line gets no " / Alert ID=" suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void recordSentHistory(RecordHistory RecHistory, Act.Framework.Contacts.ContactList Recipients, Act.Framework.Contacts.Contact Sender, string _PhoneNumber, string _MessageText, uint? _MessageID, string _ReplyEmail, Act.Framework.Histories.HistoryType _HistoryType, Act.Framework.Users.User _SendingUser, bool sendToUser)
        {
            this.recordSentHistory(RecHistory, Recipients, Sender, _PhoneNumber, _MessageText, _MessageID, _ReplyEmail, _HistoryType, null, null, _SendingUser, sendToUser);
        }

        /// <summary>
        /// Does nothing at all when RecHistory is History_None. Otherwise it creates a single
        /// history shared by every contact in Recipients, and any failure in that step is logged to
        /// the fallback file and rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recordSentHistory(RecordHistory RecHistory, Act.Framework.Contacts.ContactList Recipients, Act.Framework.Contacts.Contact Sender, string _PhoneNumber, string _MessageText, uint? _MessageID, string _ReplyEmail, Act.Framework.Histories.HistoryType _HistoryType, string _AlertIDString, string _AlertIDStringAbbr, Act.Framework.Users.User _SendingUser, bool sendToUser)
        {

            if (RecHistory != RecordHistory.History_None )
            {

                // A null sender falls back to the logged-in Act! user, whose ID is used as both
                // creator and manager of the history.
                if (_SendingUser == null) { _SendingUser = Context.actfwk.CurrentUser; }

                string newMessage = _MessageText;
                // Regarding and body are built before the try so the catch block can write exactly
                // the same text to the fallback log.
                string regardingField = Format_HistoryRegarding(_ReplyEmail, _PhoneNumber, _MessageID, sendToUser, _AlertIDStringAbbr);
                // Only alert messages get the wrapped body; ordinary sends keep the text exactly
                // as passed in.
                if (!string.IsNullOrEmpty(_AlertIDString))
                {
                    newMessage = Format_HistoryText_NewMessage(newMessage, _AlertIDString);
                }

              

                try
                {
                    // Start and end times are both the moment of recording.
                    Context.actfwk.Histories.CreateHistory(Recipients, System.Guid.Empty, _HistoryType, false, System.DateTime.Now, System.DateTime.Now, regardingField, newMessage, null, _SendingUser.ID, _SendingUser.ID);

                    // Stamping is best effort: any exception here is swallowed, so the history
                    // stays created. A failure on one contact also skips the stamps for the
                    // contacts after it.
                    try
                    {
                        foreach (Act.Framework.Contacts.Contact cContact in Recipients)
                        {
                            //Mark/Update last sent date
                            this.fdLastSent.SetValue(cContact, System.DateTime.Now);
                            cContact.Update();
                        }
                    }
                    catch { }

                   
                }
                catch (Exception Ex)
                {
                    // The entry is written to the fallback file before rethrowing, so the text
                    // survives even though the caller sees an exception.
                    AppendFailedHistoryLog(Recipients, _HistoryType.HistoryTypeId, System.DateTime.Now, regardingField, newMessage, _SendingUser.ID);
                    // With an inner exception the details read "ExType=<type> /" followed by a new
                    // line and the inner message. Without one they are empty, and the original
                    // exception is kept as the inner exception of the new one.
                    string additional_Detail = (Ex.InnerException == null ? "" : string.Format("ExType={0} /" + Environment.NewLine + "{1}", Ex.InnerException.GetType(), Ex.InnerException.Message));
                    throw new Exception("Error while recording history: " + Ex.Message + Environment.NewLine + "Further details: " + additional_Detail, Ex);
                }
              
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFailedHistoryLog(Act.Framework.Contacts.ContactList c, int HistoryTypeID, DateTime HistoryDate, string HistoryRegarding, string HistoryText, Guid UserCreatingID)
        {
          
            // Writes nothing when no fallback file name is configured or the list is null or
            // empty. Only the first contact's ID is logged, even for a multi-contact history.
            if (!string.IsNullOrWhiteSpace(HistoryFailedLogFilename) && c?.Count > 0)
            {
                // One line per failure, with columns in this order: contact ID, history type ID,
                // date, user ID, regarding, text. Tabs or new lines inside the text are not
                // escaped.
                File.AppendAllText(HistoryFailedLogFilename, string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}{6}", c[0].ID, HistoryTypeID, HistoryDate, UserCreatingID, HistoryRegarding, HistoryText, Environment.NewLine));
            }
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Format_HistoryText_NewMessage(string HistoryMessage, string alertID)
        {
            string RetStr = "";

            // The body layout depends on the major version reported by the context; 22 and above
            // get the plain-text-first layout.
            int versionMajor =  this.Context.getVersion_Major();
            if (versionMajor >= 22)
            {
                // For "Hi" and alert "A1" the result is "Hi", then "Alert ID: A1", then a hidden
                // div holding an hr, the text with CRLF turned into <br/>, and "Alert ID:A1".
                RetStr = (string)String.Concat("", HistoryMessage, 
                                               "\r\nAlert ID: ", alertID, 
                                               "\r\n<div style=\"display:none;\"><hr width='50%'>", HistoryMessage.Replace("\r\n", "<br/>"), 
                                               "\r\nAlert ID:", alertID, 
                                               "</div>");
            }
            else
            {

                // The older layout wraps everything in html tags: a hidden div carrying the raw
                // text, then a visible copy with <br/> breaks. The alert ID does not appear in
                // this form.
                RetStr = (string)String.Concat(
              "<html>",
              System.Environment.NewLine, "<div style=\"display:none;\">PrinoLio outbound:",
              System.Environment.NewLine, "<hr width='50%'>", System.Environment.NewLine,
              HistoryMessage,
              "</div>", System.Environment.NewLine,
              HistoryMessage.Replace("\r\n", "<br/>"),
              System.Environment.NewLine, "</html>");
            }
            return RetStr;
        }

        /// <summary>
        /// With no message ID the text closes its bracket as the ID form does; it still starts
        /// "SMS to", not "SMS #n to", so the EndsWith check in Is_MessageTheSame finds no stored
        /// line. A null _ReplyEmail is not equal to string.Empty, so it takes the e-mail branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Format_HistoryRegarding(string _ReplyEmail, string _PhoneNumber, uint? _MessageID, bool sendToUser, string alertID)
        {
            var returnStr = string.Empty;
            // The marker is put directly before "to" with no space between, for example "SMS #42
            // [UserAlert]to 555".
            var sendToUsr_Str = sendToUser ? "[UserAlert]" : "";


            // With ID 42, phone "555" and reply address R, the result is "SMS #42 to 555 (R)".
            // With an empty address it is "SMS #42 to 555".
            if (_MessageID.HasValue)
            {
                if (_ReplyEmail != string.Empty)
                    returnStr = string.Format("SMS #{0} {1}to {2} ({3})", _MessageID, sendToUsr_Str, _PhoneNumber, _ReplyEmail);
                else
                    returnStr = string.Format("SMS #{0} {1}to {2}", _MessageID, sendToUsr_Str, _PhoneNumber);
            }
            else
            {
                if (_ReplyEmail != string.Empty)
                    returnStr = "SMS " + sendToUsr_Str + "to " + _PhoneNumber + " (" + _ReplyEmail + ")";
                else
                    returnStr = "SMS " + sendToUsr_Str + "to " + _PhoneNumber;
            }


            // The alert suffix goes after everything else, for example "SMS #42 to 555 / Alert
            // ID=A1".
            if (!string.IsNullOrEmpty(alertID)) { returnStr += " / Alert ID=" + alertID; }

            return returnStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Is_MessageTheSame(Act.Framework.Histories.History _CurrentHistory, string _ReplyEmail, uint _MessageID, string _NewMessage, Act.Framework.Contacts.Contact _SendTo_Contact, Act.Framework.Contacts.ContactFieldDescriptor _PhoneField, bool sendToUser)
        {
            
            Act.Framework.Phones.PhoneNumber _PhoneNumberObj = default(Act.Framework.Phones.PhoneNumber);
            string _CleanedPhoneNumber = string.Empty;
          
            string s1;
            string s2;

            // A null history never matches.
            if (_CurrentHistory != null)
            {
                // A contact without a usable phone value makes validatePhoneNumber throw, and that
                // exception reaches the caller instead of a false result.
                _PhoneNumberObj = this.readPhoneNumber(_SendTo_Contact, _PhoneField);
                bool IsValidPhone = this.validatePhoneNumber(_PhoneNumberObj, out _CleanedPhoneNumber);
                // Built with no message ID and no alert ID, so only the trailing "SMS ...to phone
                // (address)" form is compared.
                string regardingField = this.Format_HistoryRegarding(_ReplyEmail, _CleanedPhoneNumber, null, sendToUser, null);
                // Line breaks and "<html>" are removed from both sides so the html wrapping and
                // newline differences of stored bodies don't block a match.
                s1 = ActClass2.clean_Details(_CurrentHistory.Details).Replace("\r","").Replace("\n","").Replace("<html>","");
                s2 = _NewMessage.Replace("\r", "").Replace("\n", "").Replace("<html>", "");

                // EndsWith lets the stored Regarding carry any prefix before the rebuilt text.
                if (_CurrentHistory.Regarding.EndsWith(regardingField))
                {
                    // Bodies must match exactly, case-sensitive, once line breaks and "<html>" are
                    // removed.
                    return (s1 == s2);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }


            
        }

        

        /// <summary>
        /// Returns true whenever it returns; the only other outcome is the exception for a null
        /// phone object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool validatePhoneNumber(Act.Framework.Phones.PhoneNumber _PhoneNumberObj, out string _CleanedPhoneNumber)
        {
            bool stf=false;

            if (_PhoneNumberObj != null)
            {
                // The cleaned number depends on the configured default country and the
                // include-country-code setting.
                _CleanedPhoneNumber = this.formatPhoneNumber(_PhoneNumberObj, this.Settings.DefaultCountry, this.Settings.IncludeCountryCode);
                stf = true;
            }
            else
            {
                throw new Exception("validatePhoneNumber: phone number object not defined. Cannot validate phone number");
            }
            return stf;
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint generateMessageID()
        {
            uint MsgID = 1;
            DateTime dt = DateTime.Now;
            // Joins the last digit of the day, the hour, the minute and the second (none
            // zero-padded), then the first two digits of the millisecond. Day 17, 9:05:30 and 7 ms
            // give "7"+"9"+"5"+"30"+"07" = "7953007". The longest string, "9"+"23"+"59"+"59"+"99",
            // has nine digits and fits in a uint.
            string baseString = string.Format("{0}{1}{2}{3}{4}", dt.Day.ToString()[dt.Day.ToString().Length - 1], dt.Hour.ToString(),
                                                           dt.Minute.ToString(), dt.Second.ToString(), dt.Millisecond.ToString().PadLeft(2, '0').Substring(0, 2));
            MsgID = this.ToUInt32(baseString);

            return MsgID;
        }


        /// <summary>
        /// Returns true when the reply was placed and either forwarded, cancelled by the user, or
        /// only recorded. Returns false when the reply or its e-mail was queued for later. Log is
        /// always filled, and HistoryContact holds the matched contact or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool recordReplyHistory(RecordHistory _RecHistory, ref PrinoLio_Reply _Reply, out string sentto, out Act.Framework.Contacts.Contact HistoryContact, out string Error, out string Log)
        {
            StringBuilder LogBuilder2=null;
            bool retStatus = true;

            try
            {
                Error = "";
                HistoryContact = null;
                sentto = "";

                LogBuilder2 = new StringBuilder();

                // With History_None no lookup happens and control falls to the queueing step at
                // the end.
                if (_RecHistory != RecordHistory.History_None)
                {

                    if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("validate original history record "); }

                    string originalMessageText = _Reply.MessageText;
                    LogBuilder2.AppendFormat("seeking source of reply, MessageID = {0};\r\nPhoneNumber = {1};\r\nMessageText = {2}", _Reply.MessageID, _Reply.PhoneNumber, _Reply.MessageText);

                    string regarding;
                    string cleanedPhoneNumber_SenderToMatch;

                    // Besides the contact, the lookup supplies the original Regarding, the cleaned
                    // number, the send time and a creator value, all of which are passed to
                    // BuildReplyEmail.
                    Act.Framework.Contacts.Contact SMSSentTo = this.getSentHistory(_Reply.MessageID, _Reply.PhoneNumber, out regarding, out cleanedPhoneNumber_SenderToMatch, out DateTime originalMessage_DateTime, out string originalUserCreateID);
                    HistoryContact = SMSSentTo;

                    if (SMSSentTo != null)
                    {
                       

                        LogBuilder2.AppendFormat("\r\n\tsent to {0} ({1})", SMSSentTo.FullName, SMSSentTo.Company);
                        if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("original history record found");  }
                      
                        // The creator value from the original history is looked up as a display
                        // name; if no user matches, the current user is used.
                        Act.Framework.Users.User usrsend = Context.Users.getUser_FromDisplayName(originalUserCreateID);
                        if (usrsend == null)
                        {
                            //fall back to writing the sms as current user
                            usrsend = Context.actfwk.CurrentUser;
                        }

                        // The reply is stored under a "Check with sender" Regarding with a
                        // prefixed body, so it stands out in the contact's history list.
                        originalMessageText = string.Format("(Issue with update: Your reply follows) \r\n-----------\r\n{0}", originalMessageText);
                        string historyRegarding = string.Format("Check with sender: FailedHistoryUpdate: RevisedReply#SMS#{0} from sent#({1})", _Reply.MessageID, _Reply.PhoneNumber);
                        try
                        {
                            if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("trying to create history against original contact"); }
                            // The "SMS" history type is looked up once and cached in htReply for
                            // later replies.
                            if (this.htReply == null) { this.htReply = Context.Histories.get_HistoryType("SMS"); }
                            // Dated at the reply's own time. The current user is passed as the
                            // first user ID and the original sender as the second.
                            Context.actfwk.Histories.CreateHistory(Context.actfwk.Contacts.GetContactAsContactList(SMSSentTo), System.Guid.Empty, this.htReply, false, _Reply.ReplyDate, _Reply.ReplyDate, historyRegarding, originalMessageText, null, Context.actfwk.CurrentUser.ID, usrsend.ID);
                            LogBuilder2.Append("\r\n\t\tcreated failed history against original recipient =>");
                            // Setting retStatus to false marks the reply as recorded, so reaching
                            // the end of the method will not queue it again.
                            retStatus = false;
                            if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("history created against original contact"); }
                        }
                        catch (Exception efail) {
                            // On failure retStatus stays true, so if the e-mail path falls
                            // through, the reply is still queued.
                            Error = efail.Message;
                            LogBuilder2.AppendFormat("seen exception, message={0},\r\n\t\tfor HistoryContactID={0} ({1}, {2})", efail.ToString(), SMSSentTo.FullName, SMSSentTo.Company); 
                        }

                        try
                        {
                            this.optOutField = Context.Contacts.getFieldDescriptor(this.OptOut_FieldName);
                            // The opt-out only applies when the whole reply equals OptOut_Message,
                            // case aside. Text around the keyword, or spaces, stop the match.
                            // A failure here is swallowed so that forwarding still runs.
                            if (this.optOutField != null && !String.IsNullOrEmpty(_Reply.MessageText) && _Reply.MessageText.ToUpper() == this.OptOut_Message.ToUpper())
                            {
                                Context.Contacts.setField(SMSSentTo, this.optOutField, true);
                                SMSSentTo.Update();
                                _Reply.OptOut = true;
                                LogBuilder2.Append("\r\n\t\t-- Opted out from any future SMS alert messages! Done...");
                            }
                        }
                        catch { }

                        if (this.Settings.EmailReplies)
                        {
                            if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("Email option = true "); }
                            string replyErrorStr = string.Empty;
                            // BuildReplyEmail reports problems through em.Error, not exceptions; a
                            // null em falls through to the queueing step.
                            ReplyEmailItem em = this.BuildReplyEmail(regarding, originalUserCreateID, cleanedPhoneNumber_SenderToMatch, originalMessage_DateTime, this.BuildSmsMessage(SMSSentTo), _Reply);
                            if (em != null && !string.IsNullOrEmpty(em.Error))
                            {
                                // "Canceled" ends processing with true and queues neither the
                                // e-mail nor the reply.
                                if (em.Error == "Canceled")
                                {
                                    LogBuilder2.Append("\r\n\t\t-- User cancelled any future Reply-Email! Done...");
                                    return true;
                                }
                                else
                                {
                                    // Any earlier history error is kept and joined to the e-mail
                                    // error with "; ".
                                    if (!string.IsNullOrWhiteSpace(Error)) { Error = Error + "; "; }
                                    Error = Error + em.Error;
                                    LogBuilder2.Append(Error);
                                    LogBuilder2.Append("\r\n\t\t-- Adding email to queue for sending later! Done...");
                                    // The unsent e-mail goes to PendingEmails and the method
                                    // returns false, so the reply itself is not added to
                                    // PendingReplies.
                                    this.PendingEmails.emailQ.Add(em);
                                    return false;
                                }
                            }
                            else if (em != null)
                            {
                                // A successful forward reports the address in sentto and marks the
                                // reply as matched.
                                sentto = em.SendTo;
                                _Reply.MatchFound = true;
                                try
                                {
                                    this.fdLastReceived.SetValue(SMSSentTo, System.DateTime.Now);
                                    // The loop body runs exactly once; a failed update of the
                                    // last-received stamp is swallowed.
                                    for (int ctr = 0; ctr == 0; ctr++)
                                    {
                                        SMSSentTo.Update();
                                    }
                                }
                                catch { }
                                LogBuilder2.AppendFormat("\r\n\t\tForwarded to: {0}!", em.SendTo);
                                return true;
                            }
                            else
                            {
                                if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("Email is false "); }
                            }

                        }
                        else
                        {
                            //Just RecordHistory...
                            if (SMSSentTo == null)
                            {
                                retStatus = true;
                                _Reply.MatchFound = false;
                                return false;
                            }
                            else
                            {
                                // The contact is known to be non-null here, so without e-mail
                                // forwarding the reply counts as matched once the history step
                                // above has run.
                                _Reply.MatchFound = true;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        LogBuilder2.AppendLine("no history sent");
                        if (this.Settings.DebugMode && System.Environment.UserInteractive) { MessageBox.Show("Original history record not found"); }
                    }

                }

                // Reached when histories are off, when no sent history was found, or when
                // BuildReplyEmail returned null. The reply is queued only if no history was
                // written for it above.
                if (retStatus)
                {
                  
                    _Reply.MatchFound = false;
                    // Items are stamped with today's date, without a time part.
                    PendingReplies.replyQ.Add(new ReplyQueueItem(DateTime.Today, _Reply));
                    LogBuilder2.Append("\r\n\t\t\t*** Could not find where the message was sent, adding to queue for reprocess once found! ***");

                }

            }
            finally
            {
                // Runs even when an exception escapes, so the out Log always carries whatever was
                // traced.
                Log = LogBuilder2.ToString();
            }
            return false;
        }

    }
}
