// Stand-in for the Act! SDK: the e-mail connector and its messages. There is no mail program: a message that is
// sent is written as a file "<time>-<index>.eml" in the out folder (OutlookMailMessage.OutFolder: the environment
// variable ACT_MAIL_OUT, else "ActMail" in the temporary folder); a draft that is opened or saved is written to its
// "drafts" folder. Called members only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Act.Framework.Preferences.Enums;

namespace Act.UI.Email
{
    /// <summary>The type of a message body.</summary>
    public enum MimeType { PlainText = 0, text_html = 1 }

    /// <summary>Drafts and sends messages by index.</summary>
    public partial class EmailConnector
    {
        private static EmailConnector instance;

        /// <summary>The application's connector.</summary>
        public static EmailConnector Instance { get { return instance ?? (instance = new EmailConnector()); } }

        public virtual bool Initialize(bool showDialogs, bool atStart = false) { return true; }

        public virtual bool IsAccountReady(short index = 0) { return true; }

        /// <summary>Starts a draft; the result is its index.</summary>
        public virtual int NewDraft(short emailAccount = 0, bool createHistory = false)
        {
            return new OutlookMailMessage(createHistory).Index;
        }

        public virtual bool ToAdd(int messageIndex, string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard = false)
        {
            Message(messageIndex).ToAdd(emailAddress, displayName, fileAs, dataId, attachVCard);
            return true;
        }

        public virtual bool CCAdd(int messageIndex, string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard = false)
        {
            Message(messageIndex).CCAdd(emailAddress, displayName, fileAs, dataId, attachVCard);
            return true;
        }

        public virtual bool BCCAdd(int messageIndex, string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard = false)
        {
            Message(messageIndex).BCCAdd(emailAddress, displayName, fileAs, dataId, attachVCard);
            return true;
        }

        public virtual void SetBody(int messageIndex, bool prepend, MimeType mimeType, string body) { Message(messageIndex).SetBody(prepend, mimeType, body); }

        public virtual void AttachmentFileNameAdd(int messageIndex, string fileName, bool hide = false) { Message(messageIndex).AttachmentFileNameAdd(fileName, hide); }

        public virtual void SetCreateHistory(int messageIndex, EmailCreateHistoryType createHistoryType, bool createHistoryOnSend)
        {
            Message(messageIndex).SetCreateHistory(createHistoryType, createHistoryOnSend);
        }

        public virtual void SetReturnReceipt(int messageIndex, bool returnReceipt) { Message(messageIndex).SetReadReceipt(returnReceipt); }

        public virtual void SetSubject(int messageIndex, string subject) { Message(messageIndex).SetSubject(subject); }

        public virtual void OpenDraftWindow(int messageIndex) { Message(messageIndex).OpenDraftWindow(); }

        /// <summary>Keeps the draft for later (writes it to the drafts folder).</summary>
        public virtual void Save(int messageIndex) { Message(messageIndex).Save(); }

        public virtual void Send(int messageIndex) { Message(messageIndex).Send(); }

        /// <summary>Throws the draft away.</summary>
        public virtual void Discard(int messageIndex) { Message(messageIndex).Discarded = true; }

        private static OutlookMailMessage Message(int messageIndex)
        {
            if (messageIndex < 0 || messageIndex >= OutlookMailMessage.Messages.Count) throw new ArgumentOutOfRangeException("messageIndex", "There is no draft " + messageIndex + ".");
            OutlookMailMessage m = OutlookMailMessage.Messages[messageIndex];
            if (m.Discarded || m.Sent) throw new InvalidOperationException("The message " + messageIndex + " was already " + (m.Sent ? "sent." : "discarded."));
            return m;
        }
    }

    /// <summary>One message: recipients, subject, body and attachments.</summary>
    public partial class OutlookMailMessage
    {
        /// <summary>Every message made, by index.</summary>
        public static readonly List<OutlookMailMessage> Messages = new List<OutlookMailMessage>();

        private static string outFolder;

