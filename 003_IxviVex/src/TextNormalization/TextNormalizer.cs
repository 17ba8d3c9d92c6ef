/*
 * Rewrites a string through a fixed chain of literal and regular-expression replacements, then a
 * marker-collapsing loop, then removal of byte order marks and non-breaking spaces. NormalizeText
 * drives the whole pass. Most search, pattern and replacement strings are fetched by number from
 * StringTable.StringTable.WBPbIhuf66, and each step reads the text the previous step produced, so
 * the order of steps decides the result. The small object-typed helpers below wrap string.Replace,
 * Regex.Replace, concatenation, Environment.NewLine and error output, casting their arguments back
 * to the types they need. No state is kept between calls.
 */
using System;
using System.Text.RegularExpressions;

namespace TextNormalization
{
    internal class TextNormalizer
    {
        /// <summary>
        /// Returns the normalized text, or the untouched input if any step throws. An empty input
        /// skips the loop and returns an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string NormalizeText(string input)
        {
            // A null input makes the first Replace call throw, so the catch below writes the
            // message and the method returns null.
            try
            {
                // string.Replace compares ordinally, so these first literal steps are
                // case-sensitive, unlike the regex steps that pass IgnoreCase.
                var text = input.Replace(StringTable.StringTable.WBPbIhuf66(21856), StringTable.StringTable.WBPbIhuf66(21862));

                text = (string) ReplaceText(text, StringTable.StringTable.WBPbIhuf66(21868), StringTable.StringTable.WBPbIhuf66(21874));
                // Deletes every occurrence of the fetched string, not just the first.
                text = text.Replace(StringTable.StringTable.WBPbIhuf66(21880), string.Empty);
                // Regex.Replace reads the fetched replacement as a substitution pattern, so a "$1"
                // in it inserts a captured group rather than literal text.
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(21886),
                    StringTable.StringTable.WBPbIhuf66(21898));
                text = (string) RegexReplace(text, StringTable.StringTable.WBPbIhuf66(21904),
                    StringTable.StringTable.WBPbIhuf66(21942), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(21958),
                    StringTable.StringTable.WBPbIhuf66(22008), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text, StringTable.StringTable.WBPbIhuf66(22026),
                    string.Empty, RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22068),
                    StringTable.StringTable.WBPbIhuf66(22110), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22130),
                    StringTable.StringTable.WBPbIhuf66(22184), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22206), string.Empty,
                    RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22256),
                    StringTable.StringTable.WBPbIhuf66(22296), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22314),
                    StringTable.StringTable.WBPbIhuf66(22366), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text, StringTable.StringTable.WBPbIhuf66(22386),
                    string.Empty, RegexOptions.IgnoreCase);

                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22432),
                    StringTable.StringTable.WBPbIhuf66(22466), RegexOptions.IgnoreCase);
                // Environment.NewLine and GetNewLine yield the same string ("\r\n" on Windows,
                // "\n" elsewhere), so steps that use either form produce identical line breaks.
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22472),
                    Environment.NewLine, RegexOptions.IgnoreCase);
                text = text.Replace(StringTable.StringTable.WBPbIhuf66(22500),
                    (string) GetNewLine());

                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22516), Environment.NewLine,
                    RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22544),
                    (string) GetNewLine(), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22580),
                    (string) GetNewLine(), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22614), Environment.NewLine,
                    RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22646),
                    string.Empty, RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22664),
                    StringTable.StringTable.WBPbIhuf66(22670),
                    RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22676),
                    StringTable.StringTable.WBPbIhuf66(22692), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22702),
                    StringTable.StringTable.WBPbIhuf66(22722), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22728),
                    StringTable.StringTable.WBPbIhuf66(22748), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22754),
                    StringTable.StringTable.WBPbIhuf66(22772), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22784),
                    StringTable.StringTable.WBPbIhuf66(22802), RegexOptions.IgnoreCase);

                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22808),
                    StringTable.StringTable.WBPbIhuf66(22820),
                    RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text, StringTable.StringTable.WBPbIhuf66(22826),
                    StringTable.StringTable.WBPbIhuf66(22838), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22844),
                    StringTable.StringTable.WBPbIhuf66(22860), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22870),
                    StringTable.StringTable.WBPbIhuf66(22884), RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22894), string.Empty,
                    RegexOptions.IgnoreCase);
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22918), Environment.NewLine,
                    RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(22942),
                    StringTable.StringTable.WBPbIhuf66(22966), RegexOptions.IgnoreCase);
                // The inserted text is the fetched string followed by a newline, so the match is
                // replaced and a line break is added after it.
                text = (string) RegexReplace(text,
                    StringTable.StringTable.WBPbIhuf66(22974),
                    StringTable.StringTable.WBPbIhuf66(22998) + (string) GetNewLine(),
                    RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(23004),
                    Environment.NewLine + StringTable.StringTable.WBPbIhuf66(23028), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(23034),
                    (string) GetNewLine(), RegexOptions.IgnoreCase);
                text = Regex.Replace(text, StringTable.StringTable.WBPbIhuf66(23058),
                    Environment.NewLine + StringTable.StringTable.WBPbIhuf66(23076),
                    RegexOptions.IgnoreCase);

                // Both markers start as fetched strings and grow on each loop pass, so later
                // passes search for longer sequences.
                string firstMarker = StringTable.StringTable.WBPbIhuf66(23082);
                string secondMarker = StringTable.StringTable.WBPbIhuf66(23092);
                // text.Length is re-read on every pass, and it changes as replacements shrink or
                // grow the text, so the pass count follows the current length rather than the
                // length on entry.
                for (var index = 0; index < text.Length; index++)
                {
                    // Each hit of the first marker becomes two line breaks, for example "\r\n\r\n"
                    // on Windows.
                    text = text.Replace(firstMarker, (string) ConcatText(Environment.NewLine, Environment.NewLine));
                    text = text.Replace(secondMarker, StringTable.StringTable.WBPbIhuf66(23106));
                    // Appending the fetched suffix means that after k passes the marker has had
                    // the suffix added k times.
                    firstMarker = (string) ConcatText(firstMarker, StringTable.StringTable.WBPbIhuf66(23118));
                    secondMarker = secondMarker + StringTable.StringTable.WBPbIhuf66(23124);
                }

                // Whitespace-only or empty text skips this block, so a result made only of spaces
                // is returned without being trimmed.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // U+FEFF is the byte order mark and U+00A0 the non-breaking space, built from
                    // their code points.
                    string byteOrderMark = char.ConvertFromUtf32(65279);
                    string nonBreakingSpace = char.ConvertFromUtf32(160);
                    text = (string) ReplaceText(text, byteOrderMark, "");
                    text = text.Replace(nonBreakingSpace, "");
                    // Trimming comes after the removals, so a leading byte order mark cannot
                    // shield whitespace behind it from Trim.
                    text = text.Trim();
                }

                return text;
            }
            catch (Exception ex)
            {
                // Only the exception message goes to standard error, with no stack trace.
                WriteErrorLine(Console.Error, GetExceptionMessage(ex));
            }

            // Reached only from the catch, so work done before the failure is discarded and the
            // caller gets the original string back.
            return input;
        }

        /// <summary>
        /// Casts all three arguments to string, so a value of any other type throws
        /// InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object value, object oldValue, object newValue) =>
            ((string) value).Replace((string) oldValue, (string) newValue);

        /// <summary>
        /// Same as Regex.Replace with options. An invalid pattern throws ArgumentException, which
        /// NormalizeText catches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RegexReplace(object value, object pattern, object replacement, RegexOptions options) =>
            Regex.Replace((string) value, (string) pattern, (string) replacement, options);

        /// <summary>
        /// Returns Environment.NewLine boxed as object, and callers cast it back to string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNewLine() => Environment.NewLine;

        /// <summary>
        /// Joins two strings. The casts throw on anything that is not a string or null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatText(object first, object second) => (string) first + (string) second;

        /// <summary>
        /// Reads only Message, so inner exceptions and stack traces are not reported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception) => ((Exception) exception).Message;

        /// <summary>
        /// Writes the message and a line terminator to any TextWriter. NormalizeText passes
        /// Console.Error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteErrorLine(object writer, object message) =>
            ((System.IO.TextWriter) writer).WriteLine((string) message);
    }
}
