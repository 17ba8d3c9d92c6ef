// The members of IxviVex.ActClass_SMS that its 003 parts (IxviVex/ActClass_SMS*.cs) call and that no file holds.
// The framework class is kept in Context, the reply and e-mail queues in PendingReplies and PendingEmails; 003's
// SmsSender and ActClass_SMS.ActivationAndDatabaseSetup.cs read them as ac, Q and EQ (the 004 names).
using System;
using IxviVex.SMS;

namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        public ActClass2 ac { get { return Context; } set { Context = value; } }
        public ReplyQueue Q { get { return PendingReplies; } set { PendingReplies = value; } }
        public EmailQueue EQ { get { return PendingEmails; } set { PendingEmails = value; } }

        private uint ToUInt32(string value)
        {
            return Convert.ToUInt32(value);
        }

        private static object GetInstallPath(object actClass)
        {
            return ((ActClass2)actClass).installpath;
        }

        private static object GetPluginsFileName(object actClass, string fileName)
        {
            return ((ActClass2)actClass).getPluginsFileName(fileName);
        }

        private static object LoadSmsAlertSettings(string fileName)
        {
            return SMSAlerts_Settings.Load_Settings(fileName);
        }

        /// <summary>The web settings file, which GetWebSettings reads (GetWebSettingsFileName).</summary>
        private string ActDir()
        {
            return GetWebSettingsFileName();
        }
    }
}

namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        /// <summary>Sets the key of the stored passwords and activation code (the value of 004's copy of the class).</summary>
        protected ActClass_SMS()
        {
            EncryptionKey = "CHANGEME";
        }
    }
}
