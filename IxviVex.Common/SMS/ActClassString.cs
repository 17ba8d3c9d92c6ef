// IxviVex.ActClassString and IxviVex.ActClassSQL: the missing texts that ActClass_SMS.getSentHistory (003
// ActClass_SMS.SentHistoryLookup.cs) uses to find the sent SMS that a reply answers. The history look-ups match the regarding
// text that Format_HistoryRegarding writes ("SMS #<id> to <number> ..."). The SQL texts are not known: with no
// SQL text the SQL look-up (used only when SQLConnectionStr is set) finds nothing.
namespace IxviVex
{
    internal static class ActClassString
    {
        public const string Fmt_Contact_Name = "{0}";
        public const string Fmt_Contact_Company = "{0}";
        public const string Fmt_Contact_Name_Company = "{0} ({1})";
        public const string UnformattedPhoneNumberStartCharacters = "+";
        public const string ToPhone_From_Reply_Subject_Confirmation_Text = "";
        public const string ACT_version_Major_Minor = "Act! version {0}.{1}";
        public const string Equals_Operation = "Like";
        public const string GetHistories = "GetHistories";
        public const string Call_to_GetHistories_library = "Calling GetHistories";
        public const string FMT_MessageID = "SMS #{0} %";
        public const string FMT_MessageID_with_PercentageSignsOnEachSide = "%SMS #{0} %";
        public const string Fmt_PercentageSign_Msg = "%{0}%";
        public const string SQL_getSentHistory_from_MessageID = "";
        public const string SQL_getSentHistory_from_MessageID_Local = "";
        public const string SQL_getSentHistory_from_Phone_Number_Only = "";
        public const string getSentHistory_Base_SQL = "";
    }

    internal static class ActClassSQL
    {
        public const string HISTORYTYPE_SMS = "Sent SMS";
        public const string HISTORYTYPE_CALLS = "Call Completed";
    }
}
