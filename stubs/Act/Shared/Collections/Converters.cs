// Stand-in for the Act! SDK: conversions of stored values for display (time zones, initials, plain text of
// rich text or HTML). Called members only.
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Act.Shared.Collections
{
    public static partial class Converters
    {
        /// <summary>The local time <paramref name="time"/> in the time zone <paramref name="zone"/> (unchanged when none is given).</summary>
        public static DateTime ChangeTimezone(DateTime time, TimeZoneInfo zone)
        {
            if (zone == null) return time;
            return TimeZoneInfo.ConvertTime(time, time.Kind == DateTimeKind.Utc ? TimeZoneInfo.Utc : TimeZoneInfo.Local, zone);
        }

        /// <summary>The first letter of each word: "Eastern Standard Time" gives "EST".</summary>
        public static string ToInitials(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            return new string(text.Split(new[] { ' ', '\t', '-' }, StringSplitOptions.RemoveEmptyEntries).Select(w => char.ToUpperInvariant(w[0])).ToArray());
        }

        /// <summary>The text of a rich-text (RTF) or HTML value; other text is returned as it is.</summary>
        public static string ToPlainText(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            string t = text.TrimStart();
            if (t.StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                // Drop the header groups (font and colour tables, ...), turn paragraph marks into line breaks, then drop
                // the remaining control words and braces.
                t = Regex.Replace(t, @"\{\\(\*|fonttbl|colortbl|stylesheet|info)[^{}]*(\{[^{}]*\}[^{}]*)*\}", "");
                t = Regex.Replace(t, @"\\(par|line)\b ?", "\n");
                t = Regex.Replace(t, @"\\'([0-9a-fA-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
                t = Regex.Replace(t, @"\\([{}\\])", "$1\u0001");
                t = Regex.Replace(t, @"\\[a-zA-Z]+-?\d* ?", "");
                t = Regex.Replace(t, @"(?<!\u0001)[{}]", "").Replace("\u0001", "");
                return t.Trim('\r', '\n', ' ');
            }
            if (Regex.IsMatch(t, @"<[a-zA-Z/!][^>]*>"))
            {
                t = Regex.Replace(t, @"<(br|/p|/div)\s*/?>", "\n", RegexOptions.IgnoreCase);
                t = Regex.Replace(t, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                t = Regex.Replace(t, @"<[^>]*>", "");
                return WebUtility.HtmlDecode(t).Trim();
            }
            return text;
        }
    }
}
