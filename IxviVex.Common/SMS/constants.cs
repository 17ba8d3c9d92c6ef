// IxviVex.constants: the missing class of names that 003's ActClass_SMS (ActClass_SMS.ActivationAndDatabaseSetup.cs) reads. The activity
// type and the reply/error history type names are those that 005 (Config.aspx.cs Initialise_Database) creates.
namespace IxviVex
{
    internal static class constants
    {
        public const string ACTIVITY_TYPE_NAME = "SMS";
        public const string REPLY_HISTORY_TYPE_TEXT = "SMS Reply";
        public const string ERROR_HISTORY_TYPE_TEXT = "SMS Error";
        public const string DEFAULTTEMPLATE_FILENAME = "SMSTemplate.txt";
    }
}
