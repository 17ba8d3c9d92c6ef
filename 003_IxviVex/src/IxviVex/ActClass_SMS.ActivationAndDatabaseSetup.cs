/*
 * Handles plugin activation checks, one-time database setup and phone number preparation for
 * sending SMS through the Act framework. CheckActivation decodes the stored activation code with
 * EncDec and EncryptionKey and records the result in the settings object. InitialiseDatabase and
 * createHistoryTypes make sure the SMS activity type and its Sent, Reply and Alert history types
 * exist, and copy template text files next to the database. exisit_HistoryTypes reloads the shared
 * atSMS, htSent, htReply, htAlert and htError fields that the other methods use. formatPhoneNumber
 * turns a PhoneNumber from readPhoneNumber into a digits-only string, with or without the country
 * code.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using Act.Framework;


using System.Windows.Forms;

using Newtonsoft.Json;

using System.Globalization;

using DevComponents.DotNetBar;




using Act.Framework.Histories;
using Act.Framework.MutableEntities;
using Act.Framework.Activities;
using Act.Framework.Phones;

namespace IxviVex
{
	public abstract partial class ActClass_SMS
	{
        /// <summary>
        /// Returns null or an empty input unchanged without decoding it. Any other input is decoded
        /// with the shared EncryptionKey, and a non-empty result is trimmed so stray whitespace
        /// cannot break the equality test in CheckActivation.
        /// </summary>
        private string DecodeActivationCode(string PackedCode)
        {
            string ActCode = null;

            if (string.IsNullOrEmpty(PackedCode))
            {
                ActCode = PackedCode;
            }
            else
            {
                string unpackedCode = EncDec.decodeString(PackedCode, EncryptionKey);

                if (!string.IsNullOrEmpty(unpackedCode))
                {
                    unpackedCode = unpackedCode.Trim();
                }
                ActCode = unpackedCode; 
            }

            return ActCode; 
        }


        //This method DECODES the PACKED input string 'pp'
        private string DecryptUsername(string pp)
        {
            string decodedValue = (string)EncDec.decodeString(pp, EncryptionKey);
            return decodedValue;
        }


        /// <summary>
        /// Returns false when pSettings is null, when decoding throws, or when the settings are not
        /// marked as activated. Is_Activated is only rewritten when both Username and
        /// Activation_Code are non-empty, so otherwise the value already in the settings decides
        /// the result.
        /// </summary>
        private bool CheckActivation(ref PrinoLio_Settings pSettings)
        {
            bool returnVal = false;

            try
            {
                // Null settings mean the database has no containers to read them from, so an
                // interactive user gets a setup hint before the method returns false.
                if ((pSettings == null))
                {
                    // Message boxes are only shown when a user is present, so the method can run
                    // unattended without blocking.
                    if (Environment.UserInteractive)
                    {
                        MessageBox.Show("Cannot initialise PrinoLio!"
                                         + Environment.NewLine + Environment.NewLine
                                         + "Please check that the Act! database contains suitable containers first." + Environment.NewLine
                                         + "If this is a new Act! database, any non-PrinoLio! container must be added " + Environment.NewLine
                                         + " before this manager can be initialized.", "SMS for Act!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    return false;
                }

                bool stringHasLen = !string.IsNullOrEmpty(pSettings.Username)
                                    && !string.IsNullOrEmpty(pSettings.Activation_Code);

                if (stringHasLen)
                {
                    string encoded_value_str = DecodeActivationCode(pSettings.Activation_Code);
                    string artificialPackedCode = DecryptUsername(pSettings.Username);

                    if (pSettings.DebugMode && Environment.UserInteractive)
                    {
                        MessageBox.Show(string.Format("Username REG: {0}" + Environment.NewLine + "Activation REG: {1}", pSettings.Username, encoded_value_str),
                            "SMS for Act!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    // Activation holds only when the decoded activation code matches the Username
                    // value held in the settings, character for character and case-sensitively.
                    pSettings.Is_Activated = encoded_value_str == pSettings.Username;
                }
                if (pSettings.DebugMode == true)
                {
                    bool interactive = Environment.UserInteractive;

                    if (interactive == true && !pSettings.Is_Activated)
                    {
                        MessageBox.Show("PrinoLio! is not activated", "SMS for Act!");
                    }

                }

                bool num = pSettings.Is_Activated;
                returnVal = num;

            }
            catch (Exception ex)
            {
                // Any exception, including one from decoding, counts as not activated, and
                // interactive users see its message and stack trace.
                bool flag = Environment.UserInteractive;
                if (flag)
                {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "SMS for Act!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                returnVal = false;
            }
            return returnVal;
        }


        /// <summary>
        /// Besides returning the check result, this refreshes the shared activity type and history
        /// type fields as a side effect.
        /// </summary>
        public bool isInitialised()
        {
           bool returnVal = exisit_HistoryTypes();
           return returnVal;
        }

        /// <summary>
        /// The three out values start as empty strings and false, so callers receive them even when
        /// the template folder is missing or copying fails.
        /// </summary>
        public bool InitialiseDatabase(out string DEFAULTTEMPLATE_FILENAME, out string ACTIVITY_FILENAME, out bool USEACTIVITYTYPE_TEMPLATES)
        {
            DEFAULTTEMPLATE_FILENAME = "";
            ACTIVITY_FILENAME = "";

            USEACTIVITYTYPE_TEMPLATES = false;

            // True here means the history types were missing, so they are created before any
            // templates are copied.
            bool createdHistories = !exisit_HistoryTypes();

            if (createdHistories == true)
            {
                createHistoryTypes();
            } 

            try
            {
               
                bool exists = System.IO.Directory.Exists(
                ac.PluginsFolder + @"\activitytype_txtfiles\");

                if (exists)
                {


                    DirectoryInfo dirInfo = new DirectoryInfo(ac.PluginsFolder
                                            + @"\activitytype_txtfiles\");
                    FileInfo[] filesInDirectory = dirInfo.GetFiles("*.txt", SearchOption.TopDirectoryOnly);

                    // Each .txt file is copied once to the path that getTemplateFileName gives for
                    // its name. A copy that already exists is never overwritten, but it is still
                    // reported through the out values.
                    foreach (FileInfo fileInfo in filesInDirectory)
                    {
                        if (System.IO.File.Exists(fileInfo.FullName))
                        {
                            string dbTextFile = ac.getTemplateFileName(fileInfo.Name);
                            if (System.IO.File.Exists(dbTextFile) == false)
                            {
                            
                                System.IO.File.Copy(fileInfo.FullName, dbTextFile);

                            }

                            // The default template file and the activity type file each fill their
                            // own out value. Any other .txt file only switches on
                            // per-activity-type templates.
                            if (fileInfo.Name == constants.DEFAULTTEMPLATE_FILENAME)
                            {
                                DEFAULTTEMPLATE_FILENAME = dbTextFile;
                            }
                            else
                            {
                                if ((fileInfo.Name == "SMSActivityType.txt"))
                                {
                                    ACTIVITY_FILENAME = dbTextFile;
                                }
                                else
                                {
                                    USEACTIVITYTYPE_TEMPLATES = true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            // The result depends only on whether the history types exist after setup, not on
            // whether template copying worked.
            bool test1 = exisit_HistoryTypes();


            return test1;
        }


        /// <summary>
        /// The culture's LCID must map to a specific region. RegionInfo throws ArgumentException
        /// for a neutral culture, and that exception reaches the caller.
        /// </summary>
        public string GetDefaultCountryName()
        {
            CultureInfo curLang = ActClass2.getSystemRegionalSettings();

            RegionInfo RegInfo = new RegionInfo(curLang.LCID);
            return RegInfo.DisplayName;
        }

        /// <summary>
        /// Reloads atSMS and the history type fields on every call, so later sends use the current
        /// database objects. It returns false when the activity type is absent.
        /// </summary>
        public bool exisit_HistoryTypes()
        {
            atSMS = ac.Activities.get_ActivityType(constants.ACTIVITY_TYPE_NAME);
        
            if (atSMS != null)
            {
                htSent = ac.Histories.get_HistoryType(atSMS,"Sent SMS");
                htReply = ac.Histories.get_HistoryType(atSMS, constants.REPLY_HISTORY_TYPE_TEXT);
                htAlert = ac.Histories.get_HistoryType(atSMS, "SMS Alert");
                // A missing error history type is tolerated and does not affect the result below.
                try
                {
                    htError = ac.Histories.get_HistoryType(atSMS, constants.ERROR_HISTORY_TYPE_TEXT);
                }
                catch 
                { 
                
                }

                if (Settings.DebugMode && Environment.UserInteractive)
                {
                    if ((object)htSent == null)
                    {
                        MessageBox.Show("The 'Sent SMS' Send History Type is not present" + Environment.NewLine + "in the imported SMS Activity Type (SMSActivity.txt)",
                            "PrinoLio!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                if (Settings.DebugMode && Environment.UserInteractive)
                {
                    if (htReply == null)
                    {
                        MessageBox.Show("The 'Reply from' Reply History is not present" + Environment.NewLine + "in the imported SMS Activity Type (SMSActivity.txt)",
                            "PrinoLio!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                if (Settings.DebugMode && Environment.UserInteractive)
                {
                    if (htAlert == null)
                    {
                        MessageBox.Show("The 'SMS Alert' SMS Alert History Type is not present" + Environment.NewLine + "in the imported SMS Activity Type (SMSActivity.txt)",
                            "PrinoLio!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                // Only the Sent, Reply and Alert types are required, and htError is ignored here.
                return htSent != null && htReply != null && htAlert != null;
            }

            return false; 
        }


        /// <summary>
        /// Creates the SMS activity type if needed, then adds only the history types that are
        /// missing and keeps every existing one.
        /// </summary>
        public void createHistoryTypes()
        {
            //This method will run if the History Types are missing 

            atSMS = ac.Activities.get_ActivityType(constants.ACTIVITY_TYPE_NAME);

            if ((object)atSMS == null)
            {
                // The activity type is looked up again after creation, because only the name is
                // passed back to this code.
                ac.Activities.new_CustomActivityType(constants.ACTIVITY_TYPE_NAME, new string[]{
                                                                            "PrinoLio! Activity", 
                                                                            "NordaTor! SMS Messages",
                                                                            "SMS for Act! Text Messages"
                                                                          });
                atSMS = ac.Activities.get_ActivityType(constants.ACTIVITY_TYPE_NAME);
            }

            if(atSMS != null)
            {
                htSent = (Act.Framework.Histories.HistoryType)ac.Histories.get_HistoryType(atSMS, "Sent SMS");
                htReply = (Act.Framework.Histories.HistoryType)ac.Histories.get_HistoryType(atSMS, constants.REPLY_HISTORY_TYPE_TEXT);
                htAlert = (Act.Framework.Histories.HistoryType)ac.Histories.get_HistoryType(atSMS, "SMS Alert");

                BareCustomHistoryType[] bchts;

                bool bAddErrorsToActiveHts = false;
                bool bAddErrorsToOptionalHts = false; 

                // The number of missing types sets how many slots are added after the existing
                // history types. For example, 4 existing types and a missing Alert type give an
                // array of 5.
                int additional = 0;
                if (htSent == null) additional++;
                if (htReply == null) additional++;
                if (htAlert == null) additional++;

                // Every existing history type is copied into the array, because the update below
                // is passed the complete list for the activity type.
                Act.Framework.Histories.HistoryType[] hts_e = ac.actfwk.Histories.GetHistoryTypes(atSMS, false, true);

                bchts = new BareCustomHistoryType[hts_e.Length + additional];
                int i = 0;
                for (i = 0; i < hts_e.Length; i++)
                {
                    bchts[i] = new BareCustomHistoryType(hts_e[i]);
                    // These flags record whether any existing type already uses NoClear or
                    // DailyClear, and they pick the clear type for the new entries.
                    if (hts_e[i].ClearType == Act.Framework.Histories.HistoryClearType.NoClear) bAddErrorsToActiveHts = true;
                    else if (hts_e[i].ClearType == Act.Framework.Histories.HistoryClearType.DailyClear) bAddErrorsToOptionalHts = true;
                }

                if (htSent == null)
                {
                    // Sent SMS gets NoClear unless an existing type already uses NoClear, in which
                    // case it gets the enum default. For example, if the existing types include
                    // one NoClear type and no DailyClear type, a missing Sent type gets the
                    // default and a missing Reply type gets DailyClear.
                    Act.Framework.Histories.HistoryClearType clear2 = bAddErrorsToActiveHts ? default(HistoryClearType) : HistoryClearType.NoClear;

                    // i continues from the end of the copy loop, so the new types fill the extra
                    // slots in the order Sent, Reply, Alert.
                    bchts[i++] = new BareCustomHistoryType("Sent SMS",
                        "SMS has been sent to", clear2, false);
                }

                if (htReply == null)
                {
                    Act.Framework.Histories.HistoryClearType clear = bAddErrorsToOptionalHts ? default(HistoryClearType) : HistoryClearType.DailyClear;
                    bchts[i++] = new BareCustomHistoryType(constants.REPLY_HISTORY_TYPE_TEXT,
                        "Received a reply from an SMS sent to", clear, false);
                }

                if (htAlert == null)
                {
                    Act.Framework.Histories.HistoryClearType clearalert = bAddErrorsToOptionalHts ? default(HistoryClearType) : HistoryClearType.DailyClear;

                    bchts[i++] = new BareCustomHistoryType("SMS Alert",
                        "SMS Alert", clearalert, false);
                }

                //History types may have got deleted 
                if (htSent == null || htReply == null || htAlert == null)
                {
                    // The update runs only when at least one type was missing, which leaves a
                    // complete database unchanged.
                    ac.actfwk.Activities.UpdateCustomActivityType(atSMS, true, bchts);
                }
            }
        }


        // 
        // Formats the number as a valid phone number that can be passed to the SMS. 
        //

        public string formatPhoneNumber(Act.Framework.Phones.PhoneNumber _PhoneNumberObj, int? _DefaultCountryCode, bool _IncludeCountryCode)
        {
            // Returns digits only. A null phone object or an empty raw and formatted number throws
            // instead of returning an empty string.
            string ret = ""; 
            
            if (_PhoneNumberObj != null)
            {
                // Act Framework's PhoneNumber object seems to loose the international code when 
                // saving it via code (but not via the UI, but then silently dialling a number 
                // it internally uses the code it has stored), so best to take a raw phone number
                // and use that instead.
                string formatted_mobile = _PhoneNumberObj.RawNumber;

                if (string.IsNullOrEmpty(formatted_mobile))
                {
                    formatted_mobile = _PhoneNumberObj.FormattedNumber;
                }

                if (string.IsNullOrEmpty(formatted_mobile) && string.IsNullOrEmpty(_PhoneNumberObj.RawNumber))
                {
                    throw new Exception("This number could not be sent to, because the number is not capable of receiving SMS. If this is a land-line, please select a different phone number");
                }



                if (string.IsNullOrEmpty(formatted_mobile))
                {

                    // No phone number record available
                    throw new Exception(
                        "Could not retrieve a valid phone number. " + Environment.NewLine + Environment.NewLine +
                        "Please this number is an accepted SMS mobile number." + Environment.NewLine + Environment.NewLine +
                        "This help file describes what to do if PrinoLio! does not work as expected" + Environment.NewLine + Environment.NewLine +
                        "http://help.example/help/Act_E-mail_SMS_text_messages/troubleshooting_sms_text_messages.htm");

                }


                ret = "";
                // Every non-digit is dropped, so "+44 (0)7700-900123" becomes "4407700900123".
                foreach (char c in formatted_mobile)
                {
                    if (char.IsDigit(c))
                    {
                        ret += c.ToString();
                    }
                }


                // A CountryCode of 0 falls back to _DefaultCountryCode when one is given.
                // Otherwise code stays 0 and is compared as the text "0".
                int code = _PhoneNumberObj.CountryCode;
                if (code == 0 && _DefaultCountryCode != null)
                    code = (int)_DefaultCountryCode;

                if (_IncludeCountryCode)
                {
                    // The check is textual, so any number whose digits already start with the code
                    // is left as is. For example, with code 44, "07700900123" loses its leading 0
                    // and becomes "447700900123". With code 0, a number starting with 0 counts as
                    // already prefixed.
                    if (!string.IsNullOrEmpty(ret) && !ret.StartsWith(code.ToString()))
                    {
                        // Number doesn't have the country code in front of it apparently

                        // Also remove leading 0 if it is present
                        if (ret.StartsWith("0") && ret.Length > 1)
                        {
                            ret = ret.Substring(1);
                        }
                        ret = code.ToString() + ret;
                    }
                }
                else
                {
                    // The national form strips the code prefix only if digits remain after it,
                    // then makes sure there is a leading 0. For example, with code 44,
                    // "447700900123" becomes "7700900123" and then "07700900123".
                    if (!string.IsNullOrEmpty(ret) && ret.StartsWith(code.ToString()) && ret.Length > code.ToString().Length)
                    {
                        ret = ret.Substring(code.ToString().Length);
                    }
                    if (!string.IsNullOrEmpty(ret) && ret[0] != '0')
                    {
                        ret = ("0" + ret);
                    }
                }
            }
            else
            {
                throw new Exception("The Contact or Group does not have a phone number stored, therefore " +
                                   "this SMS cannot be sent to the person. Please select another phone number");
            }

            return ret;
        }


        /// <summary>
        /// Resolves the field by name, then asks the phone manager for the descriptor keyed
        /// "Table.Column" and reads the record's value. The result is null when the stored value is
        /// not a PhoneNumber.
        /// </summary>
        protected PhoneNumber readPhoneNumber(MutableEntity _ACTRecord, string _MobilePhoneFieldName)
        {
            MutableEntityFieldDescriptor entityColumn = ac.MutableEntities.getFieldDescriptor(_ACTRecord, _MobilePhoneFieldName);

            PhoneNumberFieldDescriptor phoneColumnDesc = this.ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(
                        string.Format("{0}.{1}", entityColumn.TableName, entityColumn.ColumnName));
        
            PhoneNumber phoneNumber = phoneColumnDesc.GetValue(_ACTRecord) as PhoneNumber;
            return phoneNumber;
        }

        
        /// <summary>
        /// Works like the overload that takes a field name, but uses a descriptor the caller
        /// already has, so the field name lookup is skipped.
        /// </summary>
        protected PhoneNumber readPhoneNumber(MutableEntity _ACTRecord, MutableEntityFieldDescriptor _MobilePhoneFieldDescriptor)
            
        {
            PhoneNumberFieldDescriptor phoneColumnDesc = this.ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(
             string.Format("{0}.{1}", _MobilePhoneFieldDescriptor.TableName, _MobilePhoneFieldDescriptor.ColumnName));
            
                          

            PhoneNumber phoneNumber = phoneColumnDesc.GetValue(_ACTRecord) as PhoneNumber;
            return phoneNumber;
        }
	}
}
