using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;

namespace IxviVex
{
    public class Email
    {
        /// <summary>
        /// Function for sending an email message
        /// </summary>
        /// <param name="_subject">The subject of the email message</param>
        /// <param name="_body">The body of the email message</param>
        /// <param name="htmlBody">Is the body html</param>
        /// <param name="_from">Who the email is from</param>
        /// <param name="_to">Who the email is addressed to (an array)</param>
        /// <param name="_cc">Who the email is CC'ed to (an array) can be blank</param>
        /// <param name="attachments">A list of file names (full path) to include as attachments</param>
        /// <param name="server">The name of the email server</param>
        /// <param name="username">Username for the server</param>
        /// <param name="password">The password for the account</param>
        /// <param name="port">The port to the email server</param>
        /// <param name="ssl">SSL is required</param>
        public static void sendEmail(string _subject, string _body, bool htmlBody, string _from, string[] _to, string[] _cc,
            string[] attachments, string server, string username, string password, int port, bool ssl)
        {
            // Forwards with an empty display name and no name arrays, so addresses are added
            // without names. This overload offers no BCC.
            sendEmail(_subject, _body, htmlBody, _from, "", _to, null, _cc, null, attachments, server, username, password, port, ssl);
        }

        public static void sendEmail(string _subject, string _body, bool htmlBody, string _from, string _fromName,
            string[] _to, string[] _toNames, string[] _cc, string[] _ccNames,
            string[] attachments, string server, string username, string password, int port, bool ssl)
        {
            MailMessage msgEmail = new MailMessage();
            // Only an exact empty string selects the address-only MailAddress. Any other value,
            // null included, goes to the two-argument form.
            if (_fromName != string.Empty)
            {
                msgEmail.From = new MailAddress(_from, _fromName);
            }
            else
            {
                msgEmail.From = new MailAddress(_from);
            }
            msgEmail.Subject = _subject;
            msgEmail.Body = _body;
            msgEmail.IsBodyHtml = htmlBody;


            // Builds newline-separated address lists. For example, two recipients give "a@x" +
            // NewLine + "b@y" + NewLine.
            string sent_to = string.Empty;
            string sent_cc = string.Empty;

            // A failure while adding recipients or attachments shows a message and stops adding
            // the rest. The message is then not sent.
            try
            {
                // _toNames is read with the same index as _to, so when it is supplied it must be
                // at least as long. A shorter array throws inside this try.
                for (int i = 0; i < _to.Length; i++)
                {
                    if (_toNames != null)
                    {
                        msgEmail.To.Add(new MailAddress(_to[i], _toNames[i]));
                    }
                    else
                    {
                        msgEmail.To.Add(new MailAddress(_to[i]));
                    }
                    sent_to += _to[i] + Environment.NewLine;
                }

                // _cc must be an array; an empty one adds no copies. A null array throws here, so
                // no attachments are added either.
                for (int i = 0; i < _cc.Length; i++)
                {
                    if (_ccNames != null)
                    {
                        msgEmail.CC.Add(new MailAddress(_cc[i], _ccNames[i]));
                    }
                    else
                    {
                        msgEmail.CC.Add(new MailAddress(_cc[i]));
                    }
                    sent_cc += _cc[i] + Environment.NewLine;

                }

                // Empty entries are skipped. Any other entry must name a readable file, because
                // Attachment opens it at this point.
                foreach (string item in attachments)
                {
                    if (item != string.Empty)
                    {
                        msgEmail.Attachments.Add(new Attachment(item));
                    }
                }
            }
            catch (Exception exEmail)
            {
                MessageBox.Show("Problem in creating the Email. Error Message: " + exEmail.Message, exEmail.GetType().ToString());
                msgEmail.Dispose();
                return;
            }

            try
            {
                SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Host = server;
                SmtpServer.Port = port;
                SmtpServer.EnableSsl = ssl;
                // Credentials are set only for a non-empty user name. Otherwise the client's
                // default credentials apply.
                if (username != null && username != string.Empty)
                {
                    SmtpServer.Credentials = new NetworkCredential(username, password);
                }

                // Sending is synchronous. Failures are shown in a message box and never rethrown,
                // so callers cannot detect an unsent message. Unlike the field helpers, the box is
                // shown even when no user session is interactive.
                SmtpServer.Send(msgEmail);
            }
            catch (Exception exc1)
            {
                MessageBox.Show("Problem in sending Email. Error Message: " + exc1.Message, exc1.GetType().ToString());
            }
            finally
            {
                msgEmail.Dispose();
            }
        }

