/*
 * Holds one alert's settings and turns its stored text into usable values. Delimited text becomes
 * arrays, duration text becomes minutes through the Act activity date-time utilities, and a
 * timezone id becomes a TimeZoneInfo. Lead time can be kept as minutes in Lead_Time or as text in
 * Lead_Time_String, and Get_LeadTimeString prefers the text.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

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
        
        /// <summary>
        /// minutes
        /// </summary>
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
            string[] parts;
            // CRLF is first turned into ';' so that line breaks and semicolons both separate
            // entries, and empty entries are dropped: "a;;b\r\nc" gives ["a","b","c"]. Null or
            // empty input gives an empty array, never null.
            parts = (!string.IsNullOrEmpty(Activity_Types))
                                        ? Activity_Types.Replace("\r\n", ";").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                        : new string[0];
            return parts;
        }

        public string[] Get_TriggerFields()
        {
            string[] parts;
            parts = (!string.IsNullOrEmpty(Trigger_FieldNames))
                        ? Trigger_FieldNames.Replace("\r\n", ";").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        : new string[0];
            return parts;
        }

        public string Get_LeadTimeString()
        {
            // Stored text wins when it has any non-whitespace character; otherwise Lead_Time is
            // formatted, so 90 is passed as a TimeSpan of 1 hour 30 minutes.
            if (!string.IsNullOrWhiteSpace(Lead_Time_String))
            {
                return Lead_Time_String;
            }
            else return Act.Framework.Activities.ActivityDateTimeUtilities.DurationString(new TimeSpan(0, Lead_Time, 0), false);
        }

        public static int Get_LeadTime(string TIME_STRING)
        {
            // Null or whitespace-only text, and the marker "NA", both give 0 minutes.
            var datetimeString = (!string.IsNullOrWhiteSpace(TIME_STRING) && TIME_STRING.Length > 0) ? true : false;
            if (!datetimeString)
            {
                return 0;
            }
            else if (TIME_STRING == "NA") // Alert not available
            {
                return 0;
            }
            else
            {
                // A leading '-' is removed before parsing and then reapplied as the sign, so
                // negative durations give negative minutes; the int cast drops any fractional
                // minutes.
                var negative = TIME_STRING[0] == '-';
                return ((int)Act.Framework.Activities.ActivityDateTimeUtilities.ParseDurationString(TIME_STRING.TrimStart(new char[] { '-' }))
                        .TotalMinutes) * (negative ? -1 : 1);
            }

        }

        public void Set_LeadTime(string TIME_STRING)
        {
            // Unlike Get_LeadTime, no empty, "NA" or sign handling is done here; the text goes
            // straight to the parser.
            Lead_Time = (int)Act.Framework.Activities.ActivityDateTimeUtilities.ParseDurationString(TIME_STRING).TotalMinutes;
        }
        
        public string[] Get_Usernames()
        {
            // Uses the same splitting rule as Get_ActivityTypes.
            var @return = (!string.IsNullOrEmpty(Users))
                            ? Users.Replace("\r\n", ";").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                            : new string[0];
            return @return;
        }

        public TimeZoneInfo Get_Timezone()
        {
            // Any exception from the lookup, such as a null or unknown id, falls back to the
            // machine's local timezone.
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(User_Timezone);
            }
            catch
            {
                return TimeZoneInfo.Local;
            }
        }
    }
}
