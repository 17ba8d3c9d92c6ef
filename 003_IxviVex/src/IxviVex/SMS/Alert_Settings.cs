/*
 * Holds the settings for one SMS alert and turns their stored text into usable values. List
 * settings such as activity types, trigger fields and users are each kept as one string whose
 * entries are split on CRLF or semicolons. Lead times move between a minute count and ACT duration
 * text. The configured timezone id is resolved, falling back to the machine's local zone.
 */
using Act.Framework.Activities;
using System;

namespace IxviVex.SMS
{
    public class Alert_Settings
    {
        public string Activity_Types { get; set; }
        public string Trigger_FieldNames { get; set; }
        public string Anniversary { get; set; }
        public bool Trigger_After { get; set; }
        public int? Days_From { get; set; }
        public int? Days_To { get; set; }
        public int Lead_Time { get; set; }
        public string Lead_Time_String { get; set; }
        public int? Lead_Time_Cutoff { get; set; }
        public string Template { get; set; }
        public string Users { get; set; }
        public string SMS_Username { get; set; }
        public string SMS_Password { get; set; }
        public string Task_StartTime { get; set; }
        public string Task_EndTime { get; set; }
        public string User_Timezone { get; set; }
        public string SendTo { get; set; }
        public bool IncludeTimeless { get; set; }
        public bool IncludeRecurring { get; set; }

        public string[] Get_ActivityTypes()
        {
            if (!string.IsNullOrEmpty(Activity_Types))
            {
                // CRLF becomes the semicolon separator, so entries typed one per line and
                // semicolon lists split the same way. RemoveEmptyEntries drops blanks, so
                // "A\r\n\r\nB;" yields two entries.
                string ActTypes = Activity_Types.Replace("\r\n", ";");
                if (!string.IsNullOrEmpty(ActTypes))
                {
                    return ActTypes.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            return new string[0];
        }

        public string[] Get_TriggerFields()
        {
            if(!string.IsNullOrEmpty(Trigger_FieldNames))
            {
                string FieldNames = Trigger_FieldNames.Replace("\r\n", ";");
                if(!string.IsNullOrEmpty(FieldNames))
                {
                    return FieldNames.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            return new string[0];
        }

        public string Get_LeadTimeString()
        {
            // A stored display string wins; otherwise the text is rebuilt from Lead_Time, read as
            // a minute count.
            if (string.IsNullOrWhiteSpace(Lead_Time_String))
                return Act.Framework.Activities.ActivityDateTimeUtilities.DurationString(new TimeSpan(0, Lead_Time, 0), false);
            else
                return Lead_Time_String;
        }

        /// <summary>
        /// Returns minutes. Null, blank and "immediately" give 0.
        /// </summary>
        public static int Get_LeadTime(string TIME_STRING)
        {
            var time = 0;
            if(!string.IsNullOrWhiteSpace(TIME_STRING) && TIME_STRING.Length > 0)
            {
                if(TIME_STRING == "immediately")
                {
                    return 0;
                }
                // The leading '-' is stripped before parsing and re-applied as the sign, so a
                // negated one-hour duration gives -60. The cast truncates TotalMinutes before the
                // sign is applied.
                bool isNeg = TIME_STRING[0] == '-';
                time = (int) Act.Framework.Activities.ActivityDateTimeUtilities.ParseDurationString(TIME_STRING.TrimStart(new char[] { '-' })).TotalMinutes * (isNeg ? -1 : 1);
            }
            return time;
        }

        public void Set_LeadTime(string TIME_STRING)
        {
            // Unlike Get_LeadTime, there is no sign or "immediately" handling: the text goes
            // straight to the parser, and fractional minutes are truncated.
            var time = Act.Framework.Activities.ActivityDateTimeUtilities.ParseDurationString(TIME_STRING);
            this.Lead_Time = (int)time.TotalMinutes;
        }

        public string[] Get_Usernames()
        {
            string userString = "";
            if(!string.IsNullOrEmpty(Users))
            {
                userString = Users.Replace("\r\n", ";");
                if(!string.IsNullOrEmpty(userString))
                {
                    return userString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            return new string[0];
        }

        public TimeZoneInfo Get_Timezone()
        {
            // FindSystemTimeZoneById throws on a null or unknown id, and any exception here falls
            // back to the local zone.
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(this.User_Timezone);
            }
            catch
            {
                return TimeZoneInfo.Local;
            }
        }
    }
}
