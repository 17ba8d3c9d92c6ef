// IxviVex.Converters: the conversions that Activities.GetField_String calls (missing). ChangeTimezone and ToPlainText
// hand on to the suite's own ActClass_TextMerge.ChangeTimezone and ActClass2.remove_RichTextFormating.
using System;

namespace IxviVex
{
    public static class Converters
    {
        /// <summary>The time shifted from this machine's time zone to the given one.</summary>
        public static DateTime ChangeTimezone(DateTime date, TimeZoneInfo timezone)
        {
            return ActClass_TextMerge.ChangeTimezone(date, timezone);
        }

        /// <summary>The text without its rich-text formatting.</summary>
        public static string ToPlainText(string text)
        {
            return string.IsNullOrEmpty(text) ? text : ActClass2.remove_RichTextFormating(text);
        }
    }
}
