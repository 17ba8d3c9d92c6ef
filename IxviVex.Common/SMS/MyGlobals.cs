// IxviVex.MyGlobals: the missing names of the nodes and attributes of the SMS settings file that
// ActClass_SMS.LoadSettings (003 ActClass_SMS_Settings.cs) reads; they are the names that its writer,
// ActClass_SMS.writeXmlConfiguration (003 ActClass_SMS.XmlConfiguration.cs), writes. The root name of older files is not known.
namespace IxviVex
{
    internal static class MyGlobals
    {
        public const string default_Settings_FileRootNodeName = "Settings";
        public const string default_Settings_FileRootNodeName_v78 = "Settings";
        public const string default_Settings_AttributeName_DebugMode = "DebugMode";
        public const string default_Settings_AttributeName_ReplyLogging = "ReplyLogging";
        public const string default_Settings_NodeName_Username1 = "Username";
        public const string default_Settings_NodeName_Password1 = "Password";
        public const string default_Settings_NodeName_Activation = "Activation_Code";
        public const string default_Settings_NodeName_OleDB = "Ole";
        public const string default_Settings_NodeName_OleDB_Password = "Ole_Password";
        public const string default_Settings_NodeName_OleDB_Database = "Ole_Database";
        public const string default_Settings_NodeName_LogOnly = "LogOnly";
        public const string default_Settings_NodeName_AutoCheck4Replies = "Site";
        public const string default_Settings_NodeName_AutoCheck4Replies_WaitMinutes = "Check4RepliesWaitMinutes";
        public const string default_Settings_NodeName_Templates = "Activity";
        public const string default_Settings_NodeName_Templates_Default = "DefaultActivityTemplate";
        public const string default_Settings_NodeName_DefaultTemplate = "DefaultTemplate";
        public const string default_Settings_NodeName_MaximumMessages_PerSend = "MaximumMessages_PerSend";
        public const string default_Settings_NodeName_Trial = "Trial";
        public const string default_Settings_NodeName_Trial_inTrial = "InTrial";
        public const string default_Settings_NodeName_Trial_Token = "Token";
        public const string default_Settings_NodeName_Trial_Email = "Email";
        public const string default_Settings_NodeName_Trial_Server = "Location";
        public const string default_Settings_NodeName_ReplyEmails = "Sender";
        public const string default_Settings_NodeName_ReplyEmails_Server = "Email_Server";
        public const string default_Settings_NodeName_ReplyEmails_Port = "Email_Port";
        public const string default_Settings_NodeName_ReplyEmails_Username = "Email_Username";
        public const string default_Settings_NodeName_ReplyEmails_Password = "Email_Password";
        public const string default_Settings_NodeName_ReplyEmails_EmailViaOutlook = "EmailViaOutlook";
        public const string default_Settings_NodeName_ReplyEmails_EmailViaSMTP = "EmailViaSMTP";
        public const string default_Settings_NodeName_ReplyEmails_EmailReplies = "EmailReplies";
        public const string default_Settings_NodeName_ReplyEmails_EmailViaSMTP_SSL = "Email_SSL";
        public const string default_Settings_NodeName_ReplyEmails_EmailViaSMTP_TLS = "Email_TLS";
        public const string default_Settings_NodeName_ReplyEmails_EmailViaIxviVex = "EmailViaIxviVex";
        public const string default_Settings_NodeName_ReplyEmails_IncludeOriginalTextInReply = "IncludeOriginalTextInReply";
        public const string default_Settings_NodeName_Proxy = "Proxy";
        public const string default_Settings_NodeName_Proxy_DefaultProxySettings = "DefaultProxySettings";
        public const string default_Settings_NodeName_Proxy_Server = "Proxy_Server";
        public const string default_Settings_NodeName_Proxy_Port = "Proxy_Port";
        public const string default_Settings_NodeName_Proxy_Username = "Proxy_Username";
        public const string default_Settings_NodeName_Proxy_Password = "Proxy_Password";
        public const string default_Settings_NodeName_Proxy_Domain = "Proxy_Domain";
        public const string default_Settings_NodeName_Numbers = "Activation";
        public const string default_Settings_NodeName_Numbers_DefaultCountry = "DefaultCountry";
        public const string default_Settings_NodeName_Numbers_CountryName = "DefaultCountry_Name";
        public const string default_Settings_NodeName_Numbers_IncludeCountryCode = "IncludeCountryCode";
        public const string defaultFailed_XMLSettings_LoadFile_Text = "Could not load the settings file '{0}': {1}";
    }
}
