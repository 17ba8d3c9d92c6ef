// Stand-in for Word (Microsoft.Office.Interop.Word): the text engine under the object model.
// A Word document here is the text of its file ("\n" between paragraphs, "\f" a page break). Objects are plain
// marks in that text, in Word's own field-code notation:
//   { CODE }  or  { CODE | result }          a field, e.g. { MERGEFIELD Contact:Name } or { DOCVARIABLE key }
//   { FORMTEXT name | text }, { FORMCHECKBOX name \checked }        legacy form fields (bookmarked by name)
//   { INCLUDEPICTURE "file" \alt "text" \w 100 \h 50 }              an inline picture
//   { EMBED Class.Name }                                             an inline OLE object
//   { SHAPE "file" \alt "text" }                                     a floating picture (not a field)
//   { CONTENTCONTROL checkbox "Title" \tag "t" \checked | content }  a content control (not a field)
//   { HYPERLINK "address" | text }                                   a hyperlink
// A table is a block of lines that start with '|', one line a row, cells between the '|'s: "| a | b |".
// Ranges are character spans of the text; like Word's, they follow the edits made through any other range.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>One text (the document body, or a header or footer) and the ranges that follow its edits.</summary>
    internal sealed class Story
    {
        internal readonly _Document Document;
        readonly StringBuilder text = new StringBuilder();
        readonly List<WeakReference<Range>> ranges = new List<WeakReference<Range>>();
        string cache;

        internal Story(_Document document, string initial)
        {
            Document = document;
            text.Append(Normalize(initial ?? ""));
        }

        internal static string Normalize(string s) { return s.Replace("\r\n", "\n").Replace('\r', '\n'); }

        internal string Text { get { return cache ?? (cache = text.ToString()); } }
        internal int Length { get { return text.Length; } }

        internal void Track(Range r) { ranges.Add(new WeakReference<Range>(r)); }

        internal static Exception NotThere() { return new COMException("The requested member of the collection does not exist."); }

        /// <summary>
        /// Replaces [s, e) with value. Other ranges keep their place: a start at the spot of a pure insertion
        /// moves past it, an end there stays. The edited range covers the new text. Text typed inside a table
        /// row keeps the row one line: line breaks become '\v' and '|' becomes '¦'.
        /// </summary>
        internal void Replace(int s, int e, string value, Range edited, bool typed)
        {
            s = Math.Max(0, Math.Min(s, Length));
            e = Math.Max(s, Math.Min(e, Length));
            value = Normalize(value ?? "");
            if (typed && InRow(s, e)) value = value.Replace('\n', '\v').Replace('|', '¦');
            text.Remove(s, e - s).Insert(s, value);
            cache = null;
            int len = value.Length, delta = len - (e - s);
            bool insertion = s == e;
            var keep = new List<WeakReference<Range>>(ranges.Count);
            foreach (var w in ranges)
            {
                Range r;
                if (!w.TryGetTarget(out r)) continue;
                keep.Add(w);
                if (r == edited || r.story != this) continue;
                r.start = MovePoint(r.start, s, e, len, delta, insertion, true);
                r.end = MovePoint(r.end, s, e, len, delta, insertion, false);
                if (r.end < r.start) r.end = r.start;
            }
            ranges.Clear();
            ranges.AddRange(keep);
            if (edited != null) { edited.start = s; edited.end = s + len; }
        }

        static int MovePoint(int p, int s, int e, int len, int delta, bool insertion, bool isStart)
        {
            if (p < s) return p;
            if (p == s) return insertion && isStart ? p + len : p;
            if (p < e) return isStart ? s : s + len;
            return p + delta;
        }

        internal string Slice(int s, int e)
        {
            s = Math.Max(0, Math.Min(s, Length));
            e = Math.Max(s, Math.Min(e, Length));
            return Text.Substring(s, e - s);
        }

        internal int LineStart(int p)
        {
            p = Math.Min(p, Length);
            return p == 0 ? 0 : Text.LastIndexOf('\n', p - 1) + 1;
        }

        internal int LineEnd(int p)
        {
            int i = Text.IndexOf('\n', Math.Min(p, Length));
            return i < 0 ? Length : i;
        }

        /// <summary>True when [s, e) lies inside one table row, away from its line start.</summary>
        internal bool InRow(int s, int e)
        {
            int ls = LineStart(s);
            return s > ls && ls < Length && Text[ls] == '|' && e <= LineEnd(s);
        }

        /// <summary>The top-level { } marks that lie in [s, e), with their kind.</summary>
        internal List<Mark> Marks(int s, int e)
        {
            var list = new List<Mark>();
            string t = Text;
            int depth = 0, open = -1;
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i] == '{') { if (depth++ == 0) open = i; }
                else if (t[i] == '}' && depth > 0 && --depth == 0)
                {
                    if (open >= s && i + 1 <= e) list.Add(new Mark(this, open, i + 1));
                    if (open >= e) break;
                }
            }
            return list;
        }

        /// <summary>The table blocks (runs of lines starting with '|') that meet [s, e].</summary>
        internal List<int[]> TableBlocks(int s, int e)
        {
            var list = new List<int[]>();
            string t = Text;
            int p = 0;
            while (p < t.Length)
            {
                if (t[p] != '|') { p = LineEnd(p) + 1; continue; }
                int start = p;
                while (p < t.Length && t[p] == '|') p = Math.Min(LineEnd(p) + 1, t.Length);
                if (s == e ? start <= s && s < p : start < e && s < p) list.Add(new[] { start, p });
            }
            return list;
        }

        /// <summary>The cell spans [from, to) of the row line at ls: the text between its '|'s, marks kept whole.</summary>
        internal List<int[]> CellSpans(int ls)
        {
            var spans = new List<int[]>();
            string t = Text;
            int le = LineEnd(ls), depth = 0, last = -1;
            for (int i = ls; i < le; i++)
            {
                if (t[i] == '{') depth++;
                else if (t[i] == '}' && depth > 0) depth--;
                else if (t[i] == '|' && depth == 0)
                {
                    if (last >= 0) spans.Add(new[] { last + 1, i });
                    last = i;
                }
            }
            if (last >= 0 && t.Substring(last + 1, le - last - 1).Trim().Length > 0) spans.Add(new[] { last + 1, le });
            return spans;
        }

        /// <summary>The content of a cell span without its padding; an empty cell gives the spot after "| ".</summary>
        internal int[] CellContent(int[] span)
        {
            int a = span[0], b = span[1];
            while (a < b && Text[a] == ' ') a++;
            while (b > a && Text[b - 1] == ' ') b--;
            if (a == b) a = b = Math.Min(span[0] + 1, span[1]);
            return new[] { a, b };
        }
    }

    /// <summary>A { } mark: its code, its optional result after '|', and the words of the code.</summary>
    internal sealed class Mark
    {
        internal readonly Story Story;
        internal readonly int Start, End, Separator;
        internal readonly List<string> Words = new List<string>();
        internal readonly Dictionary<string, string> Switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal Mark(Story story, int start, int end)
        {
            Story = story;
            Start = start;
            End = end;
            string t = story.Text;
            int depth = 0;
            Separator = -1;
            for (int i = start + 1; i < end - 1; i++)
            {
                if (t[i] == '{') depth++;
                else if (t[i] == '}') depth--;
                else if (t[i] == '|' && depth == 0) { Separator = i; break; }
            }
            var tokens = Tokens(story.Slice(start + 1, CodeEnd));
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].StartsWith("\\") && tokens[i].Length > 1)
                {
                    bool hasValue = i + 1 < tokens.Count && !tokens[i + 1].StartsWith("\\");
                    Switches[tokens[i].Substring(1)] = hasValue ? tokens[++i] : "";
                }
                else Words.Add(tokens[i]);
            }
        }

        internal int CodeEnd { get { return Separator >= 0 ? Separator : End - 1; } }
        internal string Keyword { get { return Words.Count > 0 ? Words[0].ToUpperInvariant() : ""; } }
        internal string Word(int i) { return i < Words.Count ? Words[i] : ""; }
        internal string Switch(string name) { string v; return Switches.TryGetValue(name, out v) ? v : null; }
        internal string Result { get { return Separator >= 0 ? Story.Slice(Separator + 1, End - 1).Trim() : null; } }

        /// <summary>Fields are the marks Word counts as fields: all but floating shapes and content controls.</summary>
        internal bool IsField { get { return Keyword != "SHAPE" && Keyword != "CONTENTCONTROL"; } }

        static List<string> Tokens(string code)
        {
            var list = new List<string>();
            int i = 0;
            while (i < code.Length)
            {
                if (char.IsWhiteSpace(code[i])) { i++; continue; }
                var sb = new StringBuilder();
                if (code[i] == '"')
                {
                    i++;
                    while (i < code.Length && code[i] != '"') sb.Append(code[i++]);
                    i++;
                }
                else while (i < code.Length && !char.IsWhiteSpace(code[i])) sb.Append(code[i++]);
                list.Add(sb.ToString());
            }
            return list;
        }

        internal static string Quote(string s) { return "\"" + (s ?? "").Replace("\"", "'") + "\""; }

        /// <summary>Writes the mark anew from its words, switches and result.</summary>
        internal void Rewrite(string result)
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < Words.Count; i++) sb.Append(' ').Append(i == 0 ? Words[i] : Quote(Words[i]));
            foreach (var kv in Switches)
            {
                sb.Append(" \\").Append(kv.Key);
                if (kv.Value.Length > 0) sb.Append(' ').Append(Quote(kv.Value));
            }
            if (result != null) sb.Append(" | ").Append(result.Replace("}", ")").Replace("{", "("));
            sb.Append(" }");
            Story.Replace(Start, End, sb.ToString(), null, false);
        }

        /// <summary>The mark again after an edit (the text at Start is a mark).</summary>
        internal static Mark At(Story story, int start)
        {
            foreach (Mark m in story.Marks(start, story.Length)) if (m.Start == start) return m;
            throw Story.NotThere();
        }
    }
}
