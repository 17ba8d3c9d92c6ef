using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Shared.Collections;

namespace IxviVex
{
    public partial class Merge2Word
    {
        private byte[] ReadFileBytes(string path)
        {
            var result = default(byte[]);
            var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            try
            {
                // The whole file is read into a single array sized from the stream length, so
                // files over int.MaxValue bytes cannot be read. Read returns 0 at end of file,
                // which ends the loop once every byte has been filled in.
                var num = (int)fileStream.Length;
                result = new byte[num];
                var offset = 0;
                while (true)
                {
                    var num3 = fileStream.Read(result, offset, num - offset);
                    if (num3 <= 0)
                    {
                        break;
                    }
                    offset += num3;
                }
            }
            finally
            {
                // The stream is closed in finally so the template file is not left locked when a
                // read throws.
                fileStream.Close();
            }
            return result;
        }

        public bool doMerge_HTML(string templatefilename, Contact cmyrecord, Contact ccontact,
            Company ccompany, Group cgroup, Opportunity copportunity, bool displayhiddenproducts,
            out string HTML, out List<ActClass_Outlook_EmbeddedItem> IMAGES, int version_number)
        {
            try
            {
                if (copportunity != null)
                {
                    currentTemplate = actContext.Opportunities.getField_String(copportunity, "Quote_Prefix");
                }
            }
            catch
            {
            }
            HTML = string.Empty;
            IMAGES = new List<ActClass_Outlook_EmbeddedItem>();
            var progressForm = new ProgressForm("Opening Template", "", 3);
            progressForm.Show();
            progressForm.Refresh();
            progressForm.stepprogresbar("Loading Word Template");
            var encoding = Encoding.GetEncoding(1252);
            var utf = Encoding.UTF8;
            var bytes = ReadFileBytes(templatefilename);
            var bytes2 = Encoding.Convert(encoding, utf, bytes);
            var @string = Encoding.UTF8.GetString(bytes2);
            var htmlParser = new AngleSharp.Html.Parser.HtmlParser();
            AngleSharp.Html.Dom.IHtmlDocument htmlDocument = htmlParser.ParseDocument(@string);
            List<OpportunityProduct> list;
            List<OpportunityProduct> list2;
            decimal num;
            Dictionary<string, List<OpportunityProduct>> products;
            CollectProducts(copportunity, displayhiddenproducts, out num, out list, out list2, out products);
            var text = "";
            // Only tables whose markup contains the literal "[[+product_name]]" are expanded, and
            // the match is case-sensitive. Every other table is left to DecodeHtmlEntities as
            // ordinary text.
            var enumerator = htmlDocument.All.Where(_element => _element.TagName == "TABLE" && _element.InnerHtml.Contains("[[+product_name]]")).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var current = (AngleSharp.Html.Dom.IHtmlTableElement)enumerator.Current;
                    // Each product table widens the progress bar by one step per product in each
                    // list, or one step for a missing list, so the bar does not overflow while
                    // rows are being filled.
                    progressForm.progressbar.Maximum = progressForm.progressbar.Maximum
                        + (list != null ? list.Count : 1) + (list2 != null ? list2.Count : 1);
                    progressForm.stepprogresbar("Creating");
                    // num2 is the index of the first data row. It is 1 by default and becomes 2
                    // when a "LOOP:" row precedes the field row. num3 tracks the index of the row
                    // currently being read.
                    var num2 = 1;
                    var num3 = 0;
                    var flag = false;
                    var flag2 = false;
                    var flag3 = false;
                    var flag4 = false;
                    var flag5 = false;
                    var list4 = new List<string>();
                    var enumerator2 = current.Rows.GetEnumerator();
                    try
                    {
                        while (enumerator2.MoveNext())
                        {
                            var current2 = enumerator2.Current;
                            var enumerator3 = current2.Cells.GetEnumerator();
                            try
                            {
                                while (enumerator3.MoveNext())
                                {
                                    var current3 = enumerator3.Current;
                                    var textContent = current3.TextContent;
                                    if (!string.IsNullOrWhiteSpace(textContent))
                                    {
                                        textContent = textContent.Trim();
                                        // Once any cell contains "[if =", flag3 stays set for the
                                        // rest of the table, so every later non-blank cell is
                                        // treated as a field cell and the table goes through the
                                        // grouped-section path.
                                        if (!string.IsNullOrWhiteSpace(textContent) && textContent.Contains("[if ="))
                                        {
                                            flag3 = true;
                                        }
                                        if (textContent.ToUpper().StartsWith("[[+") || (textContent.StartsWith("[if <>") && textContent.Contains("]]")) || textContent.StartsWith("[if exists") || textContent.StartsWith("[if <> null") || flag3)
                                        {
                                            var num4 = textContent.IndexOf("]]");
                                            if (num4 > -1)
                                            {
                                                // The field name is the text between the opening
                                                // "[[+" (or the first character otherwise) and the
                                                // first "]]", with angle-bracketed markup removed.
                                                // For "[[+product_name]]" this is "product_name".
                                                // The replace below then formats "[[+{0}]]" around
                                                // that name.
                                                var num9 = textContent.StartsWith("[[+") ? 3 : 1;
                                                var text2 = RemoveAngleBracketed(textContent.Substring(num9, num4 - num9));
                                                // A "LOOP:" cell marks a header row. The rest of its
                                                // row is skipped, and data rows then start one row
                                                // later.
                                                if (!string.IsNullOrWhiteSpace(text2) && text2.Contains("LOOP:"))
                                                {
                                                    flag4 = true;
                                                    flag5 = true;
                                                    num2 = 2;
                                                    break;
                                                }
                                                if (!string.IsNullOrWhiteSpace(text2))
                                                {
                                                    text2 = text2.Replace("IF EXISTS", "");
                                                    // The field names in list4 are collected in cell
                                                    // order across every row scanned. Later, the Nth
                                                    // cell of a data row is filled from the Nth name, so
                                                    // the column order of the template has to match.
                                                    list4.Add(text2);
                                                }
                                                var replace = current3.InnerHtml.Replace("<!--", "").Replace(string.Format("[[+{0}]]", text2), "");
                                                current3.InnerHtml = replace;
                                                if (textContent.ToUpper().StartsWith("[[+PRODUCT_SERIALNUMBER]]"))
                                                {
                                                    flag = true;
                                                }
                                                else if (textContent.ToUpper().StartsWith("[[+PRODUCT_DETAILS]]") || textContent.ToUpper().StartsWith("[[+PRODUCT_EXPANDED_DETAILS]]"))
                                                {
                                                    flag2 = true;
                                                }
                                                else if (textContent.ToUpper().Contains("[[+PRODUCT_DETAILS]]"))
                                                {
                                                    flag3 = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (enumerator3 != null)
                                {
                                    enumerator3.Dispose();
                                }
                            }
                            // The row that held the "LOOP:" marker is skipped without being
                            // counted as the field row.
                            if (flag5)
                            {
                                flag5 = false;
                                continue;
                            }
                            else if (flag3)
                            {
                                if (products != null && products.Count > 0)
                                {
                                    // The table markup is captured once and re-parsed for every
                                    // group. Each section therefore starts from the unfilled
                                    // template instead of the rows already inserted for the
                                    // previous group.
                                    var outerHtml = current.OuterHtml;
                                    var num10 = num3;
                                    var enumerator4 = products.Keys.GetEnumerator();
                                    try
                                    {
                                        while (enumerator4.MoveNext())
                                        {
                                            var key = enumerator4.Current;
                                            var htmlParser2 = new AngleSharp.Html.Parser.HtmlParser();
                                            var htmlDocument2 = htmlParser2.ParseDocument(outerHtml);
                                            if (flag4)
                                            {
                                                num3 = 2;
                                            }
                                            else
                                            {
                                                num3 = num10;
                                            }
                                            // num5 is that group's subtotal, the sum of Total over
                                            // its products. It is passed in as the total, so
                                            // totals inside a section reflect the group and not
                                            // the whole opportunity.
                                            var num5 = 0m;
                                            var enumerator5 = products[key].GetEnumerator();
                                            try
                                            {
                                                while (enumerator5.MoveNext())
                                                {
                                                    var cOrderProduct = (IOpportunityProduct)enumerator5.Current;
                                                    num5 += cOrderProduct.Total;
                                                }
                                            }
                                            finally
                                            {
                                                enumerator5.Dispose();
                                            }
                                            var enumerator6 = htmlDocument2.All.Where(_element => _element.TagName == "TABLE" && _element.InnerHtml.Contains("[[+product_name]]")).GetEnumerator();
                                            try
                                            {
                                                while (enumerator6.MoveNext())
                                                {
                                                    var htmlTableElement = (AngleSharp.Html.Dom.IHtmlTableElement)enumerator6.Current;
                                                    var list5 = products[key];
                                                    // The template row at num3 is cloned so that the
                                                    // section has one row per product. When num2 is 2,
                                                    // one fewer clone is inserted, because the existing
                                                    // rows already account for one product.
                                                    var innerHtml = htmlTableElement.Rows[num3].InnerHtml;
                                                    for (var i = num2; i < list5.Count; i++)
                                                    {
                                                        var ihtmlTableRowElement = htmlTableElement.InsertRowAt(num3);
                                                        ihtmlTableRowElement.InnerHtml = innerHtml;
                                                    }
                                                    num3 = 0;
                                                    var num6 = 0;
                                                    var enumerator7 = htmlTableElement.Rows.GetEnumerator();
                                                    try
                                                    {
                                                        while (enumerator7.MoveNext())
                                                        {
                                                            var ihtmlTableRowElement2 = enumerator7.Current;
                                                            // Rows before num2 are headers. Only rows from num2
                                                            // onward are filled, one product each, until the
                                                            // group's list runs out.
                                                            if (num3 >= num2 && num6 < list5.Count)
                                                            {
                                                                var num7 = 0;
                                                                var enumerator8 = ihtmlTableRowElement2.Cells.GetEnumerator();
                                                                try
                                                                {
                                                                    while (enumerator8.MoveNext())
                                                                    {
                                                                        var ihtmlTableCellElement = enumerator8.Current;
                                                                        if (num7 < list4.Count)
                                                                        {
                                                                            string text4;
                                                                            if (TryGetMergeFieldValue(list4[num7], cmyrecord, ccontact, ccompany, cgroup, copportunity, list5[num6], num5, out text4, version_number, key))
                                                                            {
                                                                                ihtmlTableCellElement.InnerHtml = ihtmlTableCellElement.InnerHtml.Replace("<SPAN>", text4);
                                                                            }
                                                                        }
                                                                        num7++;
                                                                    }
                                                                }
                                                                finally
                                                                {
                                                                    if (enumerator8 != null)
                                                                    {
                                                                        enumerator8.Dispose();
                                                                    }
                                                                }
                                                                num6++;
                                                            }
                                                            num3++;
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        if (enumerator7 != null)
                                                        {
                                                            enumerator7.Dispose();
                                                        }
                                                    }
                                                    var text5 = DecodeHtmlEntities(htmlTableElement.OuterHtml, cmyrecord, ccontact, ccompany, cgroup, copportunity, version_number, num5, key);
                                                    // Each section's finished table is collected into
                                                    // text with a blank line after it. The original
                                                    // table is swapped for a "<DIV/>" marker, and that
                                                    // marker is replaced with the collected sections
                                                    // after decoding.
                                                    text = text + text5 + "<BR/>" + "<BR/>";
                                                }
                                            }
                                            finally
                                            {
                                                if (enumerator6 != null)
                                                {
                                                    enumerator6.Dispose();
                                                }
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        enumerator4.Dispose();
                                    }
                                    current.OuterHtml = "<DIV/>";
                                }
                                // Grouped processing consumes the whole table, so the row loop
                                // stops here. If there are no groups, the table is left in place
                                // untouched.
                                break;
                            }
                            if ((flag || flag2) && list != null && list.Count > 0)
                            {
                                // Row expansion only happens when the serial-number or details
                                // field row is row index 1, meaning the second row, just after a
                                // single header row.
                                if (num3 == 1)
                                {
                                    // A serial-number row iterates list and a details row iterates
                                    // list2, so the two lists are expected to have their own
                                    // product counts.
                                    var list6 = flag ? list : list2;
                                    for (var j = 1; j < list6.Count; j++)
                                    {
                                        var ihtmlTableRowElement3 = current.InsertRowAt(num3);
                                        ihtmlTableRowElement3.InnerHtml = current2.InnerHtml;
                                    }
                                    num3 = 0;
                                    var enumerator9 = current.Rows.GetEnumerator();
                                    try
                                    {
                                        while (enumerator9.MoveNext())
                                        {
                                            var ihtmlTableRowElement4 = enumerator9.Current;
                                            // The row at index num2 + k is filled from product k.
                                            // The upper bound uses list6.Count, so rows that come
                                            // after the inserted block are not filled.
                                            if (num3 >= num2 && num3 <= list6.Count)
                                            {
                                                var num8 = 0;
                                                var enumerator10 = ihtmlTableRowElement4.Cells.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator10.MoveNext())
                                                    {
                                                        var ihtmlTableCellElement2 = enumerator10.Current;
                                                        if (num8 < list4.Count)
                                                        {
                                                            string text6;
                                                            if (TryGetMergeFieldValue(list4[num8], cmyrecord, ccontact, ccompany, cgroup, copportunity, list6[num3 - num2], num, out text6, version_number, ""))
                                                            {
                                                                ihtmlTableCellElement2.InnerHtml = ihtmlTableCellElement2.InnerHtml.Replace("<P>", text6);
                                                            }
                                                        }
                                                        num8++;
                                                    }
                                                }
                                                finally
                                                {
                                                    if (enumerator10 != null)
                                                    {
                                                        enumerator10.Dispose();
                                                    }
                                                }
                                            }
                                            num3++;
                                        }
                                    }
                                    finally
                                    {
                                        if (enumerator9 != null)
                                        {
                                            enumerator9.Dispose();
                                        }
                                    }
                                    break;
                                }
                            }
                            num3++;
                        }
                    }
                    finally
                    {
                        if (enumerator2 != null)
                        {
                            enumerator2.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            var text7 = DecodeHtmlEntities(htmlDocument.DocumentElement.OuterHtml, cmyrecord, ccontact, ccompany, cgroup, copportunity, version_number, num, "");
            // The "<DIV/>" marker is only replaced when grouped sections were produced. Otherwise
            // any literal "<DIV/>" in the document is left alone.
            if (!string.IsNullOrWhiteSpace(text) && text7.Contains("<DIV/>"))
            {
                text7 = text7.Replace("<DIV/>", text);
            }
            progressForm.Close();
            try
            {
                var tempFileName = actContext.getTempFileName(Path.GetFileName(templatefilename));
                HTML = GetHTML_FromHtml(text7, templatefilename, true, "Signature Set", null, out IMAGES);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Template Save Failed!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return false;
        }

        private string Identity(string value, string unused)
        {
            return value;
        }

        private string DecodeHtmlEntities(string html, Contact myRecord, Contact contact, Company company, Group group,
            Opportunity opportunity, int versionNumber, decimal total, string groupKey)
        {
            var stringBuilder = new StringBuilder();
            var text = string.Empty;
            var text2 = string.Empty;
            var flag = false;
            var flag2 = false;
            // This is a single-pass state machine. flag means an entity such as "&lt;" is being
            // collected in text. flag2 means that text after "&lt;" is being gathered in text2 as
            // a merge-field name until "&gt;" closes it.
            for (var i = 0; i < html.Length; i++)
            {
                var c = html[i];
                if (!flag && c == '&')
                {
                    // When a new '&' starts before the pending entity has been resolved, the
                    // pending text is written out as it stands.
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        stringBuilder.Append(text);
                    }
                    text = c.ToString();
                    flag = true;
                    flag2 = false;
                    continue;
                }
                if (flag)
                {
                    text += c.ToString();
                    if (c == ';')
                    {
                        if (text == "&lt;")
                        {
                            if (!string.IsNullOrWhiteSpace(text2))
                            {
                                stringBuilder.Append(text2);
                            }
                            text2 = string.Empty;
                            flag2 = true;
                            flag = false;
                            text = string.Empty;
                        }
                        else if (text == "&gt;")
                        {
                            // For the example "&lt;Contact&gt;", the name "Contact" is looked up
                            // with no product. If the lookup fails, nothing is emitted and the
                            // placeholder disappears from the output.
                            if (TryGetMergeFieldValue(text2, myRecord, contact, company, group, opportunity, null, total, out var result, versionNumber, groupKey))
                            {
                                stringBuilder.Append(result);
                            }
                            text2 = string.Empty;
                            text = string.Empty;
                            flag = false;
                        }
                    }
                    // Any four-character entity other than "&lt;", such as "&gt;" outside a field
                    // or "&amp" followed by a further character, is written back unchanged. Longer
                    // entities keep accumulating until they reach four characters or a ';'.
                    if (!string.IsNullOrWhiteSpace(text) && text.Length == 4)
                    {
                        stringBuilder.Append(text);
                        text = string.Empty;
                        flag = false;
                    }
                }
                else if (flag2)
                {
                    text2 += c.ToString();
                }
                else
                {
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString();
        }

        private string FormatAmount(decimal amount, bool emptyIfBlank = false, string suffix = "")
        {
            // Trailing zeros are trimmed only when the text contains ".00". The flag is set once,
            // and the first kept character or the '.' clears it, so 12.500 stays "12.500" while
            // 12.00 becomes "12". The culture's decimal separator has to be '.' for this to work.
            var text = amount.ToString();
            var text2 = "";
            var flag = text.Contains(".00");
            var i = text.Length - 1;
            while (i >= 0)
            {
                if (text[i] == '.')
                {
                    flag = false;
                }
                if (!(flag && text[i] == '0'))
                {
                    var ch = text[i];
                    text2 = ch + text2;
                    flag = false;
                }
                i--;
            }
            text2 = text2.TrimEnd('.');
            // When emptyIfBlank is set, an empty result returns "" without the suffix.
            return (!emptyIfBlank || !(text2 == "")) ? (text2 + suffix) : "";
        }

        private string GenerateOutputName(Merge_Records cmergerecords, string cmergetemplate, bool csave_folder, string outputFolder, out int ncount, string nameSuffix)
        {
            ncount = 0;
            var text = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(cmergetemplate))
                {
                    // The check is case-sensitive on ".docx". Any other template extension
                    // produces ".doc" unless PDF output is chosen.
                    var flag = cmergetemplate.EndsWith(".docx");
                    var fileInfo = new FileInfo(cmergetemplate);
                    cmergetemplate = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);
                    bool ccomplete_mailMerge;
                    text = BuildOutputPath(cmergerecords, cmergetemplate, !csave_folder ? (flag ? ".docx" : ".doc") : ".pdf", outputFolder, out ccomplete_mailMerge, out ncount, nameSuffix);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Merge Failed!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return text;
        }

        private void ProtectPdf(string fileName, string password)
        {
            var pdfDocument = PdfSharp.Pdf.IO.PdfReader.Open(fileName);
            var securitySettings = pdfDocument.SecuritySettings;
            // PDFsharp applies these settings on Save. The file is overwritten in place, so a
            // failure part-way through can leave it damaged.
            securitySettings.UserPassword = password;
            securitySettings.PermitAnnotations = false;
            securitySettings.PermitAssembleDocument = false;
            securitySettings.PermitExtractContent = false;
            securitySettings.PermitFormsFill = true;
            securitySettings.PermitFullQualityPrint = false;
            securitySettings.PermitModifyDocument = true;
            securitySettings.PermitPrint = false;
            pdfDocument.Save(fileName);
        }

        private void PrepareMerge(string fileName, List<string> pdf_documents)
        {
        }

        private void EncryptPdf(string fileName, string password)
        {
            // The source is copied to a temp file because iText cannot read and write the same
            // path at once. Path.GetExtension already contains the dot, so the temp name ends with
            // "..ext".
            var path = string.Format("{0}{1}.{2}", Path.GetTempPath(), Guid.NewGuid(),
                Path.GetExtension(fileName));
            File.Copy(fileName, path);
            var ownerPassword = Encoding.ASCII.GetBytes(password);
            var userPassword = Encoding.ASCII.GetBytes(password);
            var reader = new iText.Kernel.Pdf.PdfReader(path);
            // The same password serves as both owner and user password. The numeric permission and
            // encryption values are passed straight to iText's SetStandardEncryption.
            var properties = new iText.Kernel.Pdf.WriterProperties().SetStandardEncryption(ownerPassword,
                userPassword, 264, 10);
            var writer = new iText.Kernel.Pdf.PdfWriter(fileName, properties);
            var pdfDocument = new iText.Kernel.Pdf.PdfDocument(reader, writer);
            pdfDocument.Close();
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }

        private void MergePdfs(string outputFile, List<string> pdfDocuments)
        {
            // When the only input is the output file itself, the method returns early. Opening a
            // writer on that path would truncate the file before it was read.
            var flag = pdfDocuments.Count == 1
                && outputFile.Equals(pdfDocuments[0], StringComparison.InvariantCultureIgnoreCase);
            if (flag)
            {
                return;
            }
            var pdfDocument = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(outputFile));
            var pdfMerger = new iText.Kernel.Utils.PdfMerger(pdfDocument);
            using (var enumerator = pdfDocuments.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    var pdfDocument2 = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfReader(current));
                    // Every page of each source is appended in list order. An empty list still
                    // creates the output file, but with no pages.
                    pdfMerger.Merge(pdfDocument2, 1, pdfDocument2.GetNumberOfPages());
                    pdfDocument2.Close();
                    WriteLog(string.Format("{0}.tmp", current));
                }
            }
            pdfDocument.Close();
        }
    }
}