        /// <summary>
        /// Function for sending an email message
        /// </summary>
        /// <param name="_subject">The subject of the email message</param>
        /// <param name="_body">The body of the email message</param>
        /// <param name="htmlBody">Is the body html</param>
        /// <param name="_from">Who the email is from</param>
        /// <param name="_fromName">The name to be shown for the "FROM" user name</param>
        /// <param name="_to">Who the email is addressed to (an array) TO recipients must have at least one entry</param>
        /// <param name="_toNames">TO recipients names (if supplied must have same number of entries as the TO array)</param>
        /// <param name="_cc">Who the email is CC'ed to (an array) Can be blank CC recipients can be empty</param>
        /// <param name="_ccNames">CC recipients names (if supplied must have same number of entries as the CC array)</param>
        /// <param name="_bcc">Who the email is BCC'ed to (an array) Can be blank BCC recipients can be empty</param>
        /// <param name="_bccNames">BCC recipients names (if supplied must have same number of entries as the BCC array)</param>
        /// <param name="attachments">A list of file names (full path) to include as attachments</param>
        /// <param name="server">The name of the email server</param>
        /// <param name="username">Username for the server</param>
        /// <param name="password">The password for the account</param>
        /// <param name="port">The port to the email server</param>
        /// <param name="ssl">SSL is required</param>
        public static void sendEmail(string _subject, string _body, bool htmlBody, string _from, string _fromName,
            string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] _bcc, string[] _bccNames,
            string[] attachments, string server, string username, string password, int port, bool ssl)
        {
            MailMessage msgEmail = new MailMessage();
            if (_fromName != string.Empty)
            {
                msgEmail.From = new MailAddress(_from, _fromName);
            }
            else
            {
                msgEmail.From = new MailAddress(_from);
            }
            msgEmail.Subject = _subject;
            msgEmail.Body = _body;
            msgEmail.IsBodyHtml = htmlBody;

            string sent_to = string.Empty;
            string sent_cc = string.Empty;
            string sent_bcc = string.Empty;

            // Same as the shorter overload: any failure here ends recipient and attachment
            // building, and the message is not sent.
            try
            {
                // If _toNames is supplied, it needs at least as many entries as _to, since both
                // use index i.
                for (int i = 0; i < _to.Length; i++)
                {
                    if (_toNames != null)
                    {
                        msgEmail.To.Add(new MailAddress(_to[i], _toNames[i]));
                    }
                    else
                    {
                        msgEmail.To.Add(new MailAddress(_to[i]));
                    }
                    sent_to += _to[i] + Environment.NewLine;
                }

                for (int i = 0; i < _cc.Length; i++)
                {
                    if (_ccNames != null)
                    {
                        msgEmail.CC.Add(new MailAddress(_cc[i], _ccNames[i]));
                    }
                    else
                    {
                        msgEmail.CC.Add(new MailAddress(_cc[i]));
                    }
                    sent_cc += _cc[i] + Environment.NewLine;
                }

                // BCC follows the same rules as CC: the array must not be null, and _bccNames, if
                // given, must match its length.
                for (int i = 0; i < _bcc.Length; i++)
                {
                    if (_bccNames != null)
                    {
                        msgEmail.Bcc.Add(new MailAddress(_bcc[i], _bccNames[i]));
                    }
                    else
                    {
                        msgEmail.Bcc.Add(new MailAddress(_bcc[i]));
                    }
                    sent_bcc += _bcc[i] + Environment.NewLine;
                }

                // Blank paths are ignored. A missing file throws and abandons any attachments
                // after it.
                foreach (string item in attachments)
                {
                    if (item != string.Empty)
                    {
                        msgEmail.Attachments.Add(new Attachment(item));
                    }
                }
            }
            catch (Exception exEmail)
            {
                MessageBox.Show("Problem in creating the Email. Error Message: " + exEmail.Message, exEmail.GetType().ToString());
                msgEmail.Dispose();
                return;
            }

            try
            {
                SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Host = server;
                SmtpServer.Port = port;
                SmtpServer.EnableSsl = ssl;
                if (username != null && username != string.Empty)
                {
                    SmtpServer.Credentials = new NetworkCredential(username, password);
                }
                
                // Send errors, such as a rejected login or an unreachable host, are reported only
                // through the message box.
                SmtpServer.Send(msgEmail);
            }
            catch (Exception exc1)
            {
                MessageBox.Show("Problem in sending Email. Error Message: " + exc1.Message, exc1.GetType().ToString());
            }
            finally
            {
                msgEmail.Dispose();
            }
        }

        /// <summary>
        /// Logs email messages to a file
        /// </summary>
        /// <param name="to">String whom we emailed</param>
        /// <param name="from">String of who the email is from</param>
        /// <param name="activitytime">DateTime of when they were told about it</param>
        /// <param name="subject">String of the subject of the email</param>
        protected static void logEmail(string to, string from, DateTime activitytime, string subject)
        {
            // The log sits beside the executable, so the process needs write access to that
            // folder.
            string logfile = Application.StartupPath + "\\emails.log";
            // Existence is checked before the writer opens the file, because opening in append
            // mode creates it. This way the header row is written only for a new log.
            bool exists = System.IO.File.Exists(logfile);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(logfile, true);
            if (!exists)
            {
                sw.WriteLine("DateTimeLogged\tFrom\tTo\tSubject\tDateTimeSent");
            }

            // One tab-separated row per message, in the same column order as the header. The
            // logged time includes seconds, while the sent time is cut to minutes. Tabs inside the
            // subject or addresses would shift the columns.
            sw.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                from,
                to,
                subject,
                activitytime.ToString("yyyy-MM-dd HH:mm"));

            sw.Close();
        }
    }
}
