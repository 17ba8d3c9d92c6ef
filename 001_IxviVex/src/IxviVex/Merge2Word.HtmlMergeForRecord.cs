/*
 * Merges a contact and a payment record into an HTML template, and resolves single Word merge
 * fields for the same record. doMerge_HTML reads the template as code page 1252, re-encodes it to
 * UTF-8, parses it with AngleSharp and walks every table. In table cells it swaps bracketed PH_
 * merge codes for a [REPLACE_ME_WITH_SOMETHING] placeholder and collects the codes in cell order.
 * Rows are then cloned and their placeholders filled through TryMergeField, and per-group table
 * copies can be gathered for a REPLACE_ME_WITH_EXTRAS marker. The whole serialized document is
 * then rescanned by processOuterHTML, and GetHTML_FromHtml produces the final HTML and its
 * embedded images.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Opportunities;

using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using System.IO;
using Newtonsoft.Json;
using AngleSharp.Html.Parser;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;

namespace IxviVex
{
    public partial class Merge2Word
    {
        /// <summary>
        /// Processes a field in our document.
        /// </summary>
        /// <param name="f">Our document field</param>
        /// <param name="c">Our contact record</param>
        /// <param name="output">Output from the merge</param>
        /// <param name="product_id">product id, is passed if processing parsing out product code for product line items</param>
        /// <returns>True or false depending on results</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ResolveMergeField(Microsoft.Office.Interop.Word.Field f, Contact c, FenlaVia_MergeRecord pp, decimal totalvolume, out string output, int version_number, string product_id)
        {
            var fieldCode = f.Code.Text;

            if (fieldCode.StartsWith("MERGEFIELD PH_"))
            {
                // Any exception while splitting the code or reading the record is swallowed, so
                // the field is then resolved by the general path below instead of failing the
                // merge.
                try
                {
                    // Skipping 14 characters drops exactly the "MERGEFIELD PH_" prefix, so
                    // "MERGEFIELD PH_AB:CD more" leaves "AB:CD more", and only the first
                    // space-separated token "AB:CD" is examined.
                    var phr = fieldCode.Substring(14);
                    var hparts = phr.Split(' ');
                    if (hparts.Length > 0)
                    {
                        var hparts2 = hparts[0].Split(':');
                        // Only a token with exactly one ':' is handled here; "AB" or "AB:CD:EF",
                        // like any argument missing from the switch, falls through to
                        // ResolveMergeFieldValue.
                        if (hparts2.Length == 2)
                        {
                            var fcode = hparts2[0];
                            var fargument = hparts2[1];
                            switch (fargument)
                            {
                                // The comma, divider and plain total arguments all produce the
                                // same FormatAmount text of invoiceTotal.
                                case ActMergeClass.PAYPAC_TOTAL_COMMA:
                                case ActMergeClass.PAYPAC_TOTAL_DIV:
                                case ActMergeClass.PAYPAC_TOTAL_PLAIN:
                                    output = FormatAmount(pp.invoiceTotal);
                                    return true;

                                // The three number arguments all return the invoice number as
                                // stored, with no amount formatting.
                                case ActMergeClass.PAYPAC_TOTAL_INV_NUM:
                                case ActMergeClass.PAYPAC_TOTAL_TRANS_NUM:
                                case ActMergeClass.PAYPAC_TOTAL_TRANS_ID:
                                    output = pp.invoiceNumber;
                                    return true;
                            }
                        }
                    }
                }
                catch
                {
                    //Do nothing
                }

            }
            // Fields not handled above go to the general resolver with the payer taken from the
            // payment record and the other record slots left null; output and the result come from
            // that call.
            return ResolveMergeFieldValue(f, c, null, pp.Payer, null, null, null, null, totalvolume, out output, version_number, product_id);

        }




        /// <summary>
        /// Creates a HTML output based off of our contact record, paypac record and a html file itself
        /// </summary>
        /// <param name="templatefilename">Full path to our html file</param>
        /// <param name="cmyrecord">Our contact</param>
        /// <param name="pp">PayPac record</param>
        /// <param name="HTML">HTML output in a string</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool doMerge_HTML(string templatefilename,
                                  Contact cmyrecord,
                                  FenlaVia_MergeRecord pp,
                                 bool displayhiddenproducts,
                                  out string HTML,
                                 out List<ActClass_Outlook_EmbeddedItem> IMAGES,
                                  int version_number)
        {
            // Both out values are set before any work, and HTML is reassigned only when conversion
            // succeeds, so a false return leaves HTML empty.
            HTML = System.String.Empty;
            IMAGES = new List<ActClass_Outlook_EmbeddedItem>();

            // The bar starts with three steps; every table found later raises Maximum, so the bar
            // grows with the template.
            ProgressForm pro = new ProgressForm("Merging records to HTML...", "", 3);

            //Show progress
            pro.Show();
            pro.Refresh();
            pro.stepprogresbar("Merging to html");


            // Convert it to use UTF-8
            System.Text.Encoding euro = System.Text.Encoding.GetEncoding(1252);
            System.Text.Encoding utf8 = System.Text.Encoding.UTF8;

            // The template bytes are read as Windows code page 1252 and converted to UTF-8 before
            // decoding, so single-byte characters such as « become proper text for the parser.
            byte[] win1251Bytes;
            win1251Bytes = ReadFileBytes(templatefilename);

            // Perform the conversion from one encoding to the other
            byte[] utf8Bytes = System.Text.Encoding.Convert(euro, utf8, win1251Bytes);

            // Convert the new byte[] into a string
            String STRHTML = System.Text.Encoding.UTF8.GetString(utf8Bytes);

            var parser = new HtmlParser();



            var document = parser.ParseDocument(STRHTML);



            //totalvolume 
            decimal totalvolume = 0;

            // The product lists and group map begin null; the expansion branches below test them
            // and act only when they are non-null and non-empty.
            System.Collections.Generic.List<OpportunityProduct> hiddenprga = null;

            List<OpportunityProduct> visibleprga = null;

            Dictionary<string, List<OpportunityProduct>> combinedprod_groups = null;

            OpportunityProduct f = null;

            if (hiddenprga != null)
            {
                if (hiddenprga.Count > 0)
                {
                    f = hiddenprga[0];
                }
            }


            // Collects one filled table copy per product group, each followed by <br />, for
            // insertion at the REPLACE_ME_WITH_EXTRAS marker once the whole document is
            // serialized.
            string addHTMLToEnd = "";
            foreach (var e in document.All.Where(m => m.LocalName == "table"))
            {

                var table = (IHtmlTableElement)e;

                // A null list counts as one step, so with both lists null each table adds two to
                // the bar's maximum.
                pro.progressbar.Maximum += (hiddenprga == null ? 1 : hiddenprga.Count) + (visibleprga == null ? 1 : visibleprga.Count);

                pro.stepprogresbar("Processing product lines");

                // Counts the rows of this table handled so far, leaving out skipped group marker
                // rows, and doubles as the row index used for cloning and filling.
                int smallestrow = 0;



                // Index of the first row to fill; a group marker row moves it to 2 so rows 0 and 1
                // are left unfilled.
                int startrow = 1;



                // These flags are set while scanning cells and decide, after each row, whether
                // rows are cloned from it, the table is rebuilt per group, or the row is only
                // counted.
                bool displayed_hidden_lines = false;

                bool displayed_visible_lines = false;

                bool is_hidden_row = false;

                bool is_group_row = false;

                bool skip_row = false;

                // Merge codes found in code cells, in cell order; the code at position i is merged
                // into the i-th cell of every filled row.
                List<string> prod_fields = new List<string>();


                foreach (var row in table.Rows)
                {

                    foreach (var cell in row.Cells)
                    {

                        // TextContent gives the cell's text without tags, so codes and markers are
                        // matched on visible text while replacement below works on InnerHtml.
                        var celltext = cell.TextContent;
                        if (!string.IsNullOrWhiteSpace(celltext))
                        {
                            celltext = celltext.Trim();

                            if (!string.IsNullOrWhiteSpace(celltext))
                            {
                                if (celltext.Contains("<!-- PAYPAC"))
                                {
                                    //This marks the beginning of a black out block. Tho we are just setting a flag here.
                                    is_hidden_row = true;
                                }
                            }

                            // A cell counts as a merge cell when its text opens with [, « or <
                            // followed by MERGEFIELD PH_, or with { when it also names PROD_;
                            // after a hidden marker, every later non-blank cell in the row is
                            // examined too.
                            if (celltext.StartsWith("[MERGEFIELD PH_") || (celltext.StartsWith("{MERGEFIELD PH_") && celltext.Contains("PROD_")) || celltext.StartsWith("«MERGEFIELD PH_") || celltext.StartsWith("<MERGEFIELD PH_") || is_hidden_row)

                            {


                                // Only cells containing ']' go further, whichever bracket they
                                // open with; the code is the text between the first character and
                                // the first ']'.
                                int closing_position = celltext.IndexOf("]");

                                if (closing_position > -1)
                                {
                                    // For "[MERGEFIELD PH_PROD_NAME] each", ']' is at index 24, so
                                    // Substring(1, 23) yields "MERGEFIELD PH_PROD_NAME" before
                                    // RemoveAngleBracketed is applied.
                                    var fieldcode1 = RemoveAngleBracketed(celltext.Substring(1, closing_position - 1));

                                    var fieldcode2 = celltext.Substring(closing_position + 1);

                                    // A code containing "-G_" marks a group marker row: the
                                    // remaining cells of the row are not scanned and filling later
                                    // starts at row 2.
                                    if (!string.IsNullOrWhiteSpace(fieldcode1) && fieldcode1.Contains("-G_"))
                                    {

                                        is_group_row = true;
                                        skip_row = true;
                                        startrow = 2;
                                        break;
                                    }

                                    if (!string.IsNullOrWhiteSpace(fieldcode1))
                                    {

                                        // Any '[' left inside the code is removed before it is
                                        // stored.
                                        fieldcode1 = fieldcode1.Replace("[", "");
                                        prod_fields.Add(fieldcode1);
                                    }

                                    //Replace the merge code in the table cell with the placeholder that the row fill below replaces.
                                    var s_newcellhtml = cell.InnerHtml.Replace(string.Format("[{0}]", fieldcode1), "[REPLACE_ME_WITH_SOMETHING]");

                                    // The placeholder appears only when "[code]" occurs literally
                                    // in the cell's InnerHtml; otherwise the same HTML is written
                                    // back.
                                    cell.InnerHtml = s_newcellhtml;



                                    //Control when to go into display mode, this is triggered off hidden.
                                    if (celltext.StartsWith("{MERGEFIELD PH_"))
                                    {
                                        // A brace-form code selects the hidden product list later
                                        // on, while square and guillemet forms select the visible
                                        // list.
                                        displayed_hidden_lines = true;
                                    }
                                    else
                                    {
                                        if (celltext.StartsWith("[MERGEFIELD PH_") || celltext.StartsWith("«MERGEFIELD PH_"))
                                        {
                                            displayed_visible_lines = true;
                                        }
                                        else
                                        {
                                            // An angle-bracket code sets neither display flag; it
                                            // switches the table into group mode only when its
                                            // text also contains "<!-- STARTPROD".
                                            if (celltext.Contains("<!-- STARTPROD"))
                                            {

                                                is_hidden_row = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                    // A group marker row is consumed here without advancing smallestrow, and the
                    // flag is cleared for the next row.
                    if (skip_row)
                    {
                        skip_row = false;
                    }
                    else
                    {
                        // Once a hidden or STARTPROD marker row is reached, processing of this
                        // table ends at the break below, whether or not groups were available.
                        if (is_hidden_row)
                        {
                            if (combinedprod_groups != null && combinedprod_groups.Count > 0)
                            {
                                //insert rows here

                                var trows = table.OuterHtml;
                                // The whole table is reparsed from its OuterHtml once per group
                                // key, so every group gets an independent copy to expand and fill.
                                foreach (var key in combinedprod_groups.Keys)
                                {
                                    var parser2 = new HtmlParser();



                                    var document2 = parser2.ParseDocument(trows);

                                    if (is_group_row)
                                    {
                                        // After a group marker row, the row to clone is row 2 of
                                        // the copy.
                                        smallestrow = 2;
                                    }
                                    // The sum of Total over the group's products is passed as the
                                    // volume for every field in this copy; products totaling 10
                                    // and 15 give 25.
                                    decimal group_total = 0.0M;
                                    foreach (var fz in combinedprod_groups[key])
                                    {
                                        group_total += fz.Total;
                                    }
                                    foreach (var t in document2.All.Where(m => m.LocalName == "table"))
                                    {



                                        var t_groupvalue = (IHtmlTableElement)t;
                                        var ops = combinedprod_groups[key];

                                        // The template row's HTML is taken before insertion;
                                        // inserting ops.Count - startrow copies at its index gives
                                        // three new rows for five products when startrow is 2.
                                        var existing_html = t_groupvalue.Rows[smallestrow].InnerHtml;

                                        for (var i2222 = startrow; i2222 < ops.Count; i2222++)
                                        {
                                            var newrow = t_groupvalue.InsertRowAt(smallestrow);
                                            newrow.InnerHtml = existing_html;
                                        }

                                        smallestrow = 0;


                                        var current_op = 0;
                                        foreach (var r in t_groupvalue.Rows)
                                        {
                                            // Rows from startrow onward are filled, at most one
                                            // per product, and every cell is merged with the group
                                            // key as product id, so all rows in one copy resolve
                                            // with the same key and total.
                                            if (smallestrow >= startrow && current_op < ops.Count)
                                            {
                                                int i3 = 0;
                                                foreach (var cell in r.Cells)
                                                {


                                                    if (i3 < prod_fields.Count)
                                                    {
                                                        string outstring = string.Empty;
                                                        if (TryMergeField(prod_fields[i3], cmyrecord, pp, group_total, out outstring, version_number, key))
                                                        {

                                                            // When TryMergeField returns false, the placeholder
                                                            // text stays in the cell.
                                                            cell.InnerHtml = cell.InnerHtml.Replace("[REPLACE_ME_WITH_SOMETHING]", outstring);
                                                        }
                                                    }

                                                    i3++;
                                                }
                                                current_op++;
                                            }

                                            smallestrow++;
                                        }



                                        // The filled copy is scanned again for remaining merge
                                        // codes with the same group total and key before it is
                                        // queued.
                                        string html_fordoc = processOuterHTML(t_groupvalue.OuterHtml, cmyrecord, pp, version_number, group_total, key);

                                        addHTMLToEnd += html_fordoc + "<br />";
                                    }
                                }

                                // Clearing OuterHtml drops the template table from the main
                                // document once its group copies are queued.
                                table.OuterHtml = "";
                            }
                            break;
                        }

                        //Lines Needing to be populated.
                        //Product lines.
                        if ((displayed_hidden_lines || displayed_visible_lines) && hiddenprga != null && hiddenprga.Count > 0)
                        {
                            // smallestrow is 1 at the second counted row, that is, a template row
                            // directly under one header row; other rows are only counted.
                            if (smallestrow == 1)
                            { //Found first tr inside table.

                                // The hidden list is used when a brace-form code was seen,
                                // otherwise the visible list.
                                List<OpportunityProduct> ops = (!displayed_hidden_lines) ? visibleprga : hiddenprga;

                                // ops.Count - 1 copies are inserted at the template's index, so
                                // three products give two new rows plus the original at indices 1
                                // to 3.
                                for (var i23 = 1; i23 < ops.Count; i23++)
                                {
                                    // This will create additional rows and build the rows.

                                    var newrow = table.InsertRowAt(smallestrow);
                                    // Copies take this row's HTML, which already carries the
                                    // placeholders written during the cell scan.
                                    newrow.InnerHtml = row.InnerHtml;

                                }

                                smallestrow = 0; //So its an index

                                foreach (var r in table.Rows)
                                {
                                    // Rows from startrow to ops.Count inclusive are filled, which
                                    // with startrow 1 covers exactly the template row and its
                                    // copies.
                                    if (smallestrow >= startrow && smallestrow <= ops.Count)
                                    {
                                        int i = 0;
                                        foreach (var cell in r.Cells)
                                        {


                                            if (i < prod_fields.Count)
                                            {
                                                string outstring = string.Empty;
                                                // Product-line fields use the document's totalvolume
                                                // and an empty product id.
                                                if (TryMergeField(prod_fields[i], cmyrecord, pp, totalvolume, out outstring, version_number, ""))
                                                {

                                                    cell.InnerHtml = cell.InnerHtml.Replace("[REPLACE_ME_WITH_SOMETHING]", outstring);
                                                }
                                            }

                                            i++;
                                        }
                                    }

                                    smallestrow++;
                                }



                                // Filling runs once per table, so the remaining rows are not
                                // scanned.
                                break;
                            }
                        }

                        smallestrow++;
                    }
                }


            }

            //Now our document is built, we need to get our merge codes again.
            string doc = processOuterHTML((document.DocumentElement).OuterHtml, cmyrecord, pp, version_number, totalvolume, "");

            // The queued group tables replace the marker only when both exist; otherwise any
            // marker text stays in the result.
            if (!string.IsNullOrWhiteSpace(addHTMLToEnd) && doc.Contains("REPLACE_ME_WITH_EXTRAS"))
            {
                doc = doc.Replace("REPLACE_ME_WITH_EXTRAS", addHTMLToEnd);
            }
            // The progress form closes before conversion, so it is already closed on both the
            // success and the error path below.
            pro.Close();

            try
            {

                string wordfile = actContext.getTempFileName(Path.GetFileName(templatefilename));


                // GetHTML_FromHtml turns the merged markup into the returned HTML and fills
                // IMAGES.
                HTML = GetHTML_FromHtml(doc, templatefilename, true, "Test", null, out IMAGES);

                return true;
            }
            catch (Exception e2)
            {
                // Conversion errors are reported in a message box and the method returns false
                // instead of throwing.
                MessageBox.Show(e2.Message, "Merge Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            return false;
        }


        /// <summary>
        /// Take our HTML and process our Merge codes
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string processOuterHTML(string HTML, Contact cmyrecord, FenlaVia_MergeRecord pp, int version_number, decimal totalvulume, string product_id)
        {
            // The merged text is rebuilt here one character at a time, while a run that starts
            // with '&' is held back in newMergeTextPackage until it is written back or resolved.
            StringBuilder output = new StringBuilder();



            string newMergeTextPackage = string.Empty;
            string newMergeCodeOut = string.Empty;
            // isInMerge means a '&' capture is open; isMergeComplete routes plain characters into
            // newMergeCodeOut instead of the output.
            bool isInMerge = false;

            bool isMergeComplete = false;



            // For "a&nbsp;b" the capture grows to "&nbs", is written back at four characters, and
            // "p;b" then passes through as plain characters, so the text comes out unchanged.
            foreach (char singleChar in HTML)
            {

                //* This loop will print the text one character at a time.

                //1. If isInMerge is false and the singleChar is ‘&’ then change isInMerge to true.

                if (!isInMerge && singleChar == '&')
                {
                    if (!string.IsNullOrWhiteSpace(newMergeTextPackage))
                    {
                        output.Append(newMergeTextPackage);
                    }

                    // A capture always begins with the '&' itself, and isMergeComplete is cleared
                    // so plain characters go straight to output again.
                    newMergeTextPackage = singleChar.ToString();

                    isInMerge = true;
                    isMergeComplete = false;
                }
                else
                {
                    //* while isInMerge is true.
                    if (isInMerge)
                    {

                        //add our single Char to our string
                        newMergeTextPackage = newMergeTextPackage + singleChar.ToString();

                        //if the single Char is “;” then we need to change isInMerge to false
                        if (singleChar == ';')
                        {
                            if (newMergeTextPackage == "amp;")
                            {
                                if (!string.IsNullOrWhiteSpace(newMergeCodeOut))
                                {
                                    output.Append(newMergeCodeOut);
                                }

                                newMergeCodeOut = string.Empty;

                                isMergeComplete = true;
                                isInMerge = false;
                                newMergeTextPackage = string.Empty;
                            }
                            else
                            {
                                // When the captured entity is the escaped guillemet "&#xab;", the
                                // text gathered so far is resolved as a merge code. If resolution
                                // fails, that code text is dropped from the output.
                                if (newMergeTextPackage == "&#xab;")
                                {
                                    //NOTE: This processes the merge code
                                    if (TryMergeField(newMergeCodeOut, cmyrecord, pp, totalvulume, out string transformedMergeCode, version_number, product_id))
                                    {
                                        output.Append(transformedMergeCode);
                                    }
                                    // Both buffers are emptied whether or not resolution
                                    // succeeded, so the next capture starts fresh.
                                    newMergeCodeOut = string.Empty;
                                    newMergeTextPackage = string.Empty;
                                    isInMerge = false;
                                }
                            }
                        }

                        //If the merge code is not empty and it is in fact 4 characters just print it.
                        if (!string.IsNullOrWhiteSpace(newMergeTextPackage))
                        {
                            // A capture that reaches four characters without matching, such as
                            // "&lt;" or "&gt;", is written back unchanged and capturing ends.
                            if (newMergeTextPackage.Length == 4)
                            {
                                output.Append(newMergeTextPackage);
                                newMergeTextPackage = string.Empty;
                                isInMerge = false;
                            }
                        }
                    }
                    else //if nothing else, it has to be an actual characetr, print it in the loop.
                    {
                        // Characters outside a capture are buffered into newMergeCodeOut while
                        // isMergeComplete is set and written directly otherwise.
                        if (isMergeComplete)
                        {
                            newMergeCodeOut = newMergeCodeOut + singleChar.ToString();
                        }
                        else
                        {
                            output.Append(singleChar);
                        }

                    }
                }


            }

            string result = output.ToString();
            return result;
        }
    }
}
