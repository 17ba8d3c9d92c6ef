/*
 * Holds the SMS alert configuration and saves it to and loads it from an XML file: database
 * connection details, a list of per-alert settings, a scheduled task's name, frequency, start and
 * end times and weekday flags, and a debug flag. Load_Settings turns a file back into an instance
 * with XmlSerializer, and save_Settings writes an instance out, creating its folder first. Both
 * depend on the public parameterless constructor and the public read/write properties, because
 * XmlSerializer only writes and restores public members.
 */
#region Imports

using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;

#endregion

namespace IxviVex.SMS
{
    /// <summary>SMS alert settings</summary>
    public class SMSAlerts_Settings
    {
        private string _Act_DatabaseName;
        public string Act_DatabaseName
        {
            get { return _Act_DatabaseName; }
            set { _Act_DatabaseName = value; }
        }

        private string _Act_DatabaseHost;
        public string Act_DatabaseHost
        {
            get { return _Act_DatabaseHost; }
            set { _Act_DatabaseHost = value; }
        }

        private string _Act_Username;
        public string Act_Username
        {
            get { return _Act_Username; }
            set { _Act_Username = value; }
        }

        private string _Act_Password;
        public string Act_Password
        {
            get { return _Act_Password; }
            set { _Act_Password = value; }
        }

        /// <summary>
        /// Stays null until it is assigned or filled from XML, because the constructor does not
        /// create a list, so callers must check it before iterating.
        /// </summary>
        private List<Alert_Settings> _Alerts;
        public List<Alert_Settings> Alerts
        {
            get { return _Alerts; }
            set { _Alerts = value; }
        }

        private string _Task_Name;
        public string Task_Name
        {
            get { return _Task_Name; }
            set { _Task_Name = value; }
        }

        private int _Task_Frequency;
        public int Task_Frequency
        {
            get { return _Task_Frequency; }
            set { _Task_Frequency = value; }
        }

        /// <summary>
        /// Start and end times are kept as plain strings, and nothing here checks their format.
        /// </summary>
        private string _Task_StartTime;
        public string Task_StartTime
        {
            get { return _Task_StartTime; }
            set { _Task_StartTime = value; }
        }

        private string _Task_EndTime;
        public string Task_EndTime
        {
            get { return _Task_EndTime; }
            set { _Task_EndTime = value; }
        }

        /// <summary>
        /// The weekday flags default to false, so a new instance has no days selected until they
        /// are set.
        /// </summary>
        private bool _Task_Monday;
        public bool Task_Monday
        {
            get { return _Task_Monday; }
            set { _Task_Monday = value; }
        }

        private bool _Task_Tuesday;
        public bool Task_Tuesday
        {
            get { return _Task_Tuesday; }
            set { _Task_Tuesday = value; }
        }

        private bool _Task_Wednesday;
        public bool Task_Wednesday
        {
            get { return _Task_Wednesday; }
            set { _Task_Wednesday = value; }
        }

        private bool _Task_Thursday;
        public bool Task_Thursday
        {
            get { return _Task_Thursday; }
            set { _Task_Thursday = value; }
        }

        private bool _Task_Friday;
        public bool Task_Friday
        {
            get { return _Task_Friday; }
            set { _Task_Friday = value; }
        }

        private bool _Task_Saturday;
        public bool Task_Saturday
        {
            get { return _Task_Saturday; }
            set { _Task_Saturday = value; }
        }

        private bool _Task_Sunday;
        public bool Task_Sunday
        {
            get { return _Task_Sunday; }
            set { _Task_Sunday = value; }
        }

        private bool _DebugMode;
        public bool DebugMode
        {
            get { return _DebugMode; }
            set { _DebugMode = value; }
        }

        /// <summary>
        /// Loads SMS alerts settings
        /// </summary>
        /// <param name="FILENAME">The file to read the settings from</param>
        /// <returns>SMSAlerts_Settings</returns>
        public static SMSAlerts_Settings Load_Settings(string FILENAME)
        {
            // Stays null when the file does not exist or reading fails, so callers get null in
            // both cases and cannot tell them apart.
            SMSAlerts_Settings Settings = null;
            if (File.Exists(FILENAME))
            {
                try
                {
                    XmlSerializer Serializer = new XmlSerializer(typeof(SMSAlerts_Settings));
                    // The using block disposes the stream even when Deserialize throws, so a
                    // failed load does not leave the file locked.
                    using (Stream Reader = new FileStream(FILENAME, FileMode.Open, FileAccess.Read))
                    {
                        Settings = (SMSAlerts_Settings)Serializer.Deserialize(Reader);
                        return Settings;
                    }
                }
                catch (Exception Err)
                {
                    // Shows the error only in an interactive session, such as a desktop run, so an
                    // unattended process does not wait on a dialog. In every case the method
                    // returns null.
                    if (Environment.UserInteractive)
                    {
                        MessageBox.Show(Err.Message, "Load SMS alerts settings error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Settings = null;
                }
            }
            return Settings;
        }

        /// <summary>
        /// Saves SMS alerts settings
        /// </summary>
        /// <param name="SETTINGS">The current settings to save</param>
        /// <param name="FILENAME">The location to save the file</param>
        public static void save_Settings(SMSAlerts_Settings SETTINGS, string FILENAME)
        {
            //Checks/Creates the directory
            string Directory = Path.GetDirectoryName(FILENAME);
            // CreateDirectory also creates any missing parent folders along the path.
            if (!System.IO.Directory.Exists(Directory)) { System.IO.Directory.CreateDirectory(Directory); }
            // Saves the settings
            System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer(SETTINGS.GetType());
            // OpenOrCreate keeps the old contents of an existing file.
            System.IO.FileStream file = new System.IO.FileStream(FILENAME, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            // Truncating first matters because OpenOrCreate keeps the old file. For example, if
            // the old file is 900 bytes and the new XML is 700, the last 200 old bytes would
            // otherwise remain after the new root element and break the next load.
            file.SetLength(0);
            file.Flush();
            writer.Serialize(file, SETTINGS);
            file.Flush();
            file.Close();
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build the object before it
        /// sets each property. Until then the fields keep their defaults: null strings and list,
        /// zero frequency and false flags.
        /// </summary>
        public SMSAlerts_Settings()
        {
        }
    }
}
