// IxviVex.Properties.Resources: the missing resource class (no .resx ships) whose texts the SMS classes read, in
// their plainest form. The vendor's own mail server (host, account, password) and the SQL texts of the reply
// look-up are not known and stay empty: replies are then forwarded through the user's own route or queued.
namespace IxviVex.Properties
{
    internal partial class Resources
    {
        internal static string cTypeIdSqlString { get { return ""; } }
        internal static string cNumberSqlString { get { return ""; } }
        internal static string cContactIdColumn { get { return "ContactID"; } }
        internal static string cReplyMessageColumn { get { return "Details"; } }
        internal static string cLocationColumn { get { return "Regarding"; } }
        internal static string cTimeOfMessageColumn { get { return "StartTime"; } }
        internal static string cMessageIdColumn { get { return "MessageID"; } }
        internal static string cFromToFoundEntriesMessage { get { return "Found the sent message '{0}' for {1}."; } }
        internal static string cGroupDelimiterString { get { return "{{"; } }
        internal static string cMessageToReceivedFrom { get { return "Message to {0} ({1}): {2}\r\nReceived {3} from {4}"; } }
        internal static string cDebugCaption { get { return "Debug"; } }
        internal static string cFoundReplyDFString { get { return "Reply e-mail goes to: "; } }
        internal static string cFoundReplyCaption { get { return "Reply found"; } }
        internal static string cEveryoneGroup { get { return "Everyone"; } }
        internal static string cEmailGroupField { get { return "E-mail"; } }
        internal static string cDontBlast { get { return "@"; } }
        internal static string cRemembersMessage { get { return "Reply from {0} at {1}:\r\n{2}"; } }
        internal static string cEmailReceivedReplyFromDateFormat { get { return "yyyy-MM-dd HH:mm"; } }
        internal static string cRemembersMessageMore { get { return "{0}\r\n\r\nIn answer to the SMS sent {1} to {2} ({3}):\r\n{4}"; } }
        internal static string cTextMessageOrigSentDateSpan { get { return " at "; } }
        internal static string cEmailSubjectPrefix { get { return "SMS reply #"; } }
        internal static string cEmailMessageIdSpan { get { return " from "; } }
        internal static string cEmailSubjectBodyToMessage { get { return "Subject: {0}\r\n{1}\r\nTo: {2}"; } }
        internal static string cRemembersMessageHtm { get { return "<a href=\"mailto:{0}\">{1}</a><br/>{2}"; } }
        internal static string cEncodedMailPassword { get { return ""; } }
        internal static string cAutoEmail { get { return ""; } }
        internal static string cTextResponseToVerbage { get { return ""; } }
        internal static string cEmailAttachmentName { get { return ""; } }
        internal static string cError { get { return "Error: "; } }
        internal static string cErrorMoreInfoPromptButton { get { return "\r\n\r\n"; } }
        internal static string cErrorInnerExceptionSpan { get { return " / "; } }
        internal static string cDontSendToNotAllowedMessage { get { return "Replies are not e-mailed for "; } }
        internal static string cTextMessageError { get { return "SMS reply"; } }
        internal static string cErrorDetailsSpan { get { return "\r\n"; } }
        internal static string cErrorEmailingReply { get { return "Error e-mailing the reply: "; } }
    }
}
