/*
 * Turns a string into cleaned text by running it through a fixed chain of substitutions. The
 * patterns and replacements are strings fetched by number from StringResources.Strings. It first
 * applies three literal replacements, then many regular-expression rewrites, several of which
 * insert platform line breaks. A loop then rewrites progressively longer repeated sequences, and a
 * final step deletes U+FEFF and U+00A0 characters and trims the result. If any step throws, the
 * untouched input is returned instead of a partial result.
 */
namespace TextProcessing
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds no state, so concurrent calls to CleanText share nothing but the static regex cache.
    /// </summary>
    internal class TextCleaner
    {
        /// <summary>
        /// Tells the JIT never to inline CleanText into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CleanText(string c)
        {
            string str;
            string str2;
            string html;
            int i;
            try
            {
                // These literal replacements are ordinal and case-sensitive, and they run before
                // any regex sees the text.
                html = c.Replace(StringResources.Strings.FJXR3KWvpK(10408), StringResources.Strings.FJXR3KWvpK(10414));
                html = html.Replace(StringResources.Strings.FJXR3KWvpK(10420), StringResources.Strings.FJXR3KWvpK(10426));
                html = html.Replace(StringResources.Strings.FJXR3KWvpK(10432), string.Empty);
                // Only this regex step is case-sensitive. All the later ones pass
                // RegexOptions.IgnoreCase.
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10438), StringResources.Strings.FJXR3KWvpK(10450));
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10456), StringResources.Strings.FJXR3KWvpK(10494), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10510), StringResources.Strings.FJXR3KWvpK(10560), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10578), string.Empty, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10620), StringResources.Strings.FJXR3KWvpK(10662), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10682), StringResources.Strings.FJXR3KWvpK(10736), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10758), string.Empty, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10808), StringResources.Strings.FJXR3KWvpK(10848), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10866), StringResources.Strings.FJXR3KWvpK(10918), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10938), string.Empty, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(10984), StringResources.Strings.FJXR3KWvpK(11018), RegexOptions.IgnoreCase);
                // Environment.NewLine is "\r\n" on Windows and "\n" elsewhere, so the line breaks
                // in the output depend on the host platform.
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11024), Environment.NewLine, RegexOptions.IgnoreCase);
                html = html.Replace(StringResources.Strings.FJXR3KWvpK(11052), Environment.NewLine);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11068), Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11096), Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11132), Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11166), Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11198), string.Empty, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11216), StringResources.Strings.FJXR3KWvpK(11222), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11228), StringResources.Strings.FJXR3KWvpK(11244), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11254), StringResources.Strings.FJXR3KWvpK(11274), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11280), StringResources.Strings.FJXR3KWvpK(11300), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11306), StringResources.Strings.FJXR3KWvpK(11324), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11336), StringResources.Strings.FJXR3KWvpK(11354), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11360), StringResources.Strings.FJXR3KWvpK(11372), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11378), StringResources.Strings.FJXR3KWvpK(11390), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11396), StringResources.Strings.FJXR3KWvpK(11412), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11422), StringResources.Strings.FJXR3KWvpK(11436), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11446), string.Empty, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11470), Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11494), StringResources.Strings.FJXR3KWvpK(11518), RegexOptions.IgnoreCase);
                // Here a newline is appended after the replacement text, and the next step puts
                // one before it.
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11526), StringResources.Strings.FJXR3KWvpK(11550) + Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11556), Environment.NewLine + StringResources.Strings.FJXR3KWvpK(11580), RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11586), Environment.NewLine, RegexOptions.IgnoreCase);
                html = Regex.Replace(html, StringResources.Strings.FJXR3KWvpK(11610), Environment.NewLine + StringResources.Strings.FJXR3KWvpK(11628), RegexOptions.IgnoreCase);
                // These two seed sequences are the starting points that the loop lengthens on
                // every pass.
                str = StringResources.Strings.FJXR3KWvpK(11634);
                str2 = StringResources.Strings.FJXR3KWvpK(11644);
                // The bound html.Length is re-read on every pass. Replacements that shrink the
                // text also cut the number of passes: a 10-character string that shrinks to 4
                // after pass 0 stops once i reaches 4. Once the grown sequence is longer than the
                // text, it can no longer match.
                for (i = 0; i < html.Length; i++)
                {
                    html = html.Replace(str, Environment.NewLine + Environment.NewLine);
                    html = html.Replace(str2, StringResources.Strings.FJXR3KWvpK(11658));
                    // Each pass appends a fixed suffix, so pass n looks for the seed followed by n
                    // copies of that suffix.
                    str += StringResources.Strings.FJXR3KWvpK(11670);
                    str2 += StringResources.Strings.FJXR3KWvpK(11676);
                }
                // A null, empty or whitespace-only result skips this block and is returned
                // untrimmed.
                if (!string.IsNullOrWhiteSpace(html))
                {
                    // U+FEFF is the zero-width no-break space, also used as a byte order mark.
                    // U+00A0 is the no-break space. Both are deleted outright rather than turned
                    // into ordinary spaces.
                    string oldValue = char.ConvertFromUtf32(0xfeff);
                    string str6 = char.ConvertFromUtf32(160);
                    html = html.Replace(oldValue, "");
                    html = html.Replace(str6, "");
                    // Trimming removes leading and trailing whitespace, including line breaks
                    // inserted by the earlier steps.
                    html = html.Trim();
                }
                return html;
            }
            catch (Exception exception)
            {
                // Only the exception message is written to standard error. The caller receives the
                // original input and cannot tell that cleaning failed.
                Console.Error.WriteLine(exception.Message);
                return c;
            }
        }
    }
}
