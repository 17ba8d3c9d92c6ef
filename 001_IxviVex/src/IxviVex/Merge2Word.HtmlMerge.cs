/*
 * Fills an HTML quote template from Act records and produces the merged HTML with its embedded
 * images. The template is read as Windows-1252 text and parsed with AngleSharp. Each table
 * containing "[[+product_name]]" is expanded with one row per opportunity product, using the lists
 * CollectProducts returns. A table can instead be cloned into one section per product group.
 * DecodeHtmlEntities then replaces every "&lt;field&gt;" placeholder through
 * TryGetMergeFieldValue, and GetHTML_FromHtml builds the final output. Smaller helpers format
 * amounts, build output file names, and password-protect, encrypt or join PDF files with PdfSharp
 * and iText.
 */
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
        /// <summary>
        /// Reads the whole file into a byte array sized from the stream length. It loops because a
        /// single Read call may return fewer bytes than requested.
        /// </summary>
        private byte[] ReadFileBytes(string path)
        {
            var result = default(byte[]);
            var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            try
            {
                // The length is cast to int, so the buffer is sized for files whose length fits in
                // an int.
                var length = (int)fileStream.Length;
                result = new byte[length];
                var offset = 0;
                while (true)
                {
                    // The requested count shrinks as offset grows. Once the buffer is full, the
                    // count is zero, Read returns 0 and the loop exits.
                    var bytesRead = fileStream.Read(result, offset, length - offset);
                    if (bytesRead <= 0)
                    {
                        break;
                    }
                    offset += bytesRead;
                }
            }
            finally
            {
                // The stream is closed in the finally block, so the file handle is released even
                // if a read throws.
                fileStream.Close();
            }
            return result;
        }

        /// <summary>
        /// Returns true with HTML and IMAGES filled when the merge succeeds. It returns false after
        /// showing a message box when the final HTML conversion throws. Product tables are
        /// rewritten in place in the parsed document, and grouped sections are built in separate
        /// documents and spliced in at the end. HTML starts as an empty string and IMAGES as an
        /// empty list, so both are defined on every return path.
        /// </summary>
        public bool doMerge_HTML(string templatefilename, Contact cmyrecord, Contact ccontact,
            Company ccompany, Group cgroup, Opportunity copportunity, bool displayhiddenproducts,
            out string HTML, out List<ActClass_Outlook_EmbeddedItem> IMAGES, int version_number)
        {
            // Failures while reading the opportunity's "Quote_Prefix" field are swallowed. A
            // missing field or a failed lookup leaves currentTemplate as it was.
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
            // The bar starts with three steps. Its maximum is raised further for each product
            // table found below.
            var progressForm = new ProgressForm("Opening Template", "", 3);
            progressForm.Show();
            progressForm.Refresh();
            progressForm.stepprogresbar("Loading Word Template");
            // The file's bytes are taken as Windows-1252, so each byte becomes one character. The
            // conversion to UTF-8 and back leaves that text unchanged.
            var windows1252 = Encoding.GetEncoding(1252);
            var utf8 = Encoding.UTF8;
            var bytes = ReadFileBytes(templatefilename);
            var utf8Bytes = Encoding.Convert(windows1252, utf8, bytes);
            var templateText = Encoding.UTF8.GetString(utf8Bytes);
            var htmlParser = new AngleSharp.Html.Parser.HtmlParser();
            AngleSharp.Html.Dom.IHtmlDocument htmlDocument = htmlParser.ParseDocument(templateText);
            List<OpportunityProduct> oppProdListUnGrp;
            List<OpportunityProduct> oppProdListGrp;
            decimal totalcost;
            Dictionary<string, List<OpportunityProduct>> products;
            // totalcost is the opportunity-wide total used outside grouped sections. The two lists
            // feed the serial-number and details rows, and products maps a group key to that
            // group's products.
            CollectProducts(copportunity, displayhiddenproducts, out totalcost, out oppProdListUnGrp, out oppProdListGrp, out products);
            var groupedSections = "";
            // Only tables whose inner HTML holds the exact lowercase text "[[+product_name]]" are
            // processed. Any other table is merged only through the placeholder decoding at the
            // end.
            var enumerator = htmlDocument.All.Where(_element => _element.TagName == "TABLE" && _element.InnerHtml.Contains("[[+product_name]]")).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var table = (AngleSharp.Html.Dom.IHtmlTableElement)enumerator.Current;
                    // Each table adds the sizes of both product lists to the maximum. A null list
                    // counts as 1, so the bar always gets at least two extra steps per table.
                    progressForm.progressbar.Maximum = progressForm.progressbar.Maximum
                        + (oppProdListUnGrp != null ? oppProdListUnGrp.Count : 1) + (oppProdListGrp != null ? oppProdListGrp.Count : 1);
                    progressForm.stepprogresbar("Creating");
                    // firstDataRow is the index of the first data row. It is 1 by default and becomes 2
                    // when a "LOOP:" row precedes the field row. rowIndex tracks the index of the row
                    // currently being read.
                    var firstDataRow = 1;
                    var rowIndex = 0;
                    var hasSerialNumberField = false;
                    var hasDetailsField = false;
                    var groupedByCondition = false;
                    var hasLoopRow = false;
                    var skipLoopRow = false;
                    var fieldNames = new List<string>();
                    // Rows are scanned in order. Field cells are recorded and stripped, and the
                    // first row that switches on the grouped path, or a serial or details row at
                    // index 1, triggers the expansion and ends the scan of this table.
                    var enumerator2 = table.Rows.GetEnumerator();
                    try
                    {
                        while (enumerator2.MoveNext())
                        {
                            var row = enumerator2.Current;
                            var enumerator3 = row.Cells.GetEnumerator();
                            try
                            {
                                while (enumerator3.MoveNext())
                                {
                                    var cell = enumerator3.Current;
                                    var textContent = cell.TextContent;
                                    if (!string.IsNullOrWhiteSpace(textContent))
                                    {
                                        textContent = textContent.Trim();
                                        // Once any cell contains "[if =", groupedByCondition stays set
                                        // for the rest of the table, so every later non-blank cell is
                                        // treated as a field cell and the table goes through the
                                        // grouped-section path.
                                        if (!string.IsNullOrWhiteSpace(textContent) && textContent.Contains("[if ="))
                                        {
                                            groupedByCondition = true;
                                        }
                                        // A cell counts as a field cell when it opens with "[[+"
                                        // (in any case), with one of the "[if" forms, or whenever
                                        // the grouped flag is already set.
                                        if (textContent.ToUpper().StartsWith("[[+") || (textContent.StartsWith("[if <>") && textContent.Contains("]]")) || textContent.StartsWith("[if exists") || textContent.StartsWith("[if <> null") || groupedByCondition)
                                        {
                                            // A field cell without a closing "]]" yields no name
                                            // and is left as it is.
                                            var closeIndex = textContent.IndexOf("]]");
                                            if (closeIndex > -1)
                                            {
                                                // The field name is the text between the opening
                                                // "[[+" (or the first character otherwise) and the
                                                // first "]]", with angle-bracketed markup removed.
                                                // For "[[+product_name]]" this is "product_name".
                                                // The replace below then formats "[[+{0}]]" around
                                                // that name.
                                                var nameStart = textContent.StartsWith("[[+") ? 3 : 1;
                                                var fieldName = RemoveAngleBracketed(textContent.Substring(nameStart, closeIndex - nameStart));
                                                // The break leaves the rest of this row's cells
                                                // unscanned, and the row is then skipped as a
                                                // header.
                                                if (!string.IsNullOrWhiteSpace(fieldName) && fieldName.Contains("LOOP:"))
                                                {
                                                    hasLoopRow = true;
                                                    skipLoopRow = true;
                                                    firstDataRow = 2;
                                                    break;
                                                }
                                                if (!string.IsNullOrWhiteSpace(fieldName))
                                                {
                                                    fieldName = fieldName.Replace("IF EXISTS", "");
                                                    // The field names in fieldNames are collected in cell
                                                    // order across every row scanned. Later, the Nth
                                                    // cell of a data row is filled from the Nth name, so
                                                    // the column order of the template has to match.
                                                    fieldNames.Add(fieldName);
                                                }
                                                // The "<!--" text and the placeholder are removed
                                                // from the cell. Whatever markup remains is where a
                                                // value is written later by string replacement.
                                                var replace = cell.InnerHtml.Replace("<!--", "").Replace(string.Format("[[+{0}]]", fieldName), "");
                                                cell.InnerHtml = replace;
                                                // These checks use StartsWith on the upper-cased
                                                // trimmed text, so the placeholder must open the
                                                // cell for the serial or details flags to be set.
                                                if (textContent.ToUpper().StartsWith("[[+PRODUCT_SERIALNUMBER]]"))
                                                {
                                                    hasSerialNumberField = true;
                                                }
                                                else if (textContent.ToUpper().StartsWith("[[+PRODUCT_DETAILS]]") || textContent.ToUpper().StartsWith("[[+PRODUCT_EXPANDED_DETAILS]]"))
                                                {
                                                    hasDetailsField = true;
                                                }
                                                else if (textContent.ToUpper().Contains("[[+PRODUCT_DETAILS]]"))
                                                {
                                                    groupedByCondition = true;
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
                            // The continue bypasses the rowIndex increment at the end of the loop,
                            // so the LOOP row is not counted in rowIndex.
                            if (skipLoopRow)
                            {
                                skipLoopRow = false;
                                continue;
                            }
                            else if (groupedByCondition)
                            {
                                // When there are no grouped products, nothing is replaced. The
                                // break below still ends the scan, so the table keeps its stripped
                                // template rows.
                                if (products != null && products.Count > 0)
                                {
                                    // The snapshot is taken after this row's placeholders were
                                    // stripped, so every section starts from the cleaned template
                                    // and the recorded fieldNames.
                                    var outerHtml = table.OuterHtml;
                                    var savedRowIndex = rowIndex;
                                    var enumerator4 = products.Keys.GetEnumerator();
                                    try
                                    {
                                        while (enumerator4.MoveNext())
                                        {
                                            var groupKey = enumerator4.Current;
                                            // A new document is parsed for each group so that the
                                            // clones for one group do not carry into the next
                                            // group's section.
                                            var sectionParser = new AngleSharp.Html.Parser.HtmlParser();
                                            var sectionDocument = sectionParser.ParseDocument(outerHtml);
                                            // rowIndex is restored before each group because the
                                            // fill loop below resets it to 0 and counts it up.
                                            if (hasLoopRow)
                                            {
                                                rowIndex = 2;
                                            }
                                            else
                                            {
                                                rowIndex = savedRowIndex;
                                            }
                                            // groupSubtotal is that group's subtotal, the sum of Total over
                                            // its products. It is passed in as the total, so
                                            // totals inside a section reflect the group and not
                                            // the whole opportunity.
                                            var groupSubtotal = 0m;
                                            var enumerator5 = products[groupKey].GetEnumerator();
                                            try
                                            {
                                                while (enumerator5.MoveNext())
                                                {
                                                    var cOrderProduct = (IOpportunityProduct)enumerator5.Current;
                                                    groupSubtotal += cOrderProduct.Total;
                                                }
                                            }
                                            finally
                                            {
                                                enumerator5.Dispose();
                                            }
                                            var enumerator6 = sectionDocument.All.Where(_element => _element.TagName == "TABLE" && _element.InnerHtml.Contains("[[+product_name]]")).GetEnumerator();
                                            try
                                            {
                                                while (enumerator6.MoveNext())
                                                {
                                                    var htmlTableElement = (AngleSharp.Html.Dom.IHtmlTableElement)enumerator6.Current;
                                                    var groupProducts = products[groupKey];
                                                    // The template row at rowIndex is cloned so that the
                                                    // section has one row per product. When firstDataRow is 2,
                                                    // one fewer clone is inserted, because the existing
                                                    // rows already account for one product.
                                                    var innerHtml = htmlTableElement.Rows[rowIndex].InnerHtml;
                                                    // Example: with firstDataRow 1 and 3 products, i
                                                    // runs over 1 and 2, so two copies are inserted and
                                                    // the section holds three product rows.
                                                    for (var i = firstDataRow; i < groupProducts.Count; i++)
                                                    {
                                                        // Each copy is inserted at rowIndex, ahead of the
                                                        // template row. All copies are identical, so their
                                                        // order does not matter.
                                                        var newRow = htmlTableElement.InsertRowAt(rowIndex);
                                                        newRow.InnerHtml = innerHtml;
                                                    }
                                                    rowIndex = 0;
                                                    var productIndex = 0;
                                                    var enumerator7 = htmlTableElement.Rows.GetEnumerator();
                                                    try
                                                    {
                                                        while (enumerator7.MoveNext())
                                                        {
                                                            var sectionRow = enumerator7.Current;
                                                            // Rows before firstDataRow are headers. Only rows from
                                                            // firstDataRow onward are filled, one product each, until the
                                                            // group's list runs out.
                                                            if (rowIndex >= firstDataRow && productIndex < groupProducts.Count)
                                                            {
                                                                var cellIndex = 0;
                                                                var enumerator8 = sectionRow.Cells.GetEnumerator();
                                                                try
                                                                {
                                                                    while (enumerator8.MoveNext())
                                                                    {
                                                                        var cell = enumerator8.Current;
                                                                        // Cells beyond the number of recorded field names
                                                                        // are left untouched.
                                                                        if (cellIndex < fieldNames.Count)
                                                                        {
                                                                            string cellValue;
                                                                            // Values come from the group's current product, with
                                                                            // the group subtotal and the group key. When the
                                                                            // lookup fails, the cell keeps its markup unchanged.
                                                                            if (TryGetMergeFieldValue(fieldNames[cellIndex], cmyrecord, ccontact, ccompany, cgroup, copportunity, groupProducts[productIndex], groupSubtotal, out cellValue, version_number, groupKey))
                                                                            {
                                                                                // Only the literal text "<SPAN>" in the cell's
                                                                                // serialized HTML is replaced. If that text is
                                                                                // absent, the cell does not change.
                                                                                cell.InnerHtml = cell.InnerHtml.Replace("<SPAN>", cellValue);
                                                                            }
                                                                        }
                                                                        cellIndex++;
                                                                    }
                                                                }
                                                                finally
                                                                {
                                                                    if (enumerator8 != null)
                                                                    {
                                                                        enumerator8.Dispose();
                                                                    }
                                                                }
                                                                // productIndex advances only on filled rows, so
                                                                // header rows do not use up products.
                                                                productIndex++;
                                                            }
                                                            rowIndex++;
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        if (enumerator7 != null)
                                                        {
                                                            enumerator7.Dispose();
                                                        }
                                                    }
                                                    // The section is decoded here with its own subtotal
                                                    // and group key, so "&lt;field&gt;" placeholders
                                                    // inside it resolve per group.
                                                    var sectionHtml = DecodeHtmlEntities(htmlTableElement.OuterHtml, cmyrecord, ccontact, ccompany, cgroup, copportunity, version_number, groupSubtotal, groupKey);
                                                    // Each section's finished table is collected into
                                                    // groupedSections with a blank line after it. The original
                                                    // table is swapped for a "<DIV/>" marker, and that
                                                    // marker is replaced with the collected sections
                                                    // after decoding.
                                                    groupedSections = groupedSections + sectionHtml + "<BR/>" + "<BR/>";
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
                                    // The marker contains no '&', so it passes through the final
                                    // decoding unchanged and can then be found and replaced.
                                    table.OuterHtml = "<DIV/>";
                                }
                                // The break runs whether or not sections were built, so no later
                                // row of this table is scanned.
                                break;
                            }
                            // The serial-number and details expansion runs only when the ungrouped
                            // list exists and has at least one product.
                            if ((hasSerialNumberField || hasDetailsField) && oppProdListUnGrp != null && oppProdListUnGrp.Count > 0)
                            {
                                // The expansion happens only when the field row sits at rowIndex
                                // 1. At any other index, the row is just counted and scanning goes
                                // on.
                                if (rowIndex == 1)
                                {
                                    // A serial-number row iterates oppProdListUnGrp and a details row
                                    // iterates oppProdListGrp, so the two lists are expected to have their own
                                    // product counts.
                                    var rowProducts = hasSerialNumberField ? oppProdListUnGrp : oppProdListGrp;
                                    // Example: with 3 products, j runs over 1 and 2, so two copies
                                    // of the field row are inserted ahead of it, giving three
                                    // product rows.
                                    for (var j = 1; j < rowProducts.Count; j++)
                                    {
                                        var newRow = table.InsertRowAt(rowIndex);
                                        newRow.InnerHtml = row.InnerHtml;
                                    }
                                    rowIndex = 0;
                                    var enumerator9 = table.Rows.GetEnumerator();
                                    try
                                    {
                                        while (enumerator9.MoveNext())
                                        {
                                            var tableRow = enumerator9.Current;
                                            // The row at index firstDataRow + k is filled from product k.
                                            // The upper bound uses rowProducts.Count, so rows that come
                                            // after the inserted block are not filled.
                                            if (rowIndex >= firstDataRow && rowIndex <= rowProducts.Count)
                                            {
                                                var cellIndex = 0;
                                                var enumerator10 = tableRow.Cells.GetEnumerator();
                                                try
                                                {
                                                    while (enumerator10.MoveNext())
                                                    {
                                                        var cell = enumerator10.Current;
                                                        if (cellIndex < fieldNames.Count)
                                                        {
                                                            string cellValue;
                                                            // Outside grouped sections, the opportunity-wide
                                                            // totalcost and an empty group key are passed.
                                                            if (TryGetMergeFieldValue(fieldNames[cellIndex], cmyrecord, ccontact, ccompany, cgroup, copportunity, rowProducts[rowIndex - firstDataRow], totalcost, out cellValue, version_number, ""))
                                                            {
                                                                // Here the literal text "<P>" is replaced, unlike
                                                                // the "<SPAN>" used in grouped sections.
                                                                cell.InnerHtml = cell.InnerHtml.Replace("<P>", cellValue);
                                                            }
                                                        }
                                                        cellIndex++;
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
                                            rowIndex++;
                                        }
                                    }
                                    finally
                                    {
                                        if (enumerator9 != null)
                                        {
                                            enumerator9.Dispose();
                                        }
                                    }
                                    // After the expansion, scanning of this table stops.
                                    break;
                                }
                            }
                            rowIndex++;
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
            // The whole document is decoded with the opportunity total. Grouped sections were
            // decoded on their own and are inserted only afterwards, so they are not decoded a
            // second time.
            var mergedHtml = DecodeHtmlEntities(htmlDocument.DocumentElement.OuterHtml, cmyrecord, ccontact, ccompany, cgroup, copportunity, version_number, totalcost, "");
            if (!string.IsNullOrWhiteSpace(groupedSections) && mergedHtml.Contains("<DIV/>"))
            {
                // Replace substitutes every "<DIV/>" occurrence. With more than one grouped table,
                // each marker receives the full concatenation of all sections.
                mergedHtml = mergedHtml.Replace("<DIV/>", groupedSections);
            }
            progressForm.Close();
            try
            {
                var tempFileName = actContext.getTempFileName(Path.GetFileName(templatefilename));
                // HTML is assigned only after GetHTML_FromHtml returns. If that call throws, the
                // catch shows the message and HTML stays empty.
                HTML = GetHTML_FromHtml(mergedHtml, templatefilename, true, "Signature Set", null, out IMAGES);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Template Save Failed!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return false;
        }

        /// <summary>
        /// Returns its first argument unchanged and ignores the second.
        /// </summary>
        private string Identity(string value, string unused)
        {
            return value;
        }

        /// <summary>
        /// Copies the HTML character by character and turns each "&amp;lt;name&amp;gt;" into the
        /// value TryGetMergeFieldValue gives for that name, with no product and the given total and
        /// group key. Text between the two entities is gathered and never copied, so a failed
        /// lookup removes the placeholder.
        /// </summary>
        private string DecodeHtmlEntities(string html, Contact myRecord, Contact contact, Company company, Group group,
            Opportunity opportunity, int versionNumber, decimal total, string groupKey)
        {
            var stringBuilder = new StringBuilder();
            var entity = string.Empty;
            var fieldText = string.Empty;
            var inEntity = false;
            var inField = false;
            // This is a single-pass state machine. inEntity means an entity such as "&lt;" is being
            // collected in entity. inField means that text after "&lt;" is being gathered in
            // fieldText as a merge-field name until "&gt;" closes it.
            for (var i = 0; i < html.Length; i++)
            {
                var c = html[i];
                // An '&' starts a new entity and ends any field being gathered. The gathered field
                // text is then neither looked up nor emitted unless a later "&lt;" flushes it.
                if (!inEntity && c == '&')
                {
                    if (!string.IsNullOrWhiteSpace(entity))
                    {
                        stringBuilder.Append(entity);
                    }
                    entity = c.ToString();
                    inEntity = true;
                    inField = false;
                    continue;
                }
                if (inEntity)
                {
                    entity += c.ToString();
                    // An entity is checked only when its ';' arrives. "&lt;" and "&gt;" are both
                    // four characters with ';' last, so they are handled here before the length
                    // check below.
                    if (c == ';')
                    {
                        if (entity == "&lt;")
                        {
                            // Text gathered after an earlier "&lt;" that never closed is written
                            // out without that "&lt;".
                            if (!string.IsNullOrWhiteSpace(fieldText))
                            {
                                stringBuilder.Append(fieldText);
                            }
                            fieldText = string.Empty;
                            inField = true;
                            inEntity = false;
                            entity = string.Empty;
                        }
                        else if (entity == "&gt;")
                        {
                            // For the example "&lt;Contact&gt;", the name "Contact" is looked up
                            // with no product. If the lookup fails, nothing is emitted and the
                            // placeholder disappears from the output.
                            if (TryGetMergeFieldValue(fieldText, myRecord, contact, company, group, opportunity, null, total, out var result, versionNumber, groupKey))
                            {
                                stringBuilder.Append(result);
                            }
                            fieldText = string.Empty;
                            entity = string.Empty;
                            inEntity = false;
                        }
                    }
                    // Any four-character entity other than "&lt;", such as "&gt;" outside a field
                    // or "&amp" followed by a further character, is written back unchanged. Longer
                    // entities keep accumulating until they reach four characters or a ';'.
                    if (!string.IsNullOrWhiteSpace(entity) && entity.Length == 4)
                    {
                        // Example: "&nbsp;" gives "&nbs" here. Then 'p' and ';' are copied as
                        // plain characters, so the text comes out unchanged.
                        stringBuilder.Append(entity);
                        entity = string.Empty;
                        inEntity = false;
                    }
                }
                else if (inField)
                {
                    // Inside a field, each character goes only to fieldText, not to the output.
                    fieldText += c.ToString();
                }
                else
                {
                    stringBuilder.Append(c);
                }
            }
            // An entity shorter than four characters left at the end of the input, or field text
            // with no closing "&gt;", is not appended.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Turns a decimal into text without trailing decimal zeros and appends suffix.
        /// </summary>
        private string FormatAmount(decimal amount, bool emptyIfBlank = false, string suffix = "")
        {
            // Trailing zeros are trimmed only when the text contains ".00". trimmingZeros is set once,
            // and the first kept character or the '.' clears it, so 12.500 stays "12.500" while
            // 12.00 becomes "12". The culture's decimal separator has to be '.' for this to work.
            var amountText = amount.ToString();
            var trimmedText = "";
            // Example: 12.005 contains ".00", but its last character '5' is kept, which clears
            // trimmingZeros, so the text stays "12.005".
            var trimmingZeros = amountText.Contains(".00");
            var i = amountText.Length - 1;
            while (i >= 0)
            {
                // Reaching the '.' stops trimming, so zeros in the integer part stay. For example,
                // 100.00 becomes "100." and then "100".
                if (amountText[i] == '.')
                {
                    trimmingZeros = false;
                }
                if (!(trimmingZeros && amountText[i] == '0'))
                {
                    var ch = amountText[i];
                    trimmedText = ch + trimmedText;
                    trimmingZeros = false;
                }
                i--;
            }
            // This removes the '.' left behind when every decimal digit was trimmed.
            trimmedText = trimmedText.TrimEnd('.');
            // An empty string is returned only when emptyIfBlank is set and the trimmed text is
            // empty. In every other case the suffix is appended.
            return (!emptyIfBlank || !(trimmedText == "")) ? (trimmedText + suffix) : "";
        }

        /// <summary>
        /// Builds the output file name from the template's base name and an extension chosen by the
        /// save flag, through BuildOutputPath. It returns an empty string for a blank template or
        /// when an exception is shown to the user.
        /// </summary>
        private string GenerateOutputName(Merge_Records cmergerecords, string cmergetemplate, bool csave_folder, string outputFolder, out int ncount, string nameSuffix)
        {
            ncount = 0;
            var outputName = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(cmergetemplate))
                {
                    // The comparison is case-sensitive, so a template ending in ".DOCX" is treated
                    // as ".doc".
                    var isDocx = cmergetemplate.EndsWith(".docx");
                    var fileInfo = new FileInfo(cmergetemplate);
                    // Example: a template "C:\T\Quote.docx" becomes "Quote" here.
                    cmergetemplate = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);
                    bool ccomplete_mailMerge;
                    // When csave_folder is true, the extension is ".pdf". Otherwise it follows the
                    // template type. The mail-merge completion flag from BuildOutputPath is
                    // discarded.
                    outputName = BuildOutputPath(cmergerecords, cmergetemplate, !csave_folder ? (isDocx ? ".docx" : ".doc") : ".pdf", outputFolder, out ccomplete_mailMerge, out ncount, nameSuffix);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Merge Failed!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return outputName;
        }

        /// <summary>
        /// Opens the PDF with PdfSharp, sets a user password and a permission set, and saves it
        /// over the same path. Form filling and modification stay allowed, while printing,
        /// extraction, annotation and assembly are denied.
        /// </summary>
        private void ProtectPdf(string fileName, string password)
        {
            var pdfDocument = PdfSharp.Pdf.IO.PdfReader.Open(fileName);
            var securitySettings = pdfDocument.SecuritySettings;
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

        /// <summary>
        /// Rewrites the PDF at fileName as an encrypted copy of itself. It reads from a temporary
        /// copy, because the source file is replaced by the writer.
        /// </summary>
        private void EncryptPdf(string fileName, string password)
        {
            // A new GUID makes the temporary name unique in the temp folder.
            var path = string.Format("{0}{1}.{2}", Path.GetTempPath(), Guid.NewGuid(),
                Path.GetExtension(fileName));
            File.Copy(fileName, path);
            // The owner and user passwords are the same ASCII bytes of password.
            var ownerPassword = Encoding.ASCII.GetBytes(password);
            var userPassword = Encoding.ASCII.GetBytes(password);
            var reader = new iText.Kernel.Pdf.PdfReader(path);
            var properties = new iText.Kernel.Pdf.WriterProperties().SetStandardEncryption(ownerPassword,
                userPassword, 264, 10);
            // The writer targets the original path, and the reader uses the copy, so the output
            // replaces the original file.
            var writer = new iText.Kernel.Pdf.PdfWriter(fileName, properties);
            var pdfDocument = new iText.Kernel.Pdf.PdfDocument(reader, writer);
            // Closing the document writes the encrypted output and releases the reader and the
            // writer.
            pdfDocument.Close();
            try
            {
                // Failure to delete the temporary copy is ignored.
                File.Delete(path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends every page of each listed PDF, in list order, to a new document at outputFile.
        /// </summary>
        private void MergePdfs(string outputFile, List<string> pdfDocuments)
        {
            // When the only input is the output file itself (compared ignoring case), there is
            // nothing to merge and the file is left alone.
            var outputIsOnlyInput = pdfDocuments.Count == 1
                && outputFile.Equals(pdfDocuments[0], StringComparison.InvariantCultureIgnoreCase);
            if (outputIsOnlyInput)
            {
                return;
            }
            var pdfDocument = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(outputFile));
            var pdfMerger = new iText.Kernel.Utils.PdfMerger(pdfDocument);
            using (var enumerator = pdfDocuments.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var sourceFile = enumerator.Current;
                    var sourceDocument = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfReader(sourceFile));
                    // Pages 1 to the source's page count are merged, so every page of each source
                    // is copied.
                    pdfMerger.Merge(sourceDocument, 1, sourceDocument.GetNumberOfPages());
                    sourceDocument.Close();
                    WriteLog(string.Format("{0}.tmp", sourceFile));
                }
            }
            // Closing the merged document writes outputFile.
            pdfDocument.Close();
        }
    }
}
