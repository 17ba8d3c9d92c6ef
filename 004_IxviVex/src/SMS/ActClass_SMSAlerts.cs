/*
 * Runs one pass of scheduled SMS alerts against an Act framework database, driven by a settings
 * object with a list of alerts. SendAlerts opens a dated log and walks the alerts. For each alert
 * it shifts the sending window into machine time and emails any pending failed-history file. It
 * then runs one of three searches: anniversaries of contact date fields, upcoming calendar
 * activities, or contact date fields on or within given dates. Every candidate is checked against
 * the contact's "SMS Alert" histories before it is sent, so repeat runs do not text twice. Init
 * must run first (both constructors call it), and the private search methods rely on SendAlerts
 * having set the log, descriptors, time zone and SMS sender they share.
 */
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.ActivityAccessors;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using IxviVex.SMS;
using System;
using System.Collections.Generic;
using System.IO;

namespace IxviVex.SMS
{
    /// <summary>
    /// Holds the state for one alert run. SendAlerts reopens the log and resets the descriptors
    /// each time it is called, so an instance can run more than one pass.
    /// </summary>
    class ActClass_SMSAlerts
    {
        /// <summary>
        /// When false, contact sends in the field and anniversary searches are replaced by a "[!]
        /// EnableSendMessages = false" response line. In activity alerts the flag gates user sends
        /// and is handed to the contact send call.
        /// </summary>
        public bool EnableSendMessages;
        /// <summary>
        /// When true, SendAlerts processes every alert whatever the current time, skipping the
        /// sending-window test.
        /// </summary>
        public bool IgnoreRunTimes;

        /// <summary>
        /// Wrapper over the framework session; its actfwk member gives the raw framework API, and
        /// helpers such as Contacts.getFieldDescriptor and Users.getUser resolve names to records.
        /// </summary>
        private ActClass2 ac;
        /// <summary>
        /// Created anew for each alert that is inside its window, using that alert's SMS
        /// credentials. It stays null until then, so the search methods must only run from
        /// SendAlerts.
        /// </summary>
        private ActClass_SMS_MessageMedia_SOAP sms;

        /// <summary>
        /// Global settings: alert list, task frequency, enabled weekdays and debug mode.
        /// </summary>
        private SMSAlerts_Settings settings;
        /// <summary>
        /// Newest-first ordering for history searches, so index 0 of any match is the most recent
        /// history.
        /// </summary>
        private HistorySortCriteria[] sortby;
        /// <summary>
        /// History type that every duplicate check filters on, looked up by name in Init.
        /// </summary>
        private HistoryType htAlert;

        /// <summary>
        /// Open only between the start and the end of SendAlerts; the Activity overload of
        /// HasMessageBeenSent and all search methods write to it.
        /// </summary>
        private StreamWriter log;

        /// <summary>
        /// Activity type id descriptor set in SendAlerts; doActivityAlerts compares it against each
        /// configured type id.
        /// </summary>
        private ActivityFieldDescriptor leftHandSideProperty;
        private ActivityFieldDescriptor activityFieldDescriptor;
        private ContactFieldDescriptor fieldDescriptor;
        private ActivitySortCriteria sortCriteria;

        /// <summary>
        /// Time zone of the alert being processed, set per alert in SendAlerts and passed to every
        /// merge and send so dates are shown in the user's zone.
        /// </summary>
        private TimeZoneInfo users_timezone;

