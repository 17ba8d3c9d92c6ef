// Stand-in for Outlook (Microsoft.Office.Interop.Outlook), with the members that 001's MailComposer calls.
// There is no Outlook here: `new Application()` is the whole of it. A mail that is sent is written as an .eml
// file (headers To, Cc, Bcc, Reply-To, Subject, one X-Attachment header per attachment path, then the HTML
// body) to the folder OUTLOOK_OUTBOX (default: %TEMP%/OutlookOutbox); Display() writes it to OUTLOOK_DRAFTS
// (default: %TEMP%/OutlookDrafts). The mail accounts are the addresses in OUTLOOK_ACCOUNTS, separated by ';'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem }
    public enum OlAttachmentType { olByValue, olEmbeddeditem }

    public partial class Application
    {
        public Application() { Session = new NameSpace(); }

        public NameSpace Session { get; private set; }

        /// <summary>The one namespace, whatever its name ("MAPI").</summary>
        public NameSpace GetNamespace(string Type) { return Session; }

        public MailItem CreateItem(OlItemType ItemType) { return new MailItem(this); }
    }

    public partial class NameSpace
    {
        internal NameSpace()
        {
            string list = Environment.GetEnvironmentVariable("OUTLOOK_ACCOUNTS") ?? "";
            Accounts = new Accounts(list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => new Account(a.Trim())).ToList());
        }

        public Accounts Accounts { get; private set; }

        /// <summary>The default profile is always logged on here.</summary>
        public void Logon(object Profile, object Password, object ShowDialog, object NewSession) { }
    }

    public partial class Accounts : IEnumerable
    {
        readonly List<Account> items;
        internal Accounts(List<Account> items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public partial class Account
    {
        internal Account(string smtpAddress) { SmtpAddress = smtpAddress; }
        public string SmtpAddress { get; private set; }
    }

    public partial class Recipients
    {
        internal readonly List<string> Names = new List<string>();

        public void Add(string Name) { Names.Add(Name); }
    }

    public partial class MailItem
    {
        bool sent;

        internal MailItem(Application application) { Application = application; }

        public Application Application { get; private set; }
        public string Subject { get; set; }
        public string HTMLBody { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public Account SendUsingAccount { get; set; }
        public string SentOnBehalfOfName { get; set; }
        internal Recipients Recipients { get; } = new Recipients();
        public Recipients ReplyRecipients { get; } = new Recipients();
        public Attachments Attachments { get; } = new Attachments();

        /// <summary>The To line: To and the recipients added one by one.</summary>
        string ToLine { get { return string.Join("; ", new[] { To }.Concat(Recipients.Names).Where(a => !string.IsNullOrWhiteSpace(a))); } }

        /// <summary>Writes the mail to the out folder; it needs at least one recipient and can be sent once.</summary>
        public void Send()
        {
            if (sent) throw new COMException("The item has been moved or deleted.");
            if (ToLine.Length == 0 && string.IsNullOrWhiteSpace(CC) && string.IsNullOrWhiteSpace(BCC))
                throw new COMException("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            Write("OUTLOOK_OUTBOX", "OutlookOutbox");
            sent = true;
        }

        /// <summary>Shows the mail for the user to finish: here, writes it to the drafts folder.</summary>
        public void Display(object Modal) { Write("OUTLOOK_DRAFTS", "OutlookDrafts"); }

        void Write(string variable, string defaultFolder)
        {
            string folder = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), defaultFolder);
            Directory.CreateDirectory(folder);
            var sb = new StringBuilder();
            Action<string, string> header = (name, value) => { if (!string.IsNullOrWhiteSpace(value)) sb.Append(name).Append(": ").Append(value).Append("\r\n"); };
            header("From", SendUsingAccount != null ? SendUsingAccount.SmtpAddress : null);
            header("Sender", SentOnBehalfOfName);
            header("To", ToLine);
            header("Cc", CC);
            header("Bcc", BCC);
            header("Reply-To", string.Join("; ", ReplyRecipients.Names));
            header("Subject", Subject);
            header("Date", DateTime.Now.ToString("r"));
            foreach (Attachment a in Attachments.items)
                header("X-Attachment", a.Path + "; name=\"" + a.DisplayName + "\"; type=" + a.Type +
                    string.Concat(a.PropertyAccessor.Values.Select(kv => "; property=\"" + kv.Key + "\" value=\"" + kv.Value + "\"")));
            sb.Append("MIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\n\r\n").Append(HTMLBody ?? "");
            string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".eml";
            File.WriteAllText(Path.Combine(folder, name), sb.ToString(), new UTF8Encoding(false));
        }
    }

    public partial class Attachments
    {
        internal readonly List<Attachment> items = new List<Attachment>();

        /// <summary>Attaches the file Source (it must exist); Type, Position and DisplayName may be missing.</summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            string path = Path.GetFullPath((string)Source);
            if (!File.Exists(path)) throw new COMException("Cannot find this file. Verify the path and file name are correct: " + path);
            var a = new Attachment
            {
                Path = path,
                Type = Type is OlAttachmentType ? (OlAttachmentType)Type : OlAttachmentType.olByValue,
                DisplayName = DisplayName as string ?? System.IO.Path.GetFileName(path),
            };
            items.Add(a);
            return a;
        }
    }

    public partial class Attachment
    {
        internal string Path, DisplayName;
        internal OlAttachmentType Type;
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
    }

    /// <summary>The named properties set on an attachment (such as its content id), written with it.</summary>
    public partial class PropertyAccessor
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void SetProperty(string SchemaName, object Value) { Values[SchemaName] = Value; }
    }
}