        /// <summary>Where sent messages are written (drafts in its "drafts" folder).</summary>
        public static string OutFolder
        {
            get
            {
                if (outFolder != null) return outFolder;
                string env = Environment.GetEnvironmentVariable("ACT_MAIL_OUT");
                return string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "ActMail") : env;
            }
            set { outFolder = value; }
        }

        private readonly List<string> to = new List<string>();
        private readonly List<string> cc = new List<string>();
        private readonly List<string> bcc = new List<string>();
        private readonly List<string> attachments = new List<string>();
        private string subject = "";
        private string body = "";
        private MimeType mimeType = MimeType.PlainText;
        private bool readReceipt;
        private bool createHistory;
        private EmailCreateHistoryType createHistoryType;

        public OutlookMailMessage(bool createHistory)
        {
            this.createHistory = createHistory;
            lock (Messages)
            {
                Index = Messages.Count;
                Messages.Add(this);
            }
        }

        public int Index { get; private set; }

        internal bool Sent;
        internal bool Discarded;

        /// <summary>The file the message was last written to.</summary>
        public string FileName { get; private set; }

        public void ToAdd(string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard) { to.Add(Address(emailAddress, displayName)); }
        public void CCAdd(string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard) { cc.Add(Address(emailAddress, displayName)); }
        public void BCCAdd(string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard) { bcc.Add(Address(emailAddress, displayName)); }

        public void SetBody(bool prepend, MimeType mimeType, string text)
        {
            this.mimeType = mimeType;
            body = prepend ? (text ?? "") + body : body + (text ?? "");
        }

        public void AttachmentFileNameAdd(string fileName, bool hide) { attachments.Add(fileName); }

        public void SetCreateHistory(EmailCreateHistoryType type, bool createHistoryOnSend)
        {
            createHistoryType = type;
            createHistory = createHistoryOnSend;
        }

        public void SetReadReceipt(bool returnReceipt) { readReceipt = returnReceipt; }

        public void SetSubject(string text) { subject = text ?? ""; }

        /// <summary>Shows the draft for editing: here it is written to the drafts folder.</summary>
        public void OpenDraftWindow() { Save(); }

        internal void Save() { FileName = Write(Path.Combine(OutFolder, "drafts")); }

        public void Send()
        {
            if (to.Count + cc.Count + bcc.Count == 0) throw new InvalidOperationException("The message has no recipient.");
            FileName = Write(OutFolder);
            Sent = true;
        }

        /// <summary>Waits for a draft window to be closed; the stand-in has no window to wait for.</summary>
        private static void ModalDialogCheck(int messageIndex) { }

        private static string Address(string emailAddress, string displayName)
        {
            if (string.IsNullOrWhiteSpace(emailAddress)) throw new ArgumentException("An e-mail address is empty.");
            return string.IsNullOrEmpty(displayName) || displayName == emailAddress ? emailAddress : "\"" + displayName + "\" <" + emailAddress + ">";
        }

        private string Write(string folder)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + "-" + Index + ".eml");
            StringBuilder s = new StringBuilder();
            if (to.Count > 0) s.Append("To: ").Append(string.Join(", ", to)).Append("\r\n");
            if (cc.Count > 0) s.Append("Cc: ").Append(string.Join(", ", cc)).Append("\r\n");
            if (bcc.Count > 0) s.Append("Bcc: ").Append(string.Join(", ", bcc)).Append("\r\n");
            s.Append("Subject: ").Append(subject).Append("\r\n");
            s.Append("Date: ").Append(DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture)).Append("\r\n");
            s.Append("Content-Type: ").Append(mimeType == MimeType.text_html ? "text/html" : "text/plain").Append("; charset=utf-8\r\n");
            if (readReceipt) s.Append("X-Act-Read-Receipt: true\r\n");
            if (createHistory) s.Append("X-Act-Create-History: ").Append(createHistoryType).Append("\r\n");
            foreach (string a in attachments) s.Append("X-Attachment: ").Append(a).Append("\r\n");
            s.Append("\r\n").Append(body);
            File.WriteAllText(file, s.ToString(), new UTF8Encoding(false));
            return file;
        }
    }
}