        //--------------------------------------------------------------------------
        public ActClass_SMSAlerts(ActClass2 ACTCLASS, SMSAlerts_Settings ALERT_SETTINGS)
        {
            // Both constructors start with sending enabled and run times enforced; callers change
            // the public flags before calling SendAlerts.
            EnableSendMessages = true;
            IgnoreRunTimes = false;

            settings = new SMSAlerts_Settings();

            sortby = null;
            htAlert = null;

            ac = ACTCLASS;
            // The caller's settings replace the default object made above. ac is assigned before
            // Init because Init reads the history type through it.
            settings = ALERT_SETTINGS;
            sms = null;
            this.Init();
        }
        //--------------------------------------------------------------------------
        public ActClass_SMSAlerts(ActClass2 ACTCLASS, string XML_FILENAME)
        {
            // Same defaults as the other constructor; sms is left at its default null until
            // SendAlerts creates a sender.
            EnableSendMessages = true;
            IgnoreRunTimes = false;

            settings = new SMSAlerts_Settings();

            sortby = null;
            htAlert = null;

            ac = ACTCLASS;
            // Settings are read from the given XML file; ac is set before Init for the same reason
            // as in the other constructor.
            settings = SMSAlerts_Settings.Load_Settings(XML_FILENAME);
            this.Init();
        }
        //--------------------------------------------------------------------------
        private void Init()
        {
            // One criterion, DateOccurred descending, shared by every GetHistories call in both
            // duplicate checks.
            sortby = new HistorySortCriteria[] { new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.DateOccurred), System.ComponentModel.ListSortDirection.Descending) };
            // Every duplicate check filters on this type. If it does not exist, those checks fall
            // into their catch blocks and report "sent", so nothing is sent again and again.
            this.htAlert = ac.Histories.get_HistoryType("SMS Alert");
        }
        //--------------------------------------------------------------------------
        private DateTime DetermineNextRun(DateTime NOW, int TASK_INTERVAL, int LEAD_TIME, DateTime VALID_START, DateTime VALID_END)
        {
            DateTime next_time;
            DateTime now;

            // Looks one task interval ahead. Example: NOW 10:00 with TASK_INTERVAL 15 gives 10:15,
            // and the line below pulls it back to 10:14 so the window ends just before the next
            // run's start.
            now = NOW.AddMinutes(TASK_INTERVAL);
            // One minute is taken off here; doActivityAlerts adds it back, so the query end lands
            // exactly on the next run time.
            next_time = now.AddMinutes(-1);

            // Outside the valid times: move to the start time of the next valid day
            if (next_time.TimeOfDay > VALID_END.TimeOfDay || next_time.TimeOfDay < VALID_START.TimeOfDay)
            {
                // Only NOW's date is kept. Even when NOW plus the interval has already crossed
                // midnight, the next candidate is tomorrow at VALID_START's time of day.
                now = NOW.Date;
                next_time = now.AddDays(1) + VALID_START.TimeOfDay;
                // If no weekday is enabled in the settings, the next day stands.
                int days = 0;
                // Steps forward one day at a time until the weekday is enabled in the settings.
                // Example: tomorrow is Saturday, with only weekdays enabled, so Saturday and
                // Sunday are skipped and Monday 08:00 is returned.
                while (!(
                    (next_time.DayOfWeek == DayOfWeek.Monday    && settings.Task_Monday)    ||
                    (next_time.DayOfWeek == DayOfWeek.Tuesday   && settings.Task_Tuesday)   ||
                    (next_time.DayOfWeek == DayOfWeek.Wednesday && settings.Task_Wednesday) ||
                    (next_time.DayOfWeek == DayOfWeek.Thursday  && settings.Task_Thursday)  ||
                    (next_time.DayOfWeek == DayOfWeek.Friday    && settings.Task_Friday)    ||
                    (next_time.DayOfWeek == DayOfWeek.Saturday  && settings.Task_Saturday)  ||
                    (next_time.DayOfWeek == DayOfWeek.Sunday    && settings.Task_Sunday)))
                {
                    next_time = next_time.AddDays(1);
                    // After seven steps every weekday has been tried, so the seven added days are
                    // taken back and tomorrow is used.
                    if (++days == 7) { next_time = next_time.AddDays(-7); break; }
                }
            }

            // LEAD_TIME is not read; the caller has already added any lead time into NOW.
            return next_time;
        }
        //--------------------------------------------------------------------------
        private DateTime ChangeTimezone(DateTime DATE, TimeZoneInfo _UsersTimezone)
        {
            double hours;
            TimeSpan utcOffset;
            // Offsets are taken at DATE itself, so daylight saving in force on that day is counted
            // for both zones.
            utcOffset = _UsersTimezone.GetUtcOffset(DATE);
            hours = utcOffset.TotalHours;
            utcOffset = TimeZoneInfo.Local.GetUtcOffset(DATE);
            // hours = user offset minus machine offset. Example: user UTC+10 and machine UTC+0
            // give +10, so a machine-time 20:00 becomes 06:00 the next day.
            hours -= utcOffset.TotalHours;

            // The Kind of DATE is left as it was; only the clock value moves.
            return DATE.AddHours(hours);
        }

        //--------------------------------------------------------------------------
        private bool HasMessageBeenSent(Activity ACTIVITY, TimeZoneInfo USERS_TIMEZONE, string TEMPLATE_NAME, out History CURRENTHISTORY)
        {
            // Consider SMS-Date, SMS-in-Activity and SMS-Template together to establish if it already exists
            string SMS_date;
            string filename;
            HistoryList hl;

            // Cleared first so every return path leaves it null unless a matching history was
            // found.
            CURRENTHISTORY = null;

            // First, Regarding based method
            if (!string.IsNullOrEmpty(ACTIVITY.Regarding) && ACTIVITY.Regarding.EndsWith(" [SMS]"))
            {
                return true;
            }

            // Only the file name is used, so the same template counts as sent whatever folder it
            // was loaded from.
            filename = Path.GetFileName(TEMPLATE_NAME);
            // The activity's date in the user's zone, as yyyy-MM-dd. It makes the notes key
            // date-specific, so a recurring item on another day is not matched.
            SMS_date = ChangeTimezone(ACTIVITY.OccurTime, USERS_TIMEZONE).ToString("yyyy-MM-dd");

            try
            {
                // Only the first attendee's history is searched. An activity with no contacts
                // throws here; a failed check is logged and counts as sent, so nothing is resent.
                Contact c = ac.actfwk.Activities.ActivityContactsAsContactList(ACTIVITY, null)[0];
                hl = (HistoryList)ac.actfwk.Histories.GetHistories(this.sortby, c, new IFilterCriteria[]
                {
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), ComparisonFilterCriteria.Operation.Equal, this.htAlert.HistoryTypeId),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Notes), ComparisonFilterCriteria.Operation.Like, string.Format("%Activity '{0}' Date '{1}' Template '{2}'%", ACTIVITY.ActivityId, SMS_date, filename))
                });

                if (hl.Count > 0)
                {
                    CURRENTHISTORY = hl[0];
                    return true;
                }

                // Second, check history
                hl = ac.actfwk.Histories.GetHistories(this.sortby, c, new IFilterCriteria[]
                {
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), ComparisonFilterCriteria.Operation.Equal, this.htAlert.HistoryTypeId),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Notes), ComparisonFilterCriteria.Operation.Like, string.Format("%Activity '{0}'%Template '{1}'%", ACTIVITY.ActivityId, TEMPLATE_NAME))
                });
                // Second test: notes with the activity id followed anywhere later by the full
                // template path, with any date.
                if (hl.Count > 0)
                {
                    CURRENTHISTORY = hl[0];
                    return true;
                }

                // Third, check history without the .md file extension
                hl = (HistoryList)ac.actfwk.Histories.GetHistories(this.sortby, c, new IFilterCriteria[]
                {
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), ComparisonFilterCriteria.Operation.Equal, this.htAlert.HistoryTypeId),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Notes), ComparisonFilterCriteria.Operation.Like, string.Format("%Activity '{0}'%Template '{1}'%", ACTIVITY.ActivityId, TEMPLATE_NAME.Replace(".md", "")))
                });
                // Third test: as the second but with every ".md" removed from the path, so
                // histories written with the bare template name are found.
                if (hl.Count > 0)
                {
                    CURRENTHISTORY = hl[0];
                    return true;
                }
            }
            catch (Exception oops)
            {
                // Logged to the run's log file, so this overload needs SendAlerts to have opened
                // it.
                log.WriteLine("[E!] Exception thrown in checking to see if its already been sent: " + oops.Message);
                return true;
            }

            // Reached only when all three searches come back empty; the history out value is then
            // null.
            return false;
        }

        //--------------------------------------------------------------------------
        private bool HasMessageBeenSent(Contact CONTACT, string SEND_ID_STRING, string TEMPLATE_NAME, out History CURRENTHISTORY)
        {
            // Consider SMS-Date, SMS-in-Activity and SMS-Template together to establish if it already exists
            IFilterCriteria[] myFilter;
            HistoryList hl;

            // Set only on a match, so a false return always goes with a null history.
            CURRENTHISTORY = null;
            try
            {
                Contact c = CONTACT;

                // Example: SEND_ID_STRING " Birthday_<date>" and template "C:\t\bday.md" give
                // "%Alert ' Birthday_<date>' Template 'bday.md'%", matched against SpecialInfo,
                // not Notes.
                string s = "%Alert '" + SEND_ID_STRING + "' Template '" + Path.GetFileName(TEMPLATE_NAME) + "'%";
                myFilter = new IFilterCriteria[]
                {
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), ComparisonFilterCriteria.Operation.Equal, this.htAlert.HistoryTypeId),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.SpecialInfo), ComparisonFilterCriteria.Operation.Like, s)
                };
                // Results are limited to this contact's SMS Alert histories, newest first.
                hl = ac.actfwk.Histories.GetHistories(this.sortby, c, myFilter);
                if (hl.Count > 0)
                {
                    CURRENTHISTORY = hl[0];
                    Console.Out.WriteLine("OnLine: Resolved Issue");
                    return true;
                }

                // Second test searches Notes with the full path and every ".md" removed.
                s = "%Alert '" + SEND_ID_STRING + "' Template '" + TEMPLATE_NAME.Replace(".md", "") + "'%";
                Console.Out.WriteLine("Searching History: " + s);
                myFilter = new IFilterCriteria[]
                {
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), ComparisonFilterCriteria.Operation.Equal, this.htAlert.HistoryTypeId),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Notes), ComparisonFilterCriteria.Operation.Like, s)
                };
                hl = (HistoryList)ac.actfwk.Histories.GetHistories(this.sortby, c, myFilter);
                if (hl.Count > 0)
                {
                    CURRENTHISTORY = hl[0];
                    Console.Out.WriteLine("OffLine: Resolved Issue");
                    return true;
                }

                // Third test searches Notes with the full path as given.
                s = "%Alert '" + SEND_ID_STRING + "' Template '" + TEMPLATE_NAME + "'%";
                Console.Out.WriteLine("Searching History: " + s);
                myFilter = new IFilterCriteria[]
                {
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), ComparisonFilterCriteria.Operation.Equal, this.htAlert.HistoryTypeId),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Notes), ComparisonFilterCriteria.Operation.Like, s)
                };
                hl = ac.actfwk.Histories.GetHistories(this.sortby, c, myFilter);
                if (hl.Count > 0)
                {
                    CURRENTHISTORY = hl[0];
                    Console.Out.WriteLine("OnLine: Resolved Issue");
                    return true;
                }
            }
            catch (Exception oops)
            {
                // Unlike the Activity overload, the failure goes to the error console rather than
                // the log. It still returns true with a null history, so callers skip the contact.
                Console.Error.WriteLine("Exception thrown in checking to see if its already been sent: " + oops.Message);
                return true;
            }

            // Reached only when all three searches find nothing.
            return false;
        }

        //---------------------------------------------------------------------------
        public void SendAlerts(String configFilename)
        {
            // -----------------------------------------------------------------
            // Prevent launch at run times
            DateTime now = DateTime.Now;
            // Seconds and ticks are dropped so the window test below compares whole minutes.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

            // Descriptors are rebuilt on every call; the search methods read the ones held in
            // fields.
            sortCriteria = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.StartTime), System.ComponentModel.ListSortDirection.Ascending);
            leftHandSideProperty = new ActivityFieldDescriptor(ActivityField.ActivityTypeId);
            activityFieldDescriptor = new ActivityFieldDescriptor(ActivityField.Accepted);
            // The mobile phone field is passed to every send, by its display name, as the number to text.
            fieldDescriptor = this.ac.Contacts.getFieldDescriptor("Mobile Phone");
            // Log folder sits beside the configuration file, as "<config folder>\logfiles".
            string logfilepath = Path.GetDirectoryName(configFilename) + @"\logfiles";
            // One log per configuration per day. Example: config "C:\cfg\clinic.xml" gives
            // "C:\cfg\logfiles\clinic_<yyyy-MM-dd>.txt".
            String logfile = string.Format(@"{0}\{1}_{2:yyyy-MM-dd}.txt", logfilepath, Path.GetFileNameWithoutExtension(configFilename), DateTime.Now);

            // The flag is true when the folder is missing, and only then is it created.
            bool exists = !Directory.Exists(logfilepath);
            if (exists) 
            {
                Directory.CreateDirectory(logfilepath);
            }

            // Opened for append, so several runs on one day share a file.
            log = new StreamWriter(logfile, true);
            // Each line reaches disk as soon as it is written, so the log holds everything up to a
            // failure.
            log.AutoFlush = true;

            log.WriteLine("Start: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            log.WriteLine(String.Format("Alerts to process: {0}", this.settings.Alerts.Count));

            // Logged once per run; each search method still goes through its duplicate checks and
            // writes the disabled notice per recipient.
            if (!this.EnableSendMessages)
                log.WriteLine("Sending Alerts is DISABLED");
            // Each alert has its own try block, so a failure in one alert is logged and the next
            // alert still runs.
            foreach (Alert_Settings current in this.settings.Alerts)
            {
                try
                {
                    //------------------
                    // Run initialisation code for each query
                    //------------------
                    log.WriteLine("Begin Processing Alert for Users: " + current.Users);
                    log.WriteLine("Begin Processing Alert for Env: " + current.Activity_Types);
                    Console.Out.WriteLine("Begin Processing Alert for Env: " + current.Activity_Types);
                    Console.Out.WriteLine("Alert: " + current.Users);

                    // Stored in a field because the search methods and the send calls read it
                    // rather than taking it as a parameter.
                    this.users_timezone = current.Get_Timezone();
                    log.WriteLine(String.Format("Local User's Time Zone :{0}", users_timezone.DisplayName));
                    Console.Out.WriteLine(string.Format("Local User's Time Zone :{0}", users_timezone.DisplayName));

                    // Only the time of day of Task_StartTime is kept and put on today's date; text
                    // DateTime.Parse cannot read throws into the per-alert catch.
                    DateTime local_start = System.DateTime.Today + System.DateTime.Parse(current.Task_StartTime).TimeOfDay;
                    DateTime local_end = DateTime.Today + System.DateTime.Parse(current.Task_EndTime).TimeOfDay;

                    // Adjust for local time zone offset from UTC
                    double offset_hours = TimeZoneInfo.Local.GetUtcOffset(local_start).TotalHours - users_timezone.GetUtcOffset(local_start).TotalHours;  // hours between utc and local
                    // The line logs the offset, then the user's offset and then the machine's, all
                    // taken at local_start.
                    log.WriteLine(String.Format("Offset calculation is: ({0} = {1} - {2})", offset_hours, users_timezone.GetUtcOffset(local_start).TotalHours, TimeZoneInfo.Local.GetUtcOffset(local_start).TotalHours));
                    Console.Out.WriteLine(string.Format("Offset calculation is: ({0} = {1} - {2})", offset_hours, users_timezone.GetUtcOffset(local_start).TotalHours, TimeZoneInfo.Local.GetUtcOffset(local_start).TotalHours));

                    // Apply offset
                    local_start = local_start.AddHours(offset_hours);
                    // Example: machine UTC+0 and user UTC+10 give an offset of −10 hours. A user
                    // window of 08:00–17:00 becomes yesterday 22:00 to today 07:00 in machine
                    // time, so local_start can fall on the previous day.
                    local_end = local_end.AddHours(offset_hours);

                    // Write adjusted
                    log.WriteLine("Task_Start Time: " + local_start.ToString("HH:mm:ss") + "  Task_End Time: " + local_end.ToString("HH:mm:ss") + " (adjusted)");

                    Console.WriteLine("Task_Start Time: " + local_start.ToString("HH:mm:ss"));
                    Console.WriteLine("Task_End   Time: " + local_end.ToString("HH:mm:ss"));

                    // Both ends are inclusive and compared with the minute-truncated now.
                    if (IgnoreRunTimes || (now >= local_start && now <= local_end))
                    {
                        // Should be ready now
                        sms = new ActClass_SMS_MessageMedia_SOAP(this.ac, new PrinoLio_Settings { Username = current.SMS_Username, Password = current.SMS_Password, DebugMode = settings.DebugMode });
                        // Per-configuration file "<config folder>\logfiles\<config
                        // name>_history.log", shared by all alerts of this configuration.
                        sms.HistoryFailedLogFilename = Path.GetDirectoryName(configFilename) + @"\logfiles\" + Path.GetFileNameWithoutExtension(configFilename) + "_history.log";
                        // Its whole text is emailed with a header naming the current user, their
                        // company, the host and the database. It is left as it is here.
                        if (File.Exists(sms.HistoryFailedLogFilename))
                        {
                            string sids = File.ReadAllText(sms.HistoryFailedLogFilename);
                            if (!string.IsNullOrWhiteSpace(sids))
                            {
                                log.WriteLine("[***] Attempting to re-send the following History Records");
                                string response = "";
                                try
                                {
                                    // The first line identifies the sending database; the rest is
                                    // the file content unchanged.
                                    string message = "From:" + ac.actfwk.CurrentUser.Contact.FullName + "/" + ac.actfwk.CurrentUser.Contact.Company + "@" + ac.actfwk.CurrentHost + "<" + ac.actfwk.CurrentDatabase + ">\n" + sids;

                                    // .Result waits for the email task. A failure then surfaces as
                                    // an AggregateException, which is why the catch below looks at
                                    // the inner exception.
                                    response = EmailApi.SendEmail_ViaApi("support@sms-alerts.example", "Failed SMS Alert History Records", message, null).Result;
                                    if (!string.IsNullOrWhiteSpace(response))
                                        log.WriteLine(response);
                                    else
                                        log.WriteLine("[E!] No response when reporting the failed History Records");
                                }
                                catch (Exception oops)
                                {
                                    log.WriteLine("[E!] Could not resend Contact History Records in " + sms.HistoryFailedLogFilename);
                                    // The inner exception is logged, or oops itself when it has none.
                                    log.WriteLine(GetInnerExceptions(oops.InnerException ?? oops));
                                    log.WriteLine(response);
                                }
                            }
                        }

                        // Without a template nothing is searched for this alert; the error is
                        // logged and processing moves to the next alert.
                        if (!string.IsNullOrWhiteSpace(current.Template))
                        {
                            // Do two different types of search
                            bool IsDefaultTemplate = false;
                            string template_or_environmentfield = null;
                            // A path containing "deadline.md" is not read, so the searches get
                            // null text. Any other path is read in full, and a missing file throws
                            // into the per-alert catch.
                            if (current.Template.Contains("deadline.md"))
                                IsDefaultTemplate = true;
                            else
                                template_or_environmentfield = File.ReadAllText(current.Template);

                            // The "not found" branch below is reached when the read template text
                            // is empty.
                            if (!String.IsNullOrEmpty(template_or_environmentfield) || IsDefaultTemplate)
                            {
                                // Field Anniversary type search
                                if (!string.IsNullOrWhiteSpace(current.Anniversary))
                                    doFieldAnniversaryAlerts(current, local_start, local_end, template_or_environmentfield);

                                // Search contacts with activities
                                else if (!String.IsNullOrEmpty(current.Activity_Types))
                                    doActivityAlerts(current, local_start, local_end, template_or_environmentfield);

                                // Any contact with the trigger field values
                                else if (!string.IsNullOrEmpty(current.Trigger_FieldNames))
                                    doFieldAlerts(current, local_start, local_end, template_or_environmentfield);
                            }
                            else
                            {
                                // Written to both the log and the error console.
                                log.WriteLine(String.Format("[E!] Template {0} not found", current.Template));
                                Console.Error.WriteLine(String.Format("[E!] Template {0} not found", current.Template));
                            }
                        }
                        else
                        {
                            log.WriteLine("[E!] Template not specified in settings file");
                            Console.Error.WriteLine("[E!] Template not specified in settings file");
                        }
                    }
                    else
                    {
                        log.WriteLine("Skipping user due to not of sending period?");
                        Console.Out.WriteLine("Skipped user due to not of sending period?");
                    }

                    // Logged whether the alert was sent, skipped or had no template.
                    log.WriteLine("Processed Alert for Users: " + current.Users);
                }
                catch (Exception oops1)
                {
                    // The stack trace is logged so failures in Parse, file reads or searches can
                    // be traced to the alert named above.
                    log.WriteLine(String.Format("[E!] {0} : {1}", oops1.Message, oops1.StackTrace));
                    Console.Error.WriteLine(String.Format("[E!] {0}:\n {1}", oops1.Message, oops1.StackTrace));
                }
            }

            // Close log file
            log.WriteLine("End: " + DateTime.Now.ToString(@"HH:mm:ss") + System.Environment.NewLine + System.Environment.NewLine);
            // The writer is closed, so log is unusable until the next SendAlerts call opens a new
            // one.
            log.Close();
        }

        //---------------------------------------------------------------------------
        private String GetInnerExceptions(Exception ex)                 
        {
            string msg = "";
            // Recursion walks the chain outermost first and produces one "Type: ... | Message:
            // ..." line per exception. Example: an AggregateException wrapping a timeout wrapping
            // a socket error gives three lines joined by "\n".
            if (ex.InnerException != null)
                msg += "Type: " + ex.GetType() + ": | Message: " + ex.Message + "\n" + GetInnerExceptions(ex.InnerException);
            else
                msg += "Type: " + ex.GetType() + ": | Message: " + ex.Message;

            // Never empty, since at least the exception passed in is described.
            return msg;
        }

        //---------------------------------------------------------------------------
        private DateTime AddLeadTime(DateTime StartDate, string LeadTimeString, int LeadTimeMinutes)
        {
            DateTime dt;
            // Blank text falls back to LeadTimeMinutes minutes. Example: 1440 adds one day to
            // StartDate.
            if (string.IsNullOrWhiteSpace(LeadTimeString) || LeadTimeString.Length == 0)
            {
                // default: system lead time
                dt = StartDate.AddMinutes(LeadTimeMinutes);                        // use system Lead_Time (minutes) for deadlines where none have been specified
            }
            else
            { 
                // user defined lead time
                int count;
                // count is set here but not read later; the sign comes from the number parsed
                // below.
                if (LeadTimeString[0] == '-')
                    count = -1;
                else
                    count = 1;
                // Splits at the first space only, into a number and an optional unit. Example: "-2
                // months" gives ["-2", "months"].
                string[] arrvalue = LeadTimeString.Split(new char[] { ' ' }, 2);

                // User has specified an offset
                if (arrvalue.Length > 1 && !String.IsNullOrWhiteSpace(arrvalue[1]) && arrvalue[1].ToLower().StartsWith("year", StringComparison.OrdinalIgnoreCase))
                {
                    // A unit starting with "year", in any case, adds whole years. Convert.ToInt16
                    // throws on a non-numeric first word or a value outside −32768..32767, and the
                    // caller's catch takes it.
                    dt = StartDate.AddYears(Convert.ToInt16(arrvalue[0]));
                }
                else if (arrvalue.Length > 1 && !String.IsNullOrWhiteSpace(arrvalue[1]) && arrvalue[1].ToLower().StartsWith("month", StringComparison.OrdinalIgnoreCase))
                {
                    dt = StartDate.AddMonths(Convert.ToInt16(arrvalue[0]));
                }
                else
                {
                    // A missing unit or any other unit counts as days. Example: "3" and "3 weeks"
                    // both add 3 days.
                    dt = StartDate.AddDays(Convert.ToInt16(arrvalue[0]));
                }
            }
            return dt;
        }

        //---------------------------------------------------------------------------
        private void doFieldAlerts(Alert_Settings current, DateTime local_start, DateTime local_end, string text)
        {
            try
            {
                DateTime start = DateTime.Now;
                // The lead-time-shifted now is fed into DetermineNextRun; the result is not read
                // later in this method.
                DateTime nextRun = DetermineNextRun(AddLeadTime(start, current.Lead_Time_String, current.Lead_Time), this.settings.Task_Frequency, current.Lead_Time, local_start, local_end);
                nextRun = nextRun.AddMinutes(1);
                // Both bounds set means a date range search. Otherwise each trigger field must
                // equal one exact date.
                bool afterDecl = current.Days_To != null && current.Days_From != null;

                // Get contacts dynamic
                DateTime? startFrom = AddLeadTime(DateTime.Today, current.Lead_Time_String, current.Lead_Time);                // From : don't search without start date

                // are we retrospective?
                if (current.Days_From != null) startFrom = DateTime.Today.AddDays(current.Trigger_After ? -1 * current.Days_From.Value : current.Days_From.Value);

                // use of end date
                DateTime? endBy = current.Days_To != null ? DateTime.Today.AddDays(current.Trigger_After ? -1 * current.Days_To.Value : current.Days_To.Value) : (DateTime?)null;  // To: by now

                // endBy.Value is only read when afterDecl guarantees it is set.
                if (afterDecl)
                    log.WriteLine("[!] Where from '" + startFrom.Value.ToShortDateString() + "' to '" + endBy.Value.ToShortDateString() + "' for User '" + current.Users);
                else
                    log.WriteLine("[!] Where '" + current.Trigger_FieldNames + "' after declaration date from '" + startFrom.Value.ToShortDateString() + "' for User '" + current.Users);

                // Names come from the alert's Trigger_FieldNames; with none, the method returns
                // without logging.
                string[] triggerFieldNames = current.Get_TriggerFields();
                if (triggerFieldNames is null || triggerFieldNames.Length == 0) return;

                // Criteria are applied in list order: each carries its own parentheses and the
                // connector to the next one.
                List<Criteria> queryList = new List<Criteria>();
                foreach (var fieldName in triggerFieldNames)
                {
                    try
                    {
                        if (afterDecl)
                        {
                            // The arguments after the connector are the counts of opening and
                            // closing parentheses. This pair forms "(field >= from AND field <=
                            // to)", and Or joins it to the next field's pair.
                            queryList.Add(new Criteria(LogicalOperator.And, 1, 0, ac.actfwk.Lookups.GetCriteriaColumn(ac.Contacts.getFieldDescriptor(fieldName)), OperatorEnum.GreaterThanOrEqual, startFrom.Value.Date.ToString("yyyy-MM-dd")));       // from
                            queryList.Add(new Criteria(LogicalOperator.Or, 0, 1, ac.actfwk.Lookups.GetCriteriaColumn(ac.Contacts.getFieldDescriptor(fieldName)), OperatorEnum.LessThanOrEqual, endBy.Value.Date.ToString("yyyy-MM-dd")));             // to
                        }
                        else
                        {
                            // Exact mode: "field = date", joined to the next field by Or. Dates
                            // are passed as yyyy-MM-dd text.
                            queryList.Add(new Criteria(LogicalOperator.Or, 0, 0, ac.actfwk.Lookups.GetCriteriaColumn(ac.Contacts.getFieldDescriptor(fieldName)), OperatorEnum.Equals, startFrom.Value.Date.ToString("yyyy-MM-dd")));                     // from
                        }
                    }
                    catch (Exception oops_inner)
                    {
                        // A field name that cannot be resolved is logged and left out; the others
                        // still form the query.
                        log.WriteLine(String.Format("[E!] {0} {1}", oops_inner.Message, oops_inner.StackTrace));
                        Console.Error.WriteLine(String.Format("[E!] {0} {1}", oops_inner.Message, oops_inner.StackTrace));
                    }
                }

                // Reached when every field name failed to resolve.
                if (queryList.Count == 0)
                {
                    log.WriteLine("[x] No query built, please check configuration");
                    Console.Error.WriteLine("[x] No query built, please check configuration");
                    return;
                }

                // Wraps all field tests in one more pair. Example with fields A and B in range
                // mode: "((A>=f AND A<=t) OR (B>=f AND B<=t))".
                queryList[0].LeftParentheses++;
                queryList[queryList.Count - 1].RightParentheses++;

                //  Common Criteria: They are only concerned with their own record
                var f = ac.actfwk.Contacts.GetRecordManagerFieldDescriptor();
                // Column of the contact's record manager, compared below against user display
                // names.
                var c = ac.actfwk.Lookups.GetCriteriaColumn(f.TableName, f.ColumnName, true);
                // When no users are listed, the query is not limited by record manager.
                string[] users = current.Get_Usernames();
                if (users.Length > 0)
                {
                    // The field group is joined to the user group by And, giving "(fields) AND
                    // (manager = u1 OR manager = u2)".
                    queryList[queryList.Count - 1].LogicalOperator = LogicalOperator.And;
                    // Index of the first user criterion, which takes the opening parenthesis of
                    // the user group.
                    int firstUser = queryList.Count;
                    for (int j = 0; j < users.Length; j++)
                    {
                        try
                        {
                            User user = ac.Users.getUser(users[j], false);
                            // The opening parenthesis goes to whichever user is added first. If
                            // the first listed user is unknown, the next user found gets it.
                            queryList.Add(new Criteria(LogicalOperator.Or, (byte)((queryList.Count == firstUser) ? 1 : 0), 0, c, OperatorEnum.Equals, user.DisplayName)); // only the manager's records
                        }
                        catch
                        {
                            // Users that cannot be resolved are left out of the group.
                            ; // ignore the not found users
                        }
                    }
                    // The group is closed only if at least one user was added. With none, the And
                    // on the last field criterion is cleared below, so no user limit applies.
                    if (queryList.Count > firstUser)
                        queryList[queryList.Count - 1].RightParentheses++;
                }

                // The final criterion must not connect to anything further.
                queryList[queryList.Count - 1].LogicalOperator = LogicalOperator.None;
                // Runs the lookup and reads the matching contacts in the order given by
                // ac.Contacts.SortBy_FirstNameSurname.
                var contacts = ac.actfwk.Lookups.LookupContactsReplace(queryList.ToArray(), false, true).GetContacts(ac.Contacts.SortBy_FirstNameSurname);

                int count = contacts.Count;
                log.WriteLine(String.Format("[#] Found {0} contact{1}", count, (count == 1) ? "" : "s"));
                Console.Out.WriteLine(string.Format("[#] Found {0} contact{1}", count, (count == 1) ? "" : "s"));

                History ch = null;

                // The current user's own contact record, offered to the merge as the sender's
                // details.
                Contact myrec = ac.Users.get_MyRecord();
                ActClass_TextMerge tm = new ActClass_TextMerge(this.ac);
                // Any ".md" in the template path makes this a merged template, built per contact;
                // other paths are passed to the sender as they are.
                bool isTemplate = current.Template.Contains(".md");
                foreach (Contact con in contacts)
                {
                    log.WriteLine(String.Format("[x] Contact {0} from company {1}", con.FullName, con.Company, ""));
                    Console.WriteLine(string.Format("[x] Contact {0} from company {1} [Did not get Trigger Field: {2}]", con.FullName, con.Company, ""));

                    String file = current.Template;
                    if (isTemplate)
                    {
                        //
                        // MERGE TEXT
                        //
                        Company c2;
                        // A contact with no linked company is merged with a null company.
                        if (con.CompanyID != Guid.Empty)
                            c2 = ac.Companies.getCompanyBy_ID(con.CompanyID.ToString());
                        else
                            c2 = null;

                        // Returns the path of a merged file for this contact, built with the
                        // user's time zone; the existence test below decides whether it can be
                        // used.
                        file = tm.MergeText_CurlyBackets(current.Template, con, c2, (Group)null, (Opportunity)null, (Activity)null, myrec, '.', users_timezone);

                        if (File.Exists(file))
                            log.WriteLine(String.Concat("[*] Using merged text file: ", file, " for SMS"));
                        else
                        {
                            log.WriteLine(String.Concat("[E!] Can't find merged template file: ", file, " for SMS\n Exception: does contact have the trigger fields populated ... DateTime?"));
                            // Without a merged file this contact gets no message and no duplicate
                            // check.
                            continue; // can't find the file ... contact doesn't have the fields populated
                        }
                    }

                    //
                    // SEND TEXT MESSAGE
                    //
                    // The date is that of the first trigger field within the searched dates.
                    DateTime field_date = startFrom.Value;
                    foreach (string fieldName in triggerFieldNames)
                    {
                        try
                        {
                            // A field that cannot be read as a date is skipped.
                            DateTime d = ac.Contacts.getField_DateTime(con, fieldName);
                            // The upper bound is endBy in range mode and startFrom otherwise,
                            // where the field date must equal startFrom. If no field qualifies,
                            // field_date stays at startFrom.
                            if (d.Date >= startFrom.Value.Date && d.Date <= (afterDecl ? endBy : startFrom).Value.Date) { field_date = d; break; }
                        }
                        catch
                        {
                            ;
                        }
                    }

                    // Key is " <Trigger_FieldNames>_<yyyy-MM-dd>", with a leading space, so one
                    // field date gets one message whatever day the run happens.
                    String send_id_string = String.Format(" {0}_{1}", current.Trigger_FieldNames, field_date.ToString("yyyy-MM-dd"));
                    // The merged file path is checked; the contact overload strips its folder for
                    // the SpecialInfo search.
                    bool exists = this.HasMessageBeenSent(con, send_id_string, file, out ch);
                    // A match with a history is logged as already sent below; a match without one,
                    // which includes a failed check, is skipped silently.
                    if (!exists || (exists && ch != null))
                    {
                        try
                        {
                            string response = string.Empty;
                            if (exists)
                            {
                                log.WriteLine("[x] Already sent '" + send_id_string + "'");
                                continue;
                            }

                            // The response line stands in for the send so the log still shows each
                            // contact that would have been texted.
                            if (!this.EnableSendMessages)
                            {
                                response += "[!] EnableSendMessages = false\n";
                            }
                            else
                            {
                                Console.Out.WriteLine(string.Format("[*] Preparing SMS msg to {0}/{1}", con.FullName, con.Company));
                                // A new message id for every send.
                                uint message_id = this.sms.generateMessageID();
                                Console.Out.WriteLine("[_] message id      : {0}", message_id);

                                string gsm;
                                // ch is null on this path, because the check only fills it when it
                                // returns true. The text is the template content, or null for
                                // deadline.md, and the number comes from the Mobile Phone field.
                                bool result = sms.SendSingleSMS_Alert(con, send_id_string, ch, file,
                                  current.SendTo, this.fieldDescriptor.DisplayName, message_id, text, RecordHistory.FullHistoryDetails, users_timezone, out response, out gsm); 

                                if (result)
                                    Console.Out.WriteLine(string.Format("[/] Sent SMS msg to {0}/{1}", con.FullName, con.Company));
                                else
                                    Console.Out.WriteLine(string.Format("[E!] SMS msg not sent to {0}/{1}: {2}", con.FullName, con.Company, gsm));
                            }

                            // Logged for both real and disabled sends; gsm only appears on the
                            // console on failure.
                            log.WriteLine(response);
                            Console.WriteLine(response);
                        }
                        catch (Exception oops_send)
                        {
                            // A failed send for one contact is logged and the loop goes on to the
                            // next contact.
                            log.WriteLine(String.Format("SMS not sent in doSMSClass2s for {0}/{1}: {2}", con.FullName, con.Company, oops_send.Message));
                            Console.WriteLine(String.Format("[E!] SMS not sent in doSMSClass2s for {0}/{1}: {2}\n{3}", new object[] { con.FullName, con.Company, oops_send.Message, oops_send.StackTrace }));
                        }
                    }
                }
            }
            catch (Exception oops_outer)
            {
                log.WriteLine(String.Format("[E!] doFieldAlerts: {0} :\n{1}\n{2}", oops_outer.Message, oops_outer.StackTrace, oops_outer.TargetSite));
                Console.Error.WriteLine(String.Format("[E!] doFieldAlerts: {0} :\n{1}\n{2}", oops_outer.Message, oops_outer.StackTrace, oops_outer.TargetSite));
            }
        }

        //---------------------------------------------------------------------------
        private void doActivityAlerts(Alert_Settings current, DateTime local_start, DateTime local_end, string text)
        {
            try
            {
                List<ActivityComparisonFilterCriteria> activityFilter;
                ActivityComparisonFilterCriteria cr;
                string[] activityTypes;
                ActivityType at;
                List<ActivityAccessor> salesTeamGrantors;
                List<Guid> userIDs;
                string[] users;
                ActivityInFilterCriteria accr;

                activityFilter = new List<ActivityComparisonFilterCriteria>();
                // Configured type names are resolved one by one; names that are not found are
                // dropped without logging.
                activityTypes = current.Get_ActivityTypes();
                for (int i = 0; i < activityTypes.Length; i++)
                {
                    string tmp = activityTypes[i];
                    // Only types that exist go into the OR clause of activity type ids.
                    at = ac.Activities.get_ActivityType(tmp);
                    if (at != null) 
                    {
                        cr = new ActivityComparisonFilterCriteria(leftHandSideProperty, ComparisonFilterCriteria.Operation.Equal, at.ActivityTypeId);
                        activityFilter.Add(cr);
                    }
                }

                salesTeamGrantors = new List<ActivityAccessor>();
                userIDs = new List<Guid>();
                users = current.Get_Usernames();

                // Prepare a list of the users
                foreach (string i in users) 
                { 
                    try 
                    {
                        // The user's id is added before the grantor lookup. If that lookup throws,
                        // the id stays in userIDs with no matching grantor.
                        userIDs.Add(ac.Users.getUser(i, false).ID);
                        // The calendar-delegate grantor entry for the user decides whose calendars
                        // GetActivitiesForCalendar reads.
                        salesTeamGrantors.Add((ActivityAccessor)ac.actfwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(ac.Users.getUser(i, false).ID)); // SalesTeam.Grantors
                    }
                    catch (Exception) 
                    { 
                        // An unknown user is logged and left out of both lists.
                        log.WriteLine(String.Format("[E!] User {0} not found", i)); 
                    }
                }

                // Stops only when users were listed and none resolved. With no users listed,
                // processing goes on with empty lists.
                if (users != null && users.Length != 0  && userIDs.Count == 0)
                {
                    log.WriteLine("[E!] No Users Found. Leaving without sending any messages.");
                    return;
                }

                // Built from the resolved ids but not passed to the activity query.
                accr = new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.AccessorId), userIDs.ToArray());
                DateTime start = DateTime.Now;
                // Example: now 09:00, Lead_Time 60 and Task_Frequency 15 give 10:14, and +1 gives
                // 10:15, so this run covers activities starting up to the next run plus the lead
                // time.
                DateTime nextRun = DetermineNextRun(start.AddMinutes(current.Lead_Time), this.settings.Task_Frequency, current.Lead_Time, local_start, local_end);
                nextRun = nextRun.AddMinutes(1);

                // Use a lead minutes below 24 hrs
                if (current.Lead_Time_String == "FROM END OF DAY")
                {
                    // "FROM END OF DAY" replaces the computed end with 23:59 today, covering the
                    // rest of the day.
                    DateTime dt_tmp = DateTime.Today;
                    dt_tmp = dt_tmp.AddHours(23);
                    nextRun = dt_tmp.AddMinutes(59);
                }

                log.WriteLine(String.Concat("[R] Send Start: ", start.ToString(@"dd/MM/yyyy HH:mm"), " (Sent Credits now);", nextRun.ToString(@"dd/MM/yyyy HH:mm")));
                Console.Out.WriteLine("[R] Send Start: " + start.ToString(@"dd/MM/yyyy HH:mm"));
                Console.Out.WriteLine("[R] Send End  : " + nextRun.ToString(@"dd/MM/yyyy HH:mm"));

                if (current.Lead_Time_Cutoff != null)
                {
                    log.WriteLine(String.Format("[CO] Use Lead_Time_Cutoff of {0} minutes", current.Lead_Time_Cutoff.Value));
                    Console.Out.WriteLine(String.Format("[CO] Use Lead_Time_Cutoff of {0} minutes", current.Lead_Time_Cutoff.Value));
                }
                // Keeps activities of any configured type whose Accepted field equals 0, on the
                // grantors' calendars, between now and nextRun.
                Activity[] theActs = ac.actfwk.Activities.GetActivitiesForCalendar(
                    new IActivityFilterCriteria[] 
                    {
                        new ActivityFilterClause(activityFilter.ToArray(), FilterClause.LogicalConnector.OR),
                        new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.Accepted), ComparisonFilterCriteria.Operation.Equal, 0)
                    }
                    , salesTeamGrantors.ToArray(), false,
                    start, nextRun
                    );
                int count = theActs.Length;

                log.WriteLine(String.Format("[#] Found {0} activit{1} ", count, (count == 1) ? "y" : "ies"));
                Console.Out.WriteLine(string.Format("[#] Found {0} activit{1} ", count, (count == 1) ? "y" : "ies"));

                History ch = null;
                ActClass_TextMerge tm = new ActClass_TextMerge(this.ac);
                foreach (Activity val in theActs)
                {
                    // Cleared activities are skipped without logging.
                    if (val.IsCleared) { continue; }
                    ActivityRecurSpec recurSpec = val.RecurSpec;
                    string isRecurring = recurSpec != null ? recurSpec.ToString() : "";
                    // Recurrence text other than empty or "None" marks the activity as recurring;
                    // such activities are skipped below.
                    bool hasRecurring = !String.IsNullOrWhiteSpace(isRecurring) && isRecurring != "None";
                    // The recurrence text is logged for every uncleared activity, as a blank line
                    // when there is none.
                    this.log.Write(isRecurring + "\r\n");

                    // Builds " name/company" pairs for every attendee, used only in log and
                    // console lines.
                    String attendees = "";
                    foreach (ActivityContact m in val.ActivityContacts)
                    {
                        attendees += String.Format(" {0}/{1}", (string)m.DisplayName, (string)m.CompanyName);
                    }

                    if (val.IsPrivate)
                    {
                        // Private activities are logged and never sent.
                        this.log.WriteLine("[x] Ignored private activity {0} at {1}, {2}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                        Console.WriteLine("[x] Ignored private activity {0} at {1} [Attendees: {2}]", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                    }
                    else
                    {
                        if (current.Lead_Time_Cutoff != null)
                        {
                            // Minutes from now until the activity starts; already-started
                            // activities give a negative value.
                            double mins_from_now = (val.OccurTime - DateTime.Now).TotalMinutes;
                            // Example: cutoff 30 and an activity 20 minutes away gives 20 < 30, so
                            // it is skipped. Past activities are always under the cutoff.
                            if (mins_from_now < current.Lead_Time_Cutoff.Value)
                            {
                                this.log.WriteLine("[x] Ignored in lead time cutoff zone {0} at {1}, {2}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                                Console.WriteLine("[x] Ignored in lead time cutoff zone {0} at {1} [Attendees: {2}]", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                                continue;
                            }
                        }

                        // Timeless activities are sent only when IncludeTimeless is set.
                        if (!current.IncludeTimeless && val.IsTimeless)
                        {
                            this.log.WriteLine("[x] Ignored Timeless activity {0} at {1}, {2}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                            Console.WriteLine("[x] Ignored Timeless activity {0} at {1}[Attendees: {2}]", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                        }
                        else if (hasRecurring)
                        {
                            this.log.WriteLine("[x] Ignored Recurring activity {0} at {1}, {2}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                            Console.WriteLine("[x] Ignored Recurring activity {0} at {1} [Attendees: {2}]", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees);
                        }
                        else
                        {
                            // Checks by Regarding marker, then by the contact history of the first
                            // attendee, using the template path from the settings.
                            bool exists = this.HasMessageBeenSent(val, users_timezone, current.Template, out ch);
                            // A match with a history is logged as already sent below; a match
                            // without one, including a failed check or a " [SMS]" Regarding, is
                            // skipped without a log line.
                            if (!exists || (exists && ch != null))
                            {
                                string response = string.Empty;
                                try
                                {
                                    this.log.WriteLine(String.Format("[*] Procesing {0}  {1}  {2}   {3}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees, (exists == true) ? "*** Resent" : ""));
                                    Console.WriteLine(String.Format("[*] Processing {0} at {1} [Attendees: {2}]", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees));

                                    // Stops here for every match, so a found history is never sent
                                    // again by this method.
                                    if (exists)
                                    {
                                        this.log.WriteLine(String.Format("[x] Already sent {0} at {1}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm")));
                                        continue;
                                    }

                                    // SendTo is tested for marker text: "User" texts the users,
                                    // and "~" texts the activity's contacts. Both can apply to one
                                    // activity.
                                    if (current.SendTo.Contains("User"))
                                    {
                                        if (!this.EnableSendMessages)
                                        {
                                            response += "[!] EnableSendMessages = false\n";
                                            log.WriteLine(response);
                                            Console.WriteLine(response);
                                        }
                                        else
                                        {
                                            // The user send is logged here; when a "~" send
                                            // follows, its response replaces this one before the
                                            // shared log lines below.
                                            sms.SendSingleSMS_Alert_ToUser(val, ch, current.Template,
                                            current.SendTo, this.fieldDescriptor.DisplayName, sms.generateMessageID(), text, RecordHistory.FullHistoryDetails, users_timezone, out response);
                                            log.WriteLine(response);
                                            Console.WriteLine(response);
                                        }
                                    }

                                    if (current.SendTo.Contains("~"))
                                    {
                                        string gsmnumber;
                                        this.sms.SendSingleSMS_Alert(val, ch, current.Template,
                                            current.SendTo, fieldDescriptor.DisplayName, this.sms.generateMessageID(), text, RecordHistory.FullHistoryDetails, users_timezone, out response, out gsmnumber, this.EnableSendMessages);
                                    }
                                    // Logs the latest response, a blank line when SendTo has
                                    // neither marker.
                                    log.WriteLine(response);
                                    Console.WriteLine(response);
                                }
                                catch (Exception oops_act_send)
                                {
                                    // Whatever response text was built before the failure is
                                    // logged ahead of the error.
                                    log.WriteLine(response);
                                    Console.WriteLine(response);
                                    log.WriteLine(String.Format("[!] Exception in Sending Alert {0} {1} {2} : {3}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees, oops_act_send.Message));
                                    Console.WriteLine(String.Format("[!] Exception in Sending Alert {0} {1} {2}\n : {3}\n{4}", val.Regarding, val.OccurTime.ToString("dd/MM/yyyy HH:mm"), attendees, oops_act_send.Message, oops_act_send.StackTrace));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception oops_outer)
            {
                log.WriteLine(String.Format("[E!] doActivityAlerts:\n {0}\n{1}\n", oops_outer.Message, oops_outer.StackTrace));
                Console.Error.WriteLine(String.Format("[E] doActivityAlerts:\n {0}\n{1}\n", oops_outer.Message, oops_outer.StackTrace));
            }
        }

        // Processing only contacts with the matching values in this specific field
        //---------------------------------------------------------------------------
        private bool Is_Anniversary(Alert_Settings current, DateTime local_start, Contact c, DateTime field_date)
        {
            int? days_delta = null;
            int? months_delta = null;
            int? years_delta = null;
            string anniversary = current.Anniversary;
            // Anniversary text such as "7", "3 months" or "1 year" sets the repeat period.
            bool processing = !string.IsNullOrWhiteSpace(anniversary);

            if (!processing || anniversary == "0")
                return false;

            // Processing the anniversary
            string[] arrvalue = anniversary.Split(new char[] { ' ' }, 2);
            // Parsed the same way as AddLeadTime: a "year…" unit sets years, "month…" sets months,
            // anything else counts as days. Bad numbers throw to the caller's catch.
            if (arrvalue.Length > 1 && !string.IsNullOrWhiteSpace(arrvalue[1]) && arrvalue[1].ToLower().StartsWith("year", StringComparison.OrdinalIgnoreCase))
                years_delta = Convert.ToInt16(arrvalue[0]);
            else if (arrvalue.Length > 1 && !string.IsNullOrWhiteSpace(arrvalue[1]) && arrvalue[1].ToLower().StartsWith("month", StringComparison.OrdinalIgnoreCase))
                months_delta = Convert.ToInt16(arrvalue[0]);
            else
                days_delta = Convert.ToInt16(arrvalue[0]);
            // The period is logged once for each field tested.
            log.WriteLine("[!] Anniversary '{0}' : months={1} days={2} years={3}", anniversary, months_delta, days_delta, years_delta);

            // The field's own date is never an anniversary. local_start is the machine-adjusted
            // window start, whose date can be the day before today.
            if (local_start.Date == field_date.Date)
                return false;

            // Days mode: whole days from the field date, divided by the period with no remainder.
            if (days_delta.HasValue)
            {
                // Both sides are taken at midnight, so TotalDays is a whole number.
                TimeSpan delta = local_start.Date - field_date.Date;
                // Example: field date D, local_start D + 14 and period 7 give 14 % 7 = 0, a match.
                // A period of 0 gives NaN, which never equals 0.
                double modulus = delta.TotalDays % days_delta.Value;
                log.WriteLine(String.Format("[x] Testing '{0}' == '{1}' delta '{2}' days", local_start.Date.ToShortDateString(), field_date.Date.ToShortDateString(), delta.TotalDays));
                // Returns here, so months and years are not tried in days mode.
                return modulus == 0;
            }

            if (months_delta.HasValue)
            {
                // A calendar-month count computed only for the log line below; the test uses the
                // helper's result.
                int years = local_start.Date.Year - field_date.Date.Year;
                int months = years * 12 + local_start.Date.Month - field_date.Date.Month;
                log.WriteLine("[x] Testing '{0}' == '{1}' delta '{2}' months", local_start.Date.ToShortDateString(), field_date.Date.ToShortDateString(), months);

                // Month difference from the field date to local_start, given by the ActClass2
                // helper.
                double month_difference = ActClass2.ReturnDiffereceBetweenTwoDatesInMonths(field_date, local_start);
                log.Write("[x] Testing '{0}' == '{1}' month difference '{2}'", local_start.Date.ToShortDateString(), field_date.Date.ToShortDateString(), month_difference);
                // A remainder under 1 means the whole-month part is a multiple of the period; the
                // day checks below then decide.
                double modulus = month_difference % months_delta.Value;
                log.Write(" modulus {0}\r\n", modulus);

                // Example: period 3 and a difference of 6.0 give modulus 0, so the day of month is
                // compared next.
                if (modulus < 1)
                {
                    // Same day of month means the anniversary is today.
                    if (local_start.Date.Day == field_date.Date.Day)
                    {
                        log.WriteLine("[x] Anniversary day matched");
                        return true;
                    }

                    // Field day does not exist in this month: use the last day of the month
                    int days_in_month = DateTime.DaysInMonth(local_start.Date.Year, local_start.Date.Month);
                    // Example: field on the 31st and a 30-day month: the 30th matches.
                    if (field_date.Date.Day > days_in_month && local_start.Day == days_in_month)
                    {
                        log.WriteLine("[x] Anniversary matched on last day of the month");
                        return true;
                    }
                }
                return false;
            }

            // Years mode: same month and day, and the year difference a multiple of the period.
            // Example: period 5 matches 5, 10 and 15 years on.
            if (years_delta.HasValue)
            {
                if (local_start.Month == field_date.Month && local_start.Day == field_date.Day)
                    return (local_start.Year - field_date.Year) % years_delta == 0;

                // 29th February falls on the 28th in other years
                if (field_date.Month == 2 && field_date.Day == 29 && local_start.Day == 28 && local_start.Month == 2)
                    return (local_start.Year - field_date.Year) % years_delta == 0;
            }

            // Reached when the period test fails or the day does not match.
            return false;
        }

        //---------------------------------------------------------------------------
        private void doFieldAnniversaryAlerts(Alert_Settings current, DateTime local_start, DateTime local_end, string text)
        {
            try
            {
                // The window end below uses Lead_Time as minutes; Lead_Time_String is not read in
                // this method.
                DateTime start = DateTime.Now;
                // The resulting window end is not used below.
                DateTime nextRun = DetermineNextRun(start.AddMinutes(current.Lead_Time), this.settings.Task_Frequency, current.Lead_Time, local_start, local_end);
                // Computed but not read later in this method.
                bool afterDecl = current.Days_To != null && current.Days_From != null;

                // Get contacts dynamic
                DateTime? startFrom = (!current.Trigger_After ? DateTime.Today.AddMinutes(current.Lead_Time) : DateTime.Today.AddMinutes(-1 * current.Lead_Time));                // From : don't search without start date

                // are we retrospective?
                if (current.Days_From != null) startFrom = DateTime.Today.AddDays(!current.Trigger_After ? current.Days_From.Value : -1 * current.Days_From.Value);

                // use of end date
                DateTime? endBy = current.Days_To != null ? DateTime.Today.AddDays(!current.Trigger_After ? current.Days_To.Value : -1 * current.Days_To.Value) : (DateTime?)null;  // To: by now

                // No date is logged here, because matching is decided per contact by
                // Is_Anniversary.
                log.WriteLine("[!] Trigger Fields: '" + current.Trigger_FieldNames + "' Anniversary: '" + current.Anniversary + "' for User '" + current.Users);

                // With no trigger fields the method returns without a log line.
                string[] triggerFieldNames = current.Get_TriggerFields();
                // The query below needs at least one field name.
                if (triggerFieldNames is null || triggerFieldNames.Length == 0) return;
                List<Criteria> queryList = new List<Criteria>();
                foreach (var fieldName in triggerFieldNames)
                {
                    try
                    {
                        // A local descriptor shadows the Mobile Phone field used for sending; the
                        // send below still reads the field.
                        ContactFieldDescriptor fieldDescriptor = ac.Contacts.getFieldDescriptor(fieldName);
                        // Selects contacts whose field date is on or before the window start day,
                        // fields joined by Or. Example: "(A <= d OR B <= d)". The anniversary
                        // itself is tested in code per contact.
                        queryList.Add(new Criteria(LogicalOperator.Or, 0, 0, ac.actfwk.Lookups.GetCriteriaColumn(fieldDescriptor), OperatorEnum.LessThanOrEqual, local_start.Date.ToString("yyyy-MM-dd")));
                    }
                    catch (Exception oops_inner)
                    {
                        log.WriteLine(String.Format("[E!]  {0}:\n {1} in fieldname = {2}", oops_inner.Message, oops_inner.StackTrace, fieldName));
                        Console.Error.WriteLine(String.Format("[E!]  {0}:\n {1} in fieldname = {2}", oops_inner.Message, oops_inner.StackTrace, fieldName));
                    }
                }
                // Every field name failed to resolve, so there is nothing to search.
                if (queryList.Count == 0)
                {
                    log.WriteLine("[E!] No Query Build for Dyn and RetrospElement, Check Configuration");
                    Console.Error.WriteLine("[E!] No Query Build for Dyn and RetrospElement, Check Configuration");
                    return;
                }

                // Same grouping as doFieldAlerts: field tests in one pair, then user tests in
                // another.
                queryList[0].LeftParentheses += 1;
                queryList[queryList.Count - 1].RightParentheses += 1;

                //  Common Criteria: They are only concerned with their own record
                var f = ac.actfwk.Contacts.GetRecordManagerFieldDescriptor();
                // The descriptor overload of GetCriteriaColumn, where doFieldAlerts passes table
                // and column names.
                var c = ac.actfwk.Lookups.GetCriteriaColumn(f);
                string[] users = current.Get_Usernames();
                if (users.Length > 0)
                {
                    // The field group and user group are joined by And; users that cannot be
                    // resolved are skipped, and the group closes only when at least one user was
                    // added.
                    queryList[queryList.Count - 1].LogicalOperator = LogicalOperator.And;
                    int firstUser = queryList.Count;
                    for (int j = 0; j < users.Length; j++)
                    {
                        try
                        {
                            User user = ac.Users.getUser(users[j], false);
                            queryList.Add(new Criteria(LogicalOperator.Or, (byte)((queryList.Count == firstUser) ? 1 : 0), 0, c, OperatorEnum.Equals, user.DisplayName)); // only the manager's records
                        }
                        catch
                        {
                            ; // ignore the not found users
                        }
                    }
                    if (queryList.Count > firstUser)
                        queryList[queryList.Count - 1].RightParentheses++;
                }

                // Clears the connector on the last criterion so the query ends there.
                queryList[queryList.Count - 1].LogicalOperator = LogicalOperator.None;
                // Sorted as in doFieldAlerts; each contact is then tested field by field.
                var contacts = ac.actfwk.Lookups.LookupContactsReplace(queryList.ToArray(), false, true).GetContacts(ac.Contacts.SortBy_FirstNameSurname);

                int count = contacts.Count;
                log.WriteLine(String.Format("[#] Found {0} contact{1} in '{2}'", count, (count == 1) ? "" : "s", current.Trigger_FieldNames));
                Console.Out.WriteLine(string.Format("[#] Found {0} contact{1} in '{2}'", count, (count == 1) ? "" : "s", current.Trigger_FieldNames));

                History ch = null;
                foreach (Contact con in contacts)
                {
                    log.WriteLine(String.Format("[x] Found {0} from company {1}", con.FullName, con.Company));
                    Console.WriteLine(string.Format("[!] Found {0} from company {1}", con.FullName, con.Company));

                    // Each trigger field is read in turn; the first whose date has its
                    // anniversary today is taken. An empty or unreadable field is skipped.
                    DateTime field_date = startFrom.Value;
                    // Stays false unless some trigger field passes Is_Anniversary, and only then
                    // is the contact sent to.
                    bool anniversary = false;

                    // Get field value
                    foreach (string fieldName in triggerFieldNames)
                    {
                        try
                        {
                            // An unreadable field moves on to the next field.
                            field_date = ac.Contacts.getField_DateTime(con, fieldName);
                        }
                        catch
                        {
                            continue;
                        }
                        // DateTime.MinValue is taken as an empty field and is never tested.
                        anniversary = field_date != DateTime.MinValue && Is_Anniversary(current, local_start, con, field_date);
                        if (anniversary) break;
                    }
                    // Contacts with no anniversary today are skipped without a log line.
                    if (!anniversary) continue;

                    // Key "<fields> --ts <field date> ~ <window start date>". It includes today's
                    // date, so each anniversary gets its own message while a second run on the
                    // same day finds the first history.
                    String send_id_string = String.Format("{0} --ts {1} ~ {2}", current.Trigger_FieldNames, field_date.ToString("yyyy-MM-dd"), local_start.ToString("yyyy-MM-dd"));
                    // The template path from the settings is checked; no per-contact merge happens
                    // in this method.
                    bool exists = this.HasMessageBeenSent(con, send_id_string, current.Template, out ch);
                    // Unlike the other searches, a match that has a history is sent again below
                    // with that history passed in. A match without a history is skipped.
                    if (!exists || (exists && ch != null))
                    {
                        try
                        {
                            // " *** resent" marks the case where a history was found.
                            log.WriteLine(String.Format("[*] Processing SMS msg to {0}/{1}{2}", con.FullName, con.Company, (exists == true) ? " *** resent" : ""));
                            Console.WriteLine(String.Format("[*] Processing SMS msg to {0}/{1}{2}", con.FullName, con.Company, (exists == true) ? " *** resent" : ""));

                            string response = string.Empty;
                            // The disabled notice replaces the send, as in doFieldAlerts.
                            if (!this.EnableSendMessages)
                            {
                                response = response + "[!] EnableSendMessages = false\n";
                            }
                            else
                            {
                                Console.Out.WriteLine(string.Format("[*] Preparing SMS msg to {0}/{1}", con.FullName, con.Company));
                                uint message_id = sms.generateMessageID();
                                Console.Out.WriteLine("[_] message id      : {0}", message_id);
                                string gsm;
                                // The found history, or null, goes to the sender together with the
                                // key, the template path and the template text.
                                bool result = this.sms.SendSingleSMS_Alert(con, send_id_string, ch, current.Template, current.SendTo, this.fieldDescriptor.DisplayName, message_id, text, RecordHistory.FullHistoryDetails, users_timezone, out response, out gsm);

                                if (result)
                                    Console.Out.WriteLine(string.Format("[/] Sent SMS msg to {0}/{1}", con.FullName, con.Company));
                                else
                                    Console.Out.WriteLine(string.Format("[E!] SMS msg not sent to {0}/{1}: {2}", con.FullName, con.Company, gsm));
                            }

                            log.WriteLine(response);
                            Console.WriteLine(response);
                        }
                        catch (Exception oops)
                        {
                            // A failed send for one contact is logged and the loop continues with
                            // the next contact.
                            log.WriteLine(String.Format("{0}/{1}: {2}", con.FullName, con.Company, oops.Message));
                            Console.WriteLine(String.Format("!! SMS not sent in doSMSClass2s for {0}/{1} : MSG= '{2} STACK= '{3}'.", new object[] { con.FullName, con.Company, oops.Message, oops.StackTrace }));
                        }
                    }
                }
            }
            catch (Exception oops)
            {
                // Any failure outside the per-contact try, such as in the lookup, ends this
                // alert's search and is logged with its stack trace.
                log.WriteLine(String.Format("[E!] doFieldAnniversaryAlerts:\n {0} : {1}", oops.Message, oops.StackTrace));
                Console.Error.WriteLine(String.Format("[E!] {0} :\n{1}", oops.Message, oops.StackTrace));
            }
        }
    }
}
