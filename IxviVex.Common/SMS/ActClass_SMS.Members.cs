// The members of IxviVex.ActClass_SMS that its 003 parts (IxviVex/ActClass_SMS*.cs) call and that no file holds.
// The framework class is kept in Context; 003's SmsSender and ActClass_SMS.3.cs read it as ac (the 004 name).
using System;
using IxviVex.SMS;

namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        public ActClass2 ac { get { return Context; } set { Context = value; } }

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
