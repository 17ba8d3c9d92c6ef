/*
 * Drains two pending queues, one of SMS replies and one of reply emails, and builds a text log of
 * the run. Each item is recorded or sent, and items that fail are added back to the same queue so
 * a later call retries them. Both drains read the queue and clear the live list before looping, so
 * afterwards the live list holds only the items re-added during that run. The other methods find a
 * reply-to email address (from settings, a file under the user's ApplicationData folder or the
 * current user's contact record), pick an activity template file, cache country phone codes in a
 * CSV file, read opt-out flags from contact fields and load web settings from a per-database,
 * per-user XML file.
 */
using Act.Framework;
using Act.Shared.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        /// <summary>
        /// Each queued reply is written to contact history and returned. A reply whose processing
        /// throws is logged, reported and queued again for the next call.
        /// </summary>
        public List<PrinoLio_Reply> processReplyQueue(out string Log)
        {
          // r collects the text handed back through Log, while each entry is also written to
          // Logging on its own.
          StringBuilder r = new StringBuilder();
          List<PrinoLio_Reply> P = new List<PrinoLio_Reply>();
          List<ReplyQueueItem> Queue = PendingReplies.readReplyQueue();
          // Clearing replyQ here means that after this call it holds only the items the catch
          // block below adds back.
          PendingReplies.replyQ.Clear();
          // A null or empty queue skips the loop, so the method returns an empty list and an empty
          // log.
          if ((Queue != null) && (Queue.Count > 0))
          {
            r.AppendLine(string.Format(StringTable.StringTable.GetString(42502), Queue.Count));
             Logging.WriteLine(string.Format(StringTable.StringTable.GetString(42572), Queue.Count));
            foreach (ReplyQueueItem I in Queue)
            {
              try
              {
                string replyMessage = "";
                string replyToMobileNo = "";

                Act.Framework.Contacts.Contact C = null;

                // The debug dialogs appear only when debug mode is on and the process is
                // interactive, so a non-interactive run is never held up by a message box.
                if (Settings.DebugMode  && Environment.UserInteractive)
                    MessageBox.Show(StringTable.StringTable.GetString(42644));
        
                string Log_1 = "";
                // I.reply is passed by ref, so any change recordReplyHistory makes to it is what
                // gets added to P. The message, contact and mobile number outputs are not used
                // here.
                recordReplyHistory(RecordHistory.FullHistoryDetails, ref I.reply, out replyMessage, out C, out replyToMobileNo, out Log_1);
                
                Logging.WriteLine(Log_1);
                
                if (!string.IsNullOrEmpty(Log_1))
                    r.AppendLine(Log_1);

                if (Settings.DebugMode && Environment.UserInteractive)
                  MessageBox.Show(StringTable.StringTable.GetString(42680));
              
                // This is reached only when nothing above threw, so P holds only the replies that
                // were recorded.
                P.Add(I.reply);
              }
              catch (System.Exception ex)
              {
                // The failed item goes back on replyQ for the next call, and the loop moves on to
                // the next item.
                PendingReplies.replyQ.Add(I);
                string error = StringTable.StringTable.GetString(42714) + ex.Message + StringTable.StringTable.GetString(42782) + ex.StackTrace;
                Logging.WriteLine(error);
                // The error is always logged, but the dialog is shown only for an interactive
                // process.
                if (Environment.UserInteractive)
                  MessageBox.Show(error, StringTable.StringTable.GetString(42790), MessageBoxButtons.OK, MessageBoxIcon.Error);
              }
            }
          }
          Log = r.ToString();
          return P;
        }

  
        /// <summary>
        /// Processes the queued email replied from email service
        /// </summary>
        ///<returns>Returns the response text from all processed emails</returns>
        public string processEmailQueue()
        {
            StringBuilder sb = new StringBuilder();


            List<ReplyEmailItem> Q = this.PendingEmails.readReplyQueue();
            PendingEmails.emailQ.Clear();

            // Unlike the reply queue, a non-null but empty list still logs and reports a count of
            // zero.
            if (Q != null)
            {
        
                Logging.WriteLine(string.Format(StringTable.StringTable.GetString(42842), Q.Count));
                sb.AppendLine(string.Format(StringTable.StringTable.GetString(42914), Q.Count));
                foreach (ReplyEmailItem I in Q)
                {
                    // The result decides the outcome. A null result is skipped with no log entry
                    // and is not queued again. A result with a non-empty Error is queued again.
                    // Any other result counts as sent.
                    ReplyEmailItem reply = SendReplyEmail(I);
                    if (reply != null)
                    {
                        sb.Append(StringTable.StringTable.GetString(42978) + GetSendTo(reply) + StringTable.StringTable.GetString(43008) +
                            GetEmailSubject(reply));

                        Logging.WriteLine(StringTable.StringTable.GetString(43016) + GetSendTo(reply) + StringTable.StringTable.GetString(43048) +
                                    reply.EmailSubject);
                        if (!string.IsNullOrEmpty(reply.Error))
                        {
                            // The returned item, not the original I, is what gets queued for
                            // retry.
                            PendingEmails.emailQ.Add(reply);
                            sb.AppendLine(string.Format(StringTable.StringTable.GetString(43056), reply.Error));
                            Logging.WriteLine(StringTable.StringTable.GetString(43082) + reply.Error);
                        }
                        else
                        {
                            sb.AppendLine(StringTable.StringTable.GetString(43104));
                            Logging.WriteLine(StringTable.StringTable.GetString(43146));
                        }
                    }
                }
            }
            return sb.ToString();
        }
  
        public string GetReplyEmailAddress()
        {
            // The file under ApplicationData wins when it exists, even if it is empty. Otherwise
            // the field on the current user's own record is used.
            string sFN = "";
            string fEmail = "";

            sFN = string.Format(StringTable.StringTable.GetString(43188), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            if (System.IO.File.Exists(sFN))
            {
                fEmail = System.IO.File.ReadAllText(sFN);
            }
            else
            {
                fEmail = Context.Contacts.getField_String(Context.Users.get_MyRecord(), StringTable.StringTable.GetString(43280));
            }
            return fEmail;
        }

        public string GetReplyEmailAddress(Act.Framework.Users.User MESSAGE_SENDER)
        {
            // Looks up the given user's record and defers to the overload that takes it.
            return GetReplyEmailAddress(Context.Users.get_MyRecord(MESSAGE_SENDER));
        }
  
        public string GetReplyEmailAddress(Act.Framework.Contacts.Contact MESSAGE_SENDER)
        {
            string sFN = "";
            string fEmail = "";

            // With a sender, only the sender's field is tried and the file is ignored. Without
            // one, only the file is tried. Either way, when nothing is found the current user's
            // record field is used.
            if (MESSAGE_SENDER != null)
            {
                fEmail = Context.Contacts.getField_String(MESSAGE_SENDER, StringTable.StringTable.GetString(43296));
                if (!string.IsNullOrEmpty(fEmail))
                    return fEmail;
            }
            else
            {
                sFN = string.Format(StringTable.StringTable.GetString(43312), System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                if (System.IO.File.Exists(sFN))
                {
                    fEmail = System.IO.File.ReadAllText(sFN);
                    return fEmail;
                }
            }

            fEmail = Context.Contacts.getField_String(Context.Users.get_MyRecord(), StringTable.StringTable.GetString(43404));
            return fEmail;
        }

        public string GetActivityTemplate(Act.Framework.Activities.ActivityType ACTIVITYTYPE)
        {
            // A per-type template, named from the type's ToString plus a suffix, is used only when
            // that setting is on and the file exists. Otherwise the default template is used if it
            // is set and exists. A null result means no template file was found.
            if (Settings.UseActivityTypeTemplates)
            {
                string TemplateFileName = Context.getTemplateFileName(ACTIVITYTYPE.ToString() + StringTable.StringTable.GetString(43420));
                if (File.Exists(TemplateFileName))
                    return TemplateFileName;
            }
      
            if (!string.IsNullOrWhiteSpace(Settings.DefaultActivityTemplate) && File.Exists(Settings.DefaultActivityTemplate))
                return Settings.DefaultActivityTemplate;
            else
                return null;

        }

        public string getReplyEmailAddress()
        {
            string fileName = "";
            string fEmail = null;

            fileName = string.Format(StringTable.StringTable.GetString(43432), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

            // The order is the setting, then the file, then the current user's record. Unlike
            // GetReplyEmailAddress, an empty file here still falls through to the record field.
            if (!string.IsNullOrEmpty(Settings.ReplyToEmailAddress))
                fEmail = Settings.ReplyToEmailAddress;
            else if (File.Exists(fileName))
                fEmail = File.ReadAllText(fileName);

            if (string.IsNullOrEmpty(fEmail))
                fEmail = Context.Contacts.getField_String(Context.Users.get_MyRecord(), StringTable.StringTable.GetString(43524));
            return fEmail;
        }


        public void saveReplyEmailAddress(string EMAIL_ADDRESS)
        {
            string sFN = "";
            string sFolder = "";

            // The address is compared with Settings.ReplyToEmailAddress, not with the file, and
            // the method returns early when they match, so the file is left untouched.
            bool changed = NotEqualsText(Settings.ReplyToEmailAddress, EMAIL_ADDRESS);
            if (!changed)
                return;

            sFolder = string.Format(StringTable.StringTable.GetString(43580), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            sFN = string.Format(StringTable.StringTable.GetString(43626), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

            try
            {
                if (!Directory.Exists(sFolder))
                    Directory.CreateDirectory(sFolder);

                // The write happens only once the folder is known to exist. Any IO error is
                // swallowed, and the address is then simply not stored.
                if (Directory.Exists(sFolder))
                {
                    File.WriteAllText(sFN, EMAIL_ADDRESS);
                }

            }
            catch
            {
            }
        }
  
        public void CacheCountryPhoneCodes(bool LOAD_FROM_REGISTRY, bool DISPLAY_LOAD_PROGRESS)
        {
            string fldr = "";
            string fil = "";

            fldr = string.Format(StringTable.StringTable.GetString(43718), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            fil = string.Format(StringTable.StringTable.GetString(43764), fldr);

            // The CSV is read unless LOAD_FROM_REGISTRY is set.
            if (!LOAD_FROM_REGISTRY && File.Exists(fil))
            {
                string Log = "";
                this.countryCodes = ParseTextToDataSet.ProcessCountryCodeCSVFile(fil, out Log);
            }

            // A fetch runs when the flag is set or no codes are loaded. If the file is missing and
            // the flag is false, an already cached non-empty countryCodes is kept and nothing is
            // fetched.
            if (LOAD_FROM_REGISTRY || countryCodes == null || countryCodes.Count == 0)
            {
                List<Country> countries = Context.getCountryPhoneCodes_All(DISPLAY_LOAD_PROGRESS);
                StringBuilder sb = new StringBuilder();
                foreach (Country country in countries)
                {
                    sb.AppendLine(string.Format(StringTable.StringTable.GetString(43830), country.Name, country.CountryCode));
                }

                bool isNew = !Directory.Exists(fldr);

                if (isNew)
                    Directory.CreateDirectory(fldr);

                // The CSV is rewritten with one line per country on every fetch, so the next call
                // without the flag reads this list.
                File.WriteAllText(fil, sb.ToString());
                this.countryCodes = countries;
            }
        }

        public bool HasOptedOut(Act.Framework.Contacts.Contact CONTACT)
        {
            try
            {
                // Any exception while reading the field counts as not opted out.
                return Context.Contacts.getField_Bool(CONTACT, fdOptOut);
            }
            catch
            {
                return false;
            }
        }

        public bool HasOptedOut(Act.Framework.Contacts.Contact CONTACT, string OPTIN_FIELDNAME)
        {
            try
            {
                // An empty field name skips the opt-in check. If the opt-in field is false, the
                // contact counts as opted out whatever the opt-out field says. Any exception gives
                // false.
                if (!string.IsNullOrEmpty(OPTIN_FIELDNAME))
                {
                    bool OptedIn = Context.Contacts.getField_Bool(CONTACT, OPTIN_FIELDNAME);
                    if (!OptedIn)
                        return true;
                }
                return HasOptedOut(CONTACT);
            }
            catch
            {
            }
            return false;

        }
    
        public bool HasOptedOut(Act.Framework.Contacts.ContactList CONTACTS, out int OptOutCount, out int OptInCount)
        {
            try
            {
                int cOptOut = 0;
                int cOptIn = 0;
                // The out parameters are set before the loop because the loop increments them
                // directly.
                OptInCount = cOptIn;
                OptOutCount = cOptOut;
                foreach (Act.Framework.Contacts.Contact C in CONTACTS)
                {
                    bool HasOptedOut = Context.Contacts.getField_Bool(C, fdOptOut);
                    if (HasOptedOut)
                        OptOutCount += 1;
                    else
                        OptInCount += 1;
                }

                // For example, three contacts with one flagged give OptOutCount 1, OptInCount 2
                // and a result of true.
                return (OptOutCount > 0);
            }
            catch
            {
                // On any exception the partial counts are discarded: every contact is counted as
                // opted in and the result is false.
                OptOutCount = 0;
                OptInCount = CONTACTS.Count;
                return false;
            }
        }
    
        private string GetWebSettingsFileName()
        {
            // The name is built from the install path, the current database and the user's logon,
            // so each database and user pair gets its own settings file.
            string fileName = string.Format(StringTable.StringTable.GetString(43854), GetInstallPath(Context), Context.actfwk.CurrentDatabase, GetUserLogOn(Context.actfwk.CurrentUser));

            return fileName;
        }
    
        public PrinoLio_Settings GetWebSettings()
        {
           PrinoLio_Settings Settings = new PrinoLio_Settings();
            
           string fn = GetWebSettingsFileName();
           // The file that SaveWebSettings writes: <sms4web><emailaccount/><password/><replyto/>.
           if (File.Exists(fn))
           {
              System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
              doc.Load(fn);
              // The ?. operator gives null when an element is missing, so that property stays
              // null.
              Settings.Username = doc.SelectSingleNode("sms4web/emailaccount")?.InnerText;
              Settings.Password = DecodeActivationCode(doc.SelectSingleNode("sms4web/password")?.InnerText);
              Settings.ReplyToEmailAddress = doc.SelectSingleNode("sms4web/replyto")?.InnerText;
           }
          
          // The reply-to address falls back to the current user's record field when the file is
          // missing or the element is empty.
          if (string.IsNullOrEmpty(Settings.ReplyToEmailAddress))
            Settings.ReplyToEmailAddress = Context.Contacts.getField_String(Context.Users.get_MyRecord(), StringTable.StringTable.GetString(43922));
          
          return Settings;
        }
 
  }
}
