// Stand-in for Word (Microsoft.Office.Interop.Word): "Save as" HTML and PDF. The text is shown as Word prints it:
// each field as its result (a DOCVARIABLE as its variable's value, a check box as [X] or [ ]), pictures as
// pictures, table rows as rows, "\f" as a new page. The PDF is written through PDFsharp 6.2.4.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Microsoft.Office.Interop.Word
{
    internal static class Render
    {
        /// <summary>One piece of a line: text, or a picture file (with its alternative text and size).</summary>
        internal sealed class Piece
        {
            internal string Text, Picture, Alt;
            internal float Width, Height;
        }

        /// <summary>The pieces of [s, e): plain text, and each mark as it shows.</summary>
        static List<Piece> Pieces(_Document doc, int s, int e)
        {
            var list = new List<Piece>();
            Story story = doc.Body;
            int p = s;
            foreach (Mark m in story.Marks(s, e))
            {
                if (m.Start > p) list.Add(new Piece { Text = story.Slice(p, m.Start) });
                p = m.End;
                switch (m.Keyword)
                {
                    case "INCLUDEPICTURE":
                    case "SHAPE":
                        list.Add(new Piece { Picture = m.Word(1), Alt = m.Switch("alt") ?? "", Width = InlineShape.Number(m.Switch("w")), Height = InlineShape.Number(m.Switch("h")) });
                        break;
                    case "FORMCHECKBOX":
                        list.Add(new Piece { Text = m.Switch("checked") != null ? "[X]" : "[ ]" });
                        break;
                    case "CONTENTCONTROL":
                        list.Add(new Piece { Text = m.Word(1).Equals("checkbox", StringComparison.OrdinalIgnoreCase) ? (m.Switch("checked") != null ? "[X]" : "[ ]") : m.Result ?? "" });
                        break;
                    case "DOCVARIABLE":
                        string v;
                        list.Add(new Piece { Text = m.Result ?? (doc.Variables.Values.TryGetValue(m.Word(1), out v) ? v : "") });
                        break;
                    default:
                        list.Add(new Piece { Text = m.Result ?? "" });
                        break;
                }
            }
            if (e > p) list.Add(new Piece { Text = story.Slice(p, e) });
            return list;
        }

        /// <summary>A paragraph (one piece list) or a table row (one piece list per cell).</summary>
        sealed class Line
        {
            internal bool Row;
            internal List<List<Piece>> Cells;
        }

        static IEnumerable<Line> Lines(_Document doc)
        {
            Story story = doc.Body;
            for (int p = 0; p <= story.Length; p = story.LineEnd(p) + 1)
            {
                int le = story.LineEnd(p);
                if (le > p && story.Text[p] == '|')
                    yield return new Line { Row = true, Cells = story.CellSpans(p).Select(c => Pieces(doc, c[0], c[1])).ToList() };
                else
                    yield return new Line { Cells = new List<List<Piece>> { Joined(Pieces(doc, p, le)) } };
                if (le >= story.Length) break;
            }
        }

        /// <summary>Joins neighbouring text pieces, so a paragraph is text runs between pictures.</summary>
        static List<Piece> Joined(List<Piece> pieces)
        {
            var list = new List<Piece>();
            foreach (Piece x in pieces)
                if (x.Picture == null && list.Count > 0 && list[list.Count - 1].Picture == null) list[list.Count - 1].Text += x.Text;
                else list.Add(x);
            if (list.Count == 0) list.Add(new Piece { Text = "" });
            return list;
        }

        static string Plain(List<Piece> pieces) { return string.Concat(pieces.Select(x => x.Text ?? "[" + x.Alt + "]")).Replace('\v', ' ').Trim(); }

        internal static void Html(_Document doc, string file)
        {
            string folderName = Path.GetFileNameWithoutExtension(file) + doc.WebOptions.FolderSuffix;
            string folder = Path.Combine(Path.GetDirectoryName(file), folderName);
            int images = 0;
            Func<List<Piece>, string> html = pieces => string.Concat(pieces.Select(x =>
            {
                if (x.Picture == null) return WebUtility.HtmlEncode(x.Text).Replace("\v", "<br>");
                if (!File.Exists(x.Picture)) return WebUtility.HtmlEncode("[" + x.Alt + "]");
                Directory.CreateDirectory(folder);
                string name = "image" + (++images).ToString("000") + Path.GetExtension(x.Picture);
                File.Copy(x.Picture, Path.Combine(folder, name), true);
                return "<img src=\"" + folderName + "/" + name + "\" alt=\"" + WebUtility.HtmlEncode(x.Alt) + "\"" +
                    (x.Width > 0 ? " width=" + (int)x.Width : "") + (x.Height > 0 ? " height=" + (int)x.Height : "") + ">";
            }));
            var sb = new StringBuilder("<html>\n<head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(doc.Name) + "</title></head>\n<body>\n");
            bool inTable = false;
            foreach (var line in Lines(doc))
            {
                if (line.Row && !inTable) { sb.Append("<table border=1 cellspacing=0 cellpadding=4>\n"); inTable = true; }
                if (!line.Row && inTable) { sb.Append("</table>\n"); inTable = false; }
                if (inTable) sb.Append("<tr>").Append(string.Concat(line.Cells.Select(c => "<td>" + html(c).Trim() + "</td>"))).Append("</tr>\n");
                else
                {
                    string text = html(line.Cells[0]);
                    foreach (string page in text.Split('\f').Select((t, i) => (i > 0 ? "<br clear=all style='page-break-before:always'>" : "") + t))
                        sb.Append("<p>").Append(page.Length > 0 ? page : "&nbsp;").Append("</p>\n");
                }
            }
            if (inTable) sb.Append("</table>\n");
            sb.Append("</body>\n</html>\n");
            File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>Gives PDFsharp a font on any system: the Segoe WP faces that come with PDFsharp.</summary>
        sealed class Fonts : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(bold ? "SegoeWP-Bold" : "SegoeWP", false, italic);
            }

            public byte[] GetFont(string faceName)
            {
                return faceName == "SegoeWP-Bold" ? PdfSharp.WPFonts.FontDataHelper.SegoeWPBold : PdfSharp.WPFonts.FontDataHelper.SegoeWP;
            }
        }

        internal static void Pdf(_Document doc, string file)
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new Fonts();
            const double margin = 50, lineHeight = 14;
            var font = new XFont("Segoe WP", 10);
            using (var pdf = new PdfDocument())
            {
                pdf.Info.Title = doc.Name;
                XGraphics g = null;
                PdfPage page = null;
                double y = 0;
                Action newPage = () =>
                {
                    g?.Dispose();
                    page = pdf.AddPage();
                    g = XGraphics.FromPdfPage(page);
                    y = margin;
                };
                Action<double> room = h => { if (page == null || y + h > page.Height.Point - margin) newPage(); };
                newPage();
                foreach (var line in Lines(doc))
                {
                    string text = line.Row ? "| " + string.Join(" | ", line.Cells.Select(Plain)) + " |" : null;
                    if (text != null) { room(lineHeight); g.DrawString(text, font, XBrushes.Black, margin, y, XStringFormats.TopLeft); y += lineHeight; continue; }
                    foreach (Piece x in line.Cells[0])
                    {
                        if (x.Picture != null && File.Exists(x.Picture))
                        {
                            try
                            {
                                using (XImage image = XImage.FromFile(x.Picture))
                                {
                                    double w = x.Width > 0 ? x.Width : image.PointWidth, h = x.Height > 0 ? x.Height : image.PointHeight;
                                    double max = page.Width.Point - 2 * margin;
                                    if (w > max) { h = h * max / w; w = max; }
                                    room(h);
                                    g.DrawImage(image, margin, y, w, h);
                                    y += h;
                                }
                                continue;
                            }
                            catch (Exception) { }
                        }
                        string[] pages = (x.Text ?? "[" + x.Alt + "]").Split('\f');
                        for (int i = 0; i < pages.Length; i++)
                        {
                            if (i > 0) newPage();
                            foreach (string part in Wrap(g, font, pages[i].Replace('\v', ' '), page.Width.Point - 2 * margin))
                            {
                                room(lineHeight);
                                g.DrawString(part, font, XBrushes.Black, margin, y, XStringFormats.TopLeft);
                                y += lineHeight;
                            }
                        }
                    }
                }
                g.Dispose();
                pdf.Save(file);
            }
        }

        /// <summary>Splits a line into pieces that fit the width, at spaces where it can.</summary>
        static IEnumerable<string> Wrap(XGraphics g, XFont font, string text, double width)
        {
            if (text.Length == 0) { yield return ""; yield break; }
            while (text.Length > 0)
            {
                int n = text.Length;
                while (n > 1 && g.MeasureString(text.Substring(0, n), font).Width > width)
                {
                    int space = text.LastIndexOf(' ', n - 1, n - 1);
                    n = space > 0 ? space : n - 1;
                }
                yield return text.Substring(0, n);
                text = text.Substring(n).TrimStart(' ');
            }
        }
    }
}
