/*
 * Converts an HTML fragment to plain text by running a fixed chain of string and regex
 * replacements over it. Entities are replaced or dropped, script tags, style attributes and
 * remaining tags are stripped, and quotes are rewritten. Leftover > characters become line breaks,
 * and a final loop collapses repeated newlines and removes asterisks. The order of steps matters
 * because later patterns match text that earlier ones produce or leave behind. On any exception
 * the input is returned unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
namespace IxviVex
{
    class ActClass_HTML
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToPlainText(string source)
        {
            // Starts null and the catch falls back to source, so null is returned only when source
            // itself is null.
            string result = null;
            try
            {
                result = source.Replace("&nbsp;"
                    , " ");
                result = result.Replace("&#039;", "'");
                result = result.Replace("&lt;", string.Empty);

                // Without IgnoreCase or Singleline this removes only a lowercase script element
                // whose content has no line break; the next two lines then strip leftover script
                // tags in any case, which leaves their content in the text.
                result = Regex.Replace(result,@"(\<script[^>]*>.*?\</script\>)",string.Empty);
                result = Regex.Replace(result, @"(\<script[^>]*>)", string.Empty, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, @"(\</script\>)", string.Empty, RegexOptions.IgnoreCase);
                // Removes from style=" up to but not including the next >, so the tag itself is
                // left for the general tag pattern below.
                result = Regex.Replace(result, @"style=""[^>]*", string.Empty, RegexOptions.IgnoreCase);

                result = Regex.Replace(result
                , @"type=<[^>]*>"
                , string.Empty, RegexOptions.IgnoreCase);

                result = Regex.Replace(result
                , @"type=""[^>]*>"
                , string.Empty, RegexOptions.IgnoreCase);

                // Removes every remaining <...> sequence; a < with no later > is left in the text.
                result = Regex.Replace(result
                , @"<[^>]*>"
                , string.Empty,RegexOptions.IgnoreCase);

                result = Regex.Replace(result, @"type = ""text/css"">", string.Empty, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, @"(.*)type ="""">*", string.Empty, RegexOptions.IgnoreCase);

                result = Regex.Replace(result, $"type=\"text/css\">", string.Empty, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $"type=\"text/css\"", string.Empty, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "type = \"text/css\">", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $"type = \"text/css\">{Environment.NewLine}", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $"type = \"text/css\">{Environment.NewLine}{Environment.NewLine}", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $">{Environment.NewLine}{Environment.NewLine}", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $">{Environment.NewLine}", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&gt;", string.Empty, RegexOptions.IgnoreCase);
                // Literal double quotes become single quotes before &quot; is decoded below, so
                // the only double quotes that survive are those that came from &quot; entities.
                result = Regex.Replace(result, "\"", "'", RegexOptions.IgnoreCase);

                result = Regex.Replace(result, "&#039;", "'", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&quot;", "\"", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&rsquo;", "'", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&rsquo;", "'", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&#8220;", "\"", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&#8221;", "\"", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&rdquo;", "'", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&#8216;", "\'", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, "&#8217;", "'", RegexOptions.IgnoreCase);

                // Dropping a newline that is followed by > first keeps the next step from turning
                // that > into an extra line break.
                result = Regex.Replace(result, $"{Environment.NewLine}>", string.Empty, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $">", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $"{Environment.NewLine}\">", string.Empty, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $" \" type = \"text/css\">{Environment.NewLine}*{Environment.NewLine}", Environment.NewLine + Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $" \" type = \"text/css\">{Environment.NewLine}*", Environment.NewLine + Environment.NewLine, RegexOptions.IgnoreCase);
                // Replace works left to right without overlap, so a run of four newlines becomes
                // two and a run of three becomes two, not one.
                result = Regex.Replace(result, $"{Environment.NewLine}{Environment.NewLine}", Environment.NewLine, RegexOptions.IgnoreCase);
                result = Regex.Replace(result, $"type = \"{Environment.NewLine} \"text/css\">", Environment.NewLine + Environment.NewLine, RegexOptions.IgnoreCase);

                string theText = Environment.NewLine + Environment.NewLine + Environment.NewLine;
                string theOtherNewStuffInfo = "*";
                int count = 0;

                // Each pass replaces runs of count+3 newlines with two newlines and removes runs
                // of count+1 asterisks; the first pass already removes every single asterisk. The
                // bound is rechecked against text that never grows, so the loop runs at most as
                // many passes as the text had characters when it started.
                while (count < result.Length)
                {
                    result = result.Replace(theText, (Environment.NewLine + Environment.NewLine));
                    result = result.Replace(theOtherNewStuffInfo, string.Empty);
                    theText += Environment.NewLine;
                    theOtherNewStuffInfo += "*";
                    count++;
                }

                // Blank or whitespace-only text is returned here as it is, skipping the trim
                // below.
                if (String.IsNullOrWhiteSpace(result))
                    return result;

                // U+FEFF and U+00A0 are removed outright rather than turned into spaces, then
                // surrounding whitespace is trimmed.
                string byteOrderMark = char.ConvertFromUtf32(65279);
                string nonBreakingSpace = char.ConvertFromUtf32(160);
                result = result.Replace(byteOrderMark, "");
                result = result.Replace(nonBreakingSpace, "");
                result = result.Trim();
            }
            catch (Exception exc)
            {
                // Any failure, including the NullReferenceException from a null source, is
                // reported only as a message on standard error, and the caller gets the original
                // input back.
                Console.Error.WriteLine(exc.Message);
                result = source;
            }
            return result;
        }
        }
}
