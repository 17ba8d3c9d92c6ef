/*
 * Sends mail over SMTP with System.Net.Mail. Each sendEmail overload builds a MailMessage from a
 * sender, recipient arrays, optional parallel display-name arrays and attachment paths. It then
 * hands the message to an SmtpClient set up from the server, port, SSL flag and optional
 * credentials. The short overload forwards to the fifteen-argument one, while the BCC overload is
 * separate and also shows errors in a message box when the process is interactive. Each overload
 * disposes the message whether sending succeeds or fails, and logEmail appends one
 * semicolon-separated line per call to a text file beside the executable.
 */
using System;
using System.Linq;
using System.Security.Policy;
using System.Net.Mail;
using System.Windows.Forms;

using IxviVex;
using System.Xml.Serialization;
using System.IO;



namespace IxviVex
{
    public class Email
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void sendEmail(string _subject, string _body, bool htmlBody, string _from, string[] _to, string[] _cc, string[] attachments, string server, string username, string password, int port, bool ssl)
        {
            // Passing "" as _fromName leaves the From address without a display name, and null
            // name arrays leave every To and CC address nameless. _cc and attachments must still
            // be non-null arrays, because they are enumerated.
            sendEmail(_subject,_body,htmlBody,_from,"",_to,null,_cc,null,attachments,server,username,password,port,ssl);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void sendEmail(string _subject, string _body, bool htmlBody, string _from, string _fromName, string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] attachments, string server, string username, string password, int port, bool ssl)
        {
            MailMessage email = new MailMessage();
            if (!string.IsNullOrWhiteSpace(_from))
                if (!string.IsNullOrEmpty(_fromName))
                    email.From = new MailAddress(_from, _fromName);
                else
                    email.From = new MailAddress(_from);
            else
                email.From = new MailAddress(username);
            email.Subject = _subject;
            email.Body = _body;
            email.IsBodyHtml = htmlBody;

            string to = string.Empty;
            string cc = string.Empty;
            try
            {
                int i = 0;
                while (i < _to.Length)
                {
                    // Names are optional per recipient: a null array or an empty entry gives a
                    // bare address. A non-null _toNames shorter than _to throws
                    // IndexOutOfRangeException, which the catch below wraps.
                    if (_toNames != null && !string.IsNullOrEmpty(_toNames[i]))
                        email.To.Add(new MailAddress(_to[i], _toNames[i]));
                    else
                        email.To.Add(new MailAddress(_to[i]));
                    to += _to[i] + Environment.NewLine;
                    i++;
                }
                i = 0;
                while (i < _cc.Length)
                {
                    if (_ccNames != null && !string.IsNullOrEmpty(_ccNames[i]))
                        email.CC.Add(new MailAddress(_cc[i], _ccNames[i]));
                    else
                        email.CC.Add(new MailAddress(_cc[i]));
                    cc += _cc[i] + Environment.NewLine;
                    i++;
                }
                // Empty strings are skipped, so the array can carry unused slots, and every other
                // entry is opened as a file path by Attachment.
                foreach (string att in attachments)
                {
                    if (att != string.Empty)
                        email.Attachments.Add(new Attachment(att));
                }
            }
            catch (Exception ex)
            {
                // Any error while building the message disposes it and rethrows it wrapped, with
                // the original kept as InnerException, so nothing reaches the server.
                email.Dispose();
                throw new Exception("Error while sending mail" + ex.Message, ex);
            }
            //Send our email
            try
            {
                using (SmtpClient smtp = new SmtpClient())
                {
                    smtp.Host = server;
                    smtp.Port = port;
                    smtp.EnableSsl = ssl;
                    // Without a username the client keeps its default credential setting; with
                    // one, default credentials are turned off and the username and password are
                    // used.
                    if (!string.IsNullOrEmpty(username))
                    {
                        smtp.UseDefaultCredentials = false;
                        smtp.Credentials = new System.Net.NetworkCredential(username, password);
                    }
                    smtp.Send(email);
                }
            }
            finally
            {
                // Disposing in finally releases attachment file handles whether Send succeeds or
                // throws.
                email.Dispose();
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void sendEmail(string _subject, string _body, bool htmlBody, string _from, string _fromName, string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] _bcc, string[] _bccNames, string[] attachments, string server, string username, string password, int port, bool ssl)
        {
            MailMessage email = new MailMessage();
            // Unlike the overload above, _from has no fallback to username, so a null or empty
            // _from makes MailAddress throw here, before the try block.
            if (!string.IsNullOrEmpty(_fromName))
                email.From = new MailAddress(_from, _fromName);
            else
                email.From = new MailAddress(_from);
            email.Subject = _subject;
            email.Body = _body;
            email.IsBodyHtml = htmlBody;
            string to = string.Empty;
            string cc = string.Empty;
            string bcc = string.Empty;

            try
            {
                int i = 0;
                while (i < _to.Length)
                {
                    // Any non-null name array is used for every entry, so it must be at least as
                    // long as _to, and an empty name gives an address with no display name.
                    if (null != _toNames)
                        email.To.Add(new MailAddress(_to[i], _toNames[i]));
                    else
                        email.To.Add(new MailAddress(_to[i]));
                    to += _to[i] + Environment.NewLine;
                    i++;
                }
                i = 0;
                while (i < _cc.Length)
                {
                    if (null != _ccNames)
                        email.CC.Add(new MailAddress(_cc[i], _ccNames[i]));
                    else
                        email.CC.Add(new MailAddress(_cc[i]));
                    cc += _cc[i] + Environment.NewLine;
                    i++;
                }
                int j = 0;
                while (j < _bcc.Length)
                {
                    if (null != _bccNames)
                        email.Bcc.Add(new MailAddress(_bcc[j], _bccNames[j]));
                    else
                        email.Bcc.Add(new MailAddress(_bcc[j]));
                    bcc += _bcc[j] + Environment.NewLine;
                    j++;
                }
                foreach (string att in attachments)
                {
                    if (att != string.Empty)
                        email.Attachments.Add(new Attachment(att));
                }
            }
            catch (Exception ex)
            {
                // After a failure while adding recipients or attachments, the error is shown when
                // interactive and then passed on to the caller; nothing is sent.
                if (Environment.UserInteractive)
                    MessageBox.Show("Error while sending mail:" + ex.Message, ex.GetType().ToString());
                email.Dispose();
                // Rethrows the original exception with its stack trace instead of wrapping it.
                throw;
            }
            //Send our email
            try
            {
                using (SmtpClient smtp = new SmtpClient())
                {
                    smtp.Host = server;
                    smtp.Port = port;
                    smtp.EnableSsl = ssl;
                    if (!string.IsNullOrEmpty(username))
                    {
                        smtp.Credentials = new System.Net.NetworkCredential(username, password);
                    }
                    smtp.Send(email);
                }
            }
            catch (Exception ex)
            {
                // SMTP failures get the same interactive message box and are rethrown, and the
                // finally block still disposes the message afterwards.
                if (Environment.UserInteractive)
                    MessageBox.Show("Error while sending mail:" + ex.Message, ex.GetType().ToString());
                throw;
            }
            finally
            {
                email.Dispose();
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static void logEmail(string to, string from, DateTime activitytime, string subject)
        {
            // The log sits in the application's startup folder and is opened for append, so it is
            // created on first use.
            string file = System.Windows.Forms.Application.StartupPath + "\\emaillog.txt";
            bool exists = System.IO.File.Exists(file);
            StreamWriter sr = new StreamWriter(file, true);
            // The header row is written only when the file did not exist before this call.
            if (!exists)
                sr.WriteLine("SENTAT;FROM;TO;SUBJECT;ACTIVITYTIME");
            // Columns follow the header: the send time is the current local time, while
            // ACTIVITYTIME comes from the caller. Both use hh, the 12-hour hour, so 3 PM prints as
            // 03.
            sr.WriteLine(string.Format("{0};{1};{2};{3};{4}", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"), from, to, subject, activitytime.ToString("yyyy-MM-dd hh:mm:ss")));
            sr.Close();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Email()
        {

        }
    }
}
