/*
 * Turns an incoming text reply into an email. FindContact maps a message back to a contact and its
 * stored message details. BuildReplyEmail parses a group marker with ParseFieldValue, resolves the
 * recipient, composes the body and subject, and makes the first send. SendReplyEmail resends a
 * stored ReplyEmailItem. Both send methods share Context, Settings and fromAddress, and pick one
 * channel in fixed order: the built-in account, then a draft, then configured SMTP. Debug message
 * boxes appear only when Settings.DebugMode is on and the process is interactive.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using Act.Client.Storage;
using Act.Framework.Contacts;
using IxviVex.DraftEmails;


namespace IxviVex
{
    public abstract partial class ActClass_SMS
	{
        /// <summary>
        /// Queries first by type_id and, only if that yields no rows, by phone number; both queries
        /// are bounded by hoursOld and minutesOld through the resource SQL formats. Each row
        /// examined overwrites all four ref outputs. So when null is returned after rows were read,
        /// they hold the last row's values; when no rows came back they keep the caller's values.
        /// </summary>
        private Contact FindContact(uint type_id, string number, int hoursOld, int minutesOld, ref string originalMessage, ref string location, ref DateTime timeOfMessage, ref string message_id)
        {
            string sqlString = null;
            DataTable dt = default(DataTable);
            IEnumerator rowEnumerator = null;
            DataRow dr = default(DataRow);
            object contactID = null;
            Contact returnContact = default(Contact);
            ConnectionSettings connection = new ConnectionSettings(Context, null, null);
            {
                sqlString = string.Format(Properties.Resources.cTypeIdSqlString, type_id, hoursOld, minutesOld);


                dt = connection.GetDataTable(sqlString, SQLConnectionStr);

                if (dt == null || dt.Rows.Count == 0)
                {
                    // The fallback query embeds the number as text, so each single quote is
                    // doubled (12'3 becomes 12''3) and a null number becomes an empty string.
                    sqlString = string.Format(Properties.Resources.cNumberSqlString, (number ?? string.Empty).Replace("'", "''"), hoursOld, minutesOld);
                    dt = connection.GetDataTable(sqlString, SQLConnectionStr);
                }

                // A null table and an empty table are treated alike: both skip straight to
                // returning null.
                if ((dt != null) && dt.Rows.Count > 0)
                {
                    rowEnumerator = dt.Rows.GetEnumerator();
                    try
                    {
                        while ((rowEnumerator.MoveNext()))
                        {
                            dr = ((DataRow)(rowEnumerator.Current));
                            contactID = dr[Properties.Resources.cContactIdColumn];
                            originalMessage = dr[Properties.Resources.cReplyMessageColumn] as string;
                            location = dr[Properties.Resources.cLocationColumn] as string;
                            timeOfMessage = (DateTime)dr[Properties.Resources.cTimeOfMessageColumn];
                            message_id = dr[Properties.Resources.cMessageIdColumn] as string;
                            if (Settings.DebugMode)
                            {
                                if (Environment.UserInteractive)
                                {
                                    MessageBox.Show(string.Format(Properties.Resources.cFromToFoundEntriesMessage, originalMessage, number));
                                }
                            }
                            // A lone row is accepted outright; among several, the first row whose
                            // message text contains the number wins, and if none matches the loop
                            // ends and null is returned.
                            if (((dt.Rows.Count == 1) || (originalMessage.Contains(number))))
                            {

                                // The contact id column is unboxed directly to Guid, so a value of
                                // any other type throws InvalidCastException here.
                                Guid cid = (Guid)(contactID);
                                returnContact = Context.Contacts.getContact(cid);

                                return returnContact;
                            }
                        }
                    }
                    finally
                    {
                        // Disposes the enumerator only if it implements IDisposable, as foreach
                        // would; the finally also runs on the early return above.
                        IDisposable disposableEnumerator = rowEnumerator as IDisposable;
                        if (disposableEnumerator != null)
                        {
                            disposableEnumerator.Dispose();
                        }
                    }
                }
                returnContact = null;
                return returnContact;
            }
        }


        #region ReceiveMessageHandling

        /// <summary>Returns the text that follows the group marker in a message, up to the next semicolon.</summary>
        private string ParseFieldValue(string Message)
        {
            int IndexPos = 0;
            string mySubStr = default(string);
            int myPos = 0;
            bool replyNeeded = default(bool);
            string tmpContactName = default(string);
            {
                // The search uses the literal "{{" while the skip uses the length of
                // cGroupDelimiterString, so the two must agree for the value to start right after
                // the marker.
                IndexPos = Message.IndexOf("{{");

                myPos = 0;
                // A marker at the very end of the message yields an empty string rather than an
                // out-of-range Substring call.
                if (IndexPos != -1 && IndexPos + Properties.Resources.cGroupDelimiterString.Length < Message.Length)
                {
                    // With a two-character delimiter, "ok {{Team A;x" gives IndexPos 3, so the
                    // remainder "Team A;x" is taken; the semicolon at 6 then cuts it to "Team A".
                    mySubStr = Message.Substring(IndexPos + Properties.Resources.cGroupDelimiterString.Length);
                    myPos = mySubStr.IndexOf(';');
                    replyNeeded = myPos > -1;
                    if (replyNeeded)
                    {
                        // Without a semicolon the whole remainder after the marker is kept and
                        // only trimmed.
                        mySubStr = mySubStr.Substring(0, myPos);
                    }
                    tmpContactName = mySubStr.Trim();
                }
                else
                {
                    tmpContactName = string.Empty;
                }

                return tmpContactName;
            }
        }


        /// <summary>
        /// Returns null when the resolved recipient lacks the cDontBlast marker, when ReplyMessage
        /// is null, or when no channel flag is set. Returns an item with only Error set when no
        /// group marker is found. Otherwise returns a filled item whose Error is null on success.
        /// </summary>
        private ReplyEmailItem BuildReplyEmail(string contactNameRaw, string sendTo, string originalMessage, DateTime timeOfMessage, string location, PrinoLio_Reply ReplyMessage)
        {
            string htmlMessage = "";
            string errorType = "";
            string errorText = "";
            string emailBody = null;
            string EmailSubject = null;
            string sendThis = null;


            var EmailContents = default(ReplyEmailItem);
            if (Settings.DebugMode)
            {
                if (Environment.UserInteractive)
                {
                    MessageBox.Show(string.Format(Properties.Resources.cMessageToReceivedFrom, contactNameRaw, sendTo, originalMessage, timeOfMessage.ToShortDateString(), location), Properties.Resources.cDebugCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            emailBody = string.Empty;
            EmailSubject = string.Empty;
            sendThis = string.Empty;
            try {
                // A null contactNameRaw makes ParseFieldValue throw, which lands in the outer
                // catch.
                sendThis = ParseFieldValue(contactNameRaw);

                if (!string.IsNullOrEmpty(sendThis))
                {

                    if (Settings.DebugMode)
                    {
                        if (Environment.UserInteractive)
                        {
                            MessageBox.Show(Properties.Resources.cFoundReplyDFString + sendThis, Properties.Resources.cFoundReplyCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }

                    // Unless the marker names the everyone group, the recipient is replaced by the
                    // email group field of the user named by sendTo (the history's manager: a display
                    // name, so the look-up tries both names). A missing user makes user.Contact throw,
                    // which is caught below.
                    if (sendThis.IndexOf(Properties.Resources.cEveryoneGroup) == -1)
                    {
                        var user = Context.Users.getUser(sendTo, true);
                        sendThis = Context.Contacts.getField_String(user.Contact, Properties.Resources.cEmailGroupField, null);
                    }

                    // Mail goes only to recipient text containing the cDontBlast marker; any other
                    // recipient leaves EmailContents null.
                    if (!string.IsNullOrEmpty(sendThis) && ((sendThis.IndexOf(Properties.Resources.cDontBlast) > -1)))
                    {
                        if ((ReplyMessage != null))
                        {
                            DateTime repDateTime = ReplyMessage.ReplyDate;
                            // Only UTC reply dates are converted; Local and Unspecified dates are
                            // formatted as stored.
                            if ((ReplyMessage.ReplyDate.Kind == DateTimeKind.Utc))
                            {
                                repDateTime = ReplyMessage.ReplyDate.ToLocalTime();
                            }

                            emailBody = string.Format(Properties.Resources.cRemembersMessage, location, repDateTime.ToString(Properties.Resources.cEmailReceivedReplyFromDateFormat), ReplyMessage.MessageText);

                            if (Settings.IncludeOriginalTextInReply)
                            {
                                string cleanedMessage = ActClass2.clean_Details(originalMessage);

                                // The original send date and time are joined through the span
                                // resource into one argument, so the extended format receives five
                                // values: the base body, that date text, sendTo, location and the
                                // cleaned original text.
                                emailBody = string.Format(Properties.Resources.cRemembersMessageMore, new object[] { emailBody, "" + timeOfMessage.ToShortDateString() + Properties.Resources.cTextMessageOrigSentDateSpan + timeOfMessage.ToShortTimeString(), sendTo, location, cleanedMessage });
                            }


                            // The subject ends with the location, or with the reply's phone number
                            // when location is null or empty; for message id 42 that is prefix +
                            // "42" + span + location.
                            EmailSubject = Properties.Resources.cEmailSubjectPrefix + ReplyMessage.MessageID.ToString() + Properties.Resources.cEmailMessageIdSpan + (!string.IsNullOrEmpty(location) ? location : ReplyMessage.PhoneNumber);


                            if (Settings.DebugMode)
                            {
                                if (Environment.UserInteractive)
                                {
                                    MessageBox.Show(string.Format(Properties.Resources.cEmailSubjectBodyToMessage, EmailSubject, emailBody, sendThis));
                                }
                            }

                            try
                            {
                                // htmlMessage is never sent; it only gives context in the error
                                // boxes below.
                                htmlMessage = string.Format(Properties.Resources.cRemembersMessageHtm, sendThis, sendThis, emailBody);

                                // Only the first enabled channel in this order is used; if no flag
                                // is set, no mail goes out and EmailContents stays null.
                                if (Settings.EmailViaIxviVex)
                                {
                                    string mailPassword = EncDec.decodeString("DECODE_KEY_PLACEHOLDER", Properties.Resources.cEncodedMailPassword);
                                    // Sends from fromAddress through the built-in account on port
                                    // 587 with the secure flag set, using a password decoded from
                                    // a resource.
                                    Email.sendEmail(EmailSubject, emailBody, false, fromAddress, Properties.Resources.cAutoEmail, new string[] { sendThis }, (string[])null, new string[0], (string[])null, new string[0], Properties.Resources.cTextResponseToVerbage, Properties.Resources.cEmailAttachmentName, mailPassword, 587, true);

                                    EmailContents = new ReplyEmailItem() { EmailBody = emailBody, EmailSubject = EmailSubject, SendTo = sendThis, LastAttempt = DateTime.Now, Error = null };
                                }
                                else if (Settings.EmailViaOutlook)
                                {
                                    DraftEmailSender draftSender = new DraftEmailSender(Context);
                                    // The draft is composed rather than sent, and the item is
                                    // still recorded with a null Error.
                                    draftSender.ComposeDraft(sendThis, location, EmailSubject, emailBody, false, true);

                                    EmailContents = new ReplyEmailItem() { EmailBody = emailBody, EmailSubject = EmailSubject, SendTo = sendThis, LastAttempt = DateTime.Now, Error = null };

                                }
                                else if (Settings.EmailViaSMTP)
                                {
                                    // SSL and TLS settings are merged into a single
                                    // secure-connection flag for this call.
                                    Email.sendEmail(EmailSubject, emailBody, false, null, new string[] { sendThis }, new string[0], new string[0], Settings.Email_Server, Settings.Email_Username, Settings.Email_Password, Settings.Email_Port, Settings.Email_SSL || Settings.Email_TLS);

                                    EmailContents = new ReplyEmailItem() { EmailBody = emailBody, EmailSubject = EmailSubject, SendTo = sendThis, LastAttempt = DateTime.Now, Error = null };
                                }


                            }
                            catch (System.Net.Mail.SmtpException smtpError)
                            {

                                // Only SMTP failures stop here. The reported type prefers the
                                // inner exception's type, and any other exception falls through to
                                // the outer catch.
                                errorType = smtpError.InnerException == null ? smtpError.GetType().ToString() : smtpError.InnerException.GetType().ToString();
                                errorText = Settings.DebugMode ? smtpError.Message + Environment.NewLine + Environment.NewLine + smtpError.StackTrace : smtpError.Message;
                                if (Environment.UserInteractive)
                                {
                                    MessageBox.Show(Properties.Resources.cError + htmlMessage + errorText + Properties.Resources.cErrorMoreInfoPromptButton + (Settings.ReplyLogging ? smtpError.StackTrace : ""), errorType);
                                }
                                // The stored error is the outer message, followed by the span
                                // resource and the inner message when there is one.
                                EmailContents = new ReplyEmailItem() { EmailBody = emailBody, EmailSubject = EmailSubject, SendTo = sendThis, LastAttempt = DateTime.Now, Error = smtpError.Message + (smtpError.InnerException == null ? "" : Properties.Resources.cErrorInnerExceptionSpan + smtpError.InnerException.Message) };
                            }
                        }
                    }
                } // Has Email Group
                else
                {
                    if (Settings.DebugMode)
                    {
                        if (Environment.UserInteractive)
                        {
                            MessageBox.Show(Properties.Resources.cDontSendToNotAllowedMessage + contactNameRaw, Properties.Resources.cTextMessageError, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    // No marker means no recipient, so only Error is set and body, subject,
                    // recipient and attempt time keep their defaults.
                    EmailContents = new ReplyEmailItem() { Error = Properties.Resources.cDontSendToNotAllowedMessage };
                }
            }
            catch (Exception oo)
            {
                // Catches anything thrown from parsing onward, including a failed user lookup.
                errorType = oo.InnerException == null ? oo.GetType().ToString() : oo.InnerException.GetType().ToString();
                errorText = Settings.DebugMode ? oo.Message + Environment.NewLine + Environment.NewLine + oo.StackTrace : oo.Message;
                if (Environment.UserInteractive)
                {
                    MessageBox.Show(Properties.Resources.cError + htmlMessage + Properties.Resources.cErrorDetailsSpan + errorText + Properties.Resources.cErrorMoreInfoPromptButton + (Settings.ReplyLogging ? oo.StackTrace : ""), errorType);
                }
                // Whatever body, subject and recipient were built before the failure are kept;
                // fields not yet reached stay empty strings.
                EmailContents = new ReplyEmailItem() { EmailBody = emailBody, EmailSubject = EmailSubject, SendTo = sendThis, LastAttempt = DateTime.Now, Error = oo.Message + (oo.InnerException == null ? "" : Properties.Resources.cErrorInnerExceptionSpan + oo.InnerException.Message) };
            }

            return EmailContents;
        }


        /// <summary>
        /// Resends a stored item through the same channel order, mutating and returning the same
        /// instance. On success LastAttempt is set and Error cleared; on SMTP failure Error is set.
        /// Returns null when no channel is enabled or a non-SMTP exception occurs; in those cases
        /// Contents gets no new LastAttempt.
        /// </summary>
        private ReplyEmailItem SendReplyEmail(ReplyEmailItem Contents)
        {
            try
            {
                if (Settings.EmailViaIxviVex)
                {
                    string mailPassword = EncDec.decodeString("DECODE_KEY_PLACEHOLDER", Properties.Resources.cEncodedMailPassword);
                    Email.sendEmail(Contents.EmailSubject, Contents.EmailBody, false, fromAddress, Properties.Resources.cAutoEmail, new string[] { Contents.SendTo }, (string[])null, new string[0], (string[])null, new string[0], Properties.Resources.cTextResponseToVerbage, Properties.Resources.cEmailAttachmentName, mailPassword, 587, true);

                    Contents.LastAttempt = DateTime.Now;
                    Contents.Error = null;
                    return Contents;
                }
                else if (Settings.EmailViaOutlook)
                {
                    DraftEmailSender draftSender = new DraftEmailSender(Context);
                    draftSender.ComposeDraft(Contents.SendTo, Contents.SendTo, Contents.EmailSubject, Contents.EmailBody, false, true);


                    Contents.LastAttempt = DateTime.Now;
                    Contents.Error = null;

                    return Contents;
                }
                else if (Settings.EmailViaSMTP)
                {
                    Email.sendEmail(Contents.EmailSubject, Contents.EmailBody, false, null, new string[] { Contents.SendTo }, new string[0], new string[0], Settings.Email_Server, Settings.Email_Username, Settings.Email_Password, Settings.Email_Port, Settings.Email_SSL || Settings.Email_TLS);

                    Contents.LastAttempt = DateTime.Now;
                    Contents.Error = null;

                    return Contents;
                }


            }
            catch (System.Net.Mail.SmtpException smtpError)
            {

                // SMTP failures are recorded on the item with no message box, and the item is
                // returned.
                Contents.LastAttempt = DateTime.Now;
                Contents.Error = smtpError.Message + (smtpError.InnerException == null ? "" : Properties.Resources.cErrorInnerExceptionSpan + smtpError.InnerException.Message);

                return Contents;
            }
            catch (Exception sendError)
            {
                // Other failures are only shown, when interactive, and the item is left unchanged.
                string errorType = sendError.InnerException == null ? sendError.GetType().ToString() : sendError.InnerException.GetType().ToString();
                string errorText = Settings.DebugMode ? sendError.Message + Environment.NewLine + Environment.NewLine + sendError.StackTrace : sendError.Message;
                if (Environment.UserInteractive)
                {
                    MessageBox.Show(Properties.Resources.cErrorEmailingReply + errorText, errorType);
                }
            }

            // Reached when no channel flag is set or after a non-SMTP exception, so callers must
            // treat null as no attempt recorded.
            return null;
        }
        #endregion
    }
}
