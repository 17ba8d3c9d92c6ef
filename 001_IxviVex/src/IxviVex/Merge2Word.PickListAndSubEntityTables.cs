/*
 * Fills Word tables for a merge from Act! data. FillPickListTable reads a semicolon-separated
 * pick-list value from an opportunity field and lays out one picture and caption per value. It
 * uses the template's first picture to size all the others. BuildSubEntityReport fetches a
 * company's "Time" LabourLink sub-entities and groups them by the tradesperson pick-list
 * description. It pre-inserts rows, then writes group headings, detail lines, group totals and an
 * invoice summary with optional G.S.T. Each method runs only when its CustomFunctionatlity flag is
 * on. Each works on the caller's table in place.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;
using System.Collections.Generic;
using Act.Shared.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.PickLists;
using Act.Shared;
using Act.Shared.Utilities;
using System.Linq;
using System.Windows.Forms;
using Int32 = System.Int32;
using Act.Framework.Opportunities;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    public partial class Merge2Word
    {

        #region functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillPickListTable(ref Table tbl, string field, ref WordClass wc, Act.Framework.Contacts.Contact BillTo, Act.Framework.Contacts.Contact Contact, Act.Framework.Companies.Company Company, Act.Framework.Groups.Group Group, Act.Framework.Opportunities.Opportunity Opportunity)
        {
            try
            {
                if (CustomFunctionatlity.QuariTro_Enabled == false) return;

                // The merge field name carries a "wordfieldimages_" prefix; removing it leaves the
                // opportunity field name, whose descriptor drives both the value read and the
                // pick-list lookup.
                MutableEntityFieldDescriptor ped1 = actContext.Opportunities.getFieldDescriptor(field.Replace("wordfieldimages_", ""), true);

                string val = actContext.Opportunities.getField_String(Opportunity, ped1);

                // An empty field removes the whole table from the document, so no empty picture
                // grid is left behind.
                if (string.IsNullOrWhiteSpace(val))
                {
                    tbl.Delete();
                    return;
                }

                // Removes the merge field in the header cell; if the cell has no field, the error
                // is ignored.
                try { tbl.Rows[1].Cells[1].Range.Fields[1].Delete(); } catch { }

                PickList ipl = actContext.Framework.PickLists.GetPickList(ped1);

                if (ipl == null) return;

                // Empty entries are dropped, so "A;;B;" yields two values.
                string[] data = val.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                Dictionary<string, string> imagesToPlace = new Dictionary<string, string>();

                foreach (string s in data)
                {
                    // Each pick-list value maps to what GetPickListDescription returns for it,
                    // which is later used as an image file path. A value listed twice makes Add
                    // throw, which ends in the message box below.
                    imagesToPlace.Add(s, GetPickListDescription(ipl, s));
                }

                // Each value needs one picture row plus one caption row in a column slot. For
                // example, 7 values in a 3-column table give 7/3 = 2.33, rounded up to 3 row
                // pairs.
                var multipleHelper = ((decimal)data.Length / (decimal)tbl.Columns.Count);
                int rowsNeeded = Convert.ToInt32(Math.Ceiling(multipleHelper));

                if (rowsNeeded > 1)
                {
                    // The template already holds the first pair (rows 2 and 3), so each further
                    // pair adds two rows at the end; 3 pairs add 4 rows.
                    for (int i = 2; i <= rowsNeeded; i++)
                    {
                        Microsoft.Office.Interop.Word.Row row = tbl.Rows.Add();
                        tbl.Rows.Add();
                    }
                }

                int rowNo = 2;
                int colNo = 1;

                // The template must have a picture in row 2, column 1; its width becomes the width
                // of every inserted picture. Without it the indexer throws and the catch below
                // reports it.
                var firstShape = tbl.Rows[2].Cells[1].Range.InlineShapes[1];
                var _shapeWidth = firstShape.Width;

                foreach (string s in imagesToPlace.Keys)
                {
                    // Captions go in the row under the picture row, with any leading number and
                    // space removed.
                    tbl.Rows[rowNo + 1].Cells[colNo].Range.Text = StripLeadingNumber(s);
                    string imagePath = imagesToPlace[s];

                    // When the described file does not exist, the cell keeps whatever picture it
                    // already had and only the caption changes.
                    if (System.IO.File.Exists(imagePath))
                    {
                        try
                        {
                            if (tbl.Rows[rowNo].Cells[colNo].Range.InlineShapes.Count > 0)
                            {
                                tbl.Rows[rowNo].Cells[colNo].Range.InlineShapes[1].Delete();
                            }
                        }
                        catch { }//this should no delete when no image is found so we leave the previous image in place
                        object missingValue = Type.Missing;
                        // The new picture goes into the image cell; with the aspect ratio locked,
                        // setting the width scales the height with it.
                        InlineShape shape = tbl.Rows[rowNo].Cells[colNo].Range.InlineShapes.AddPicture(imagePath, ref missingValue, ref missingValue, ref missingValue);
                        shape.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoCTrue;
                        shape.Width = _shapeWidth;
                    }

                    colNo++;
                    // After the last column, placement wraps to column 1 of the next pair. With 3
                    // columns, the 4th value lands in row 4 with its caption in row 5.
                    if (colNo > tbl.Columns.Count)
                    {
                        colNo = 1;
                        rowNo += 2;
                    }
                }

                tbl.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitWindow);
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user with this caption instead of being thrown to
                // the merge caller.
                MessageBox.Show(ex.Message, "InsertInvoiceImagesInTable");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string StripLeadingNumber(string str)
        {
            try
            {
                // Only text starting with a digit is changed, and only when a space follows. "12
                // Red Door" becomes "Red Door", while "12" and "Red Door" come back unchanged.
                if (char.IsDigit(str[0]))
                {
                    var index = str.IndexOf(' ');
                    if (index > -1)
                    {
                        return str.Substring(index + 1);
                    }
                }
            }
            catch { }
            // An empty string throws on str[0] and null throws on access; both are caught, so the
            // input is returned as given.
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildSubEntityReport(ref Table tbl, ref WordClass wc, Act.Framework.Contacts.Contact BillTo, Act.Framework.Contacts.Contact Contact, Act.Framework.Companies.Company Company, Act.Framework.Groups.Group Group, Act.Framework.Opportunities.Opportunity Opportunity, out Act.Framework.CustomEntities.CustomEntityList<Act.Framework.CustomEntities.CustomSubEntity> LabourLinks)
        {
            // The out value starts as null, so the caller gets null when the feature is off or the
            // query fails.
            LabourLinks = null;

            if (CustomFunctionatlity.FenlaVia_Enabled == false) return;
            try
            {
                ActClass_CustomSubEntities LabourLinkActClass_CustomSubEntities = new ActClass_CustomSubEntities(actContext, "LabourLink");
                Act.Framework.CustomEntities.CustomEntityFieldDescriptor WageDate = LabourLinkActClass_CustomSubEntities.getFieldDescriptor("WageDate");
                // Selects the company's LabourLink sub-entities whose Type equals "Time", in
                // ascending WageDate order; grouping below keeps that order inside each group.
                LabourLinks = LabourLinkActClass_CustomSubEntities.getSubEntities(Company, new IFilterCriteria[] { new ComparisonFilterCriteria(LabourLinkActClass_CustomSubEntities.getFieldDescriptor("Type"), ComparisonFilterCriteria.Operation.Equal, "Time") }, new SortCriteria[] { new SortCriteria(LabourLinkActClass_CustomSubEntities.getFieldDescriptor("WageDate"), ListSortDirection.Ascending) });
                if (LabourLinks != null && LabourLinks.Count > 0)
                {
                    var lst = new Dictionary<string, List<CustomSubEntity>>();
                    var plist = actContext.PickLists.getPickList("Tradesperson", false);

                    foreach (var labourLink in LabourLinks)
                    {
                        var tradespersonValue = LabourLinkActClass_CustomSubEntities.getField_String(labourLink, LabourLinkActClass_CustomSubEntities.getFieldDescriptor("Tradesperson"));
                        // The raw Tradesperson value is matched against the "Tradesperson" pick
                        // list. Values with no pick-list item fall into the "" group, which is
                        // printed last as "Other".
                        var OpItem = plist.Items.FindByStringValue(tradespersonValue, true);
                        string tradespersondscrp = OpItem != null ? OpItem.Description : "";

                        var tradesperson = tradespersondscrp;
                        if (!lst.ContainsKey(tradesperson)) lst.Add(tradesperson, new List<CustomSubEntity>() { labourLink });
                        else lst[tradesperson].Add(labourLink);
                    }

                    //add emply rows maching required rows
                    var totalRows = LabourLinks.Count + 2 * lst.Keys.Count + 4;

                    var presortedManagers = new List<string>();
                    presortedManagers.AddRange(lst.Keys);
                    // Group headings are printed in sorted name order, not in the order the groups
                    // first appeared.
                    presortedManagers.Sort();



                    // Each pass inserts a row before row irow, so rows 2 to totalRows are freshly
                    // inserted; 13 gives 12 new rows. The inserted row's top border copies its
                    // bottom border style.
                    for (int irow = 2; irow <= totalRows; irow++)
                    {
                        object ot = tbl.Rows[irow];
                        Microsoft.Office.Interop.Word.Row or = tbl.Rows.Add(ref ot);
                        if (or == null)
                            or = tbl.Rows[irow];
                        if (or != null)
                            ((Microsoft.Office.Interop.Word.Row)ot).Borders[WdBorderType.wdBorderTop].LineStyle = ((Microsoft.Office.Interop.Word.Row)ot).Borders[WdBorderType.wdBorderBottom].LineStyle;

                        try
                        {
                            // Releases the row wrappers until their reference count reaches zero,
                            // so Word objects are not held through the loop; release errors are
                            // ignored.
                            while (Marshal.ReleaseComObject(ot) > 0)
                            { }
                        }
                        catch { }
                        try
                        {
                            while (Marshal.ReleaseComObject(or) > 0)
                            { }
                        }
                        catch
                        {
                        }


                    }

                    int rowNo = 2;
                    decimal total = default(decimal);
                    // The last printed date is shared across all groups and is never reset. A
                    // group's first link gets a date heading only when its date differs from the
                    // previous link printed.
                    DateTime? wageDate = default(DateTime?);

                    Act.Framework.CustomEntities.CustomEntityFieldDescriptor ActualPoints = LabourLinkActClass_CustomSubEntities.getFieldDescriptor("ActualPoints");
                    Act.Framework.CustomEntities.CustomEntityFieldDescriptor Tradesperson = LabourLinkActClass_CustomSubEntities.getFieldDescriptor("Tradesperson");
                    Act.Framework.CustomEntities.CustomEntityFieldDescriptor ActualTotal = LabourLinkActClass_CustomSubEntities.getFieldDescriptor("ActualTotal");
                    Act.Framework.CustomEntities.CustomEntityFieldDescriptor ActualDate = LabourLinkActClass_CustomSubEntities.getFieldDescriptor("ActualDate");

                    foreach (string tradesperson in presortedManagers)
                    {
                        // Blank names are skipped here; the empty-name group is written after the
                        // named groups.
                        if (string.IsNullOrWhiteSpace(tradesperson)) continue;

                        decimal total2 = default(decimal);

                        // The heading spans columns 1 to 3 in one merged cell, underlined and
                        // bold, with text from FormatGroupTitle.
                        tbl.Cell(rowNo, 1).Merge(tbl.Cell(rowNo, 3));
                        tbl.Cell(rowNo, 1).Range.Underline = WdUnderline.wdUnderlineSingle;
                        tbl.Cell(rowNo, 1).Range.Bold = 1;
                        tbl.Cell(rowNo, 1).Range.Text = FormatGroupTitle(tradesperson, Company);
                        rowNo++;

                        // Date headings appear only for groups whose name contains the upper-case
                        // text "TIME"; the match is case-sensitive.
                        var hasTime = tradesperson.Contains("TIME");

                        var labourLinks = lst[tradesperson];

                        foreach (var labourLink in labourLinks)
                        {
                            DateTime actualDate = LabourLinkActClass_CustomSubEntities.getField_DateTime(labourLink, ActualDate);
                            if (hasTime && (!wageDate.HasValue || actualDate.Date != wageDate.Value.Date))
                            {
                                //add new row
                                object objr = tbl.Rows[rowNo];
                                // Date headings are not counted in the pre-inserted rows, so each
                                // one inserts its own row before the current position. That keeps
                                // the pre-inserted rows available for the lines that follow.
                                tbl.Rows.Add(ref objr);
                                try
                                {
                                    while (Marshal.ReleaseComObject(objr) > 0)
                                    { }
                                }
                                catch
                                { }
                                tbl.Cell(rowNo, 1).Merge(tbl.Cell(rowNo, 3));
                                tbl.Cell(rowNo, 1).Range.Bold = 1;
                                tbl.Cell(rowNo, 1).Range.Text = "Date: " + actualDate.ToShortDateString();
                                rowNo++;
                                wageDate = actualDate;
                            }


                            var iActualPoints = LabourLinkActClass_CustomSubEntities.getField_Int(labourLink, ActualPoints);
                            var actualTotal = LabourLinkActClass_CustomSubEntities.getField_Decimal(labourLink, ActualTotal);

                            // Column 2 shows the points and the raw Tradesperson field value;
                            // column 3 shows the amount, right-aligned.
                            tbl.Cell(rowNo, 2).Range.Text = string.Format("{0} pts {1}", iActualPoints, LabourLinkActClass_CustomSubEntities.getField_String(labourLink, Tradesperson));
                            tbl.Cell(rowNo, 3).Range.Text = FormatAmount(actualTotal) ?? "";
                            tbl.Cell(rowNo, 3).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                            total2 += actualTotal;
                            rowNo++;
                        }


                        //total 2
                        tbl.Cell(rowNo, 2).Range.Bold = 1;
                        tbl.Cell(rowNo, 2).Range.Text = "Total:";
                        tbl.Cell(rowNo, 2).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                        tbl.Cell(rowNo, 3).Range.Text = FormatAmount(total2);
                        tbl.Cell(rowNo, 3).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                        // Each group total also adds to the grand total used for Sub Total, G.S.T
                        // and TOTAL.
                        total += total2;

                        rowNo++;
                    }

                    if (lst.ContainsKey(""))
                    {
                        decimal total2 = default(decimal);

                        // The empty-name group gets a blank merged row in place of a titled
                        // heading, and no date headings.
                        tbl.Cell(rowNo, 1).Merge(tbl.Cell(rowNo, 3));
                        rowNo++;

                        var labourLinks = lst[""];

                        foreach (var labourLink in labourLinks)
                        {
                            var iActualPoints = LabourLinkActClass_CustomSubEntities.getField_Int(labourLink, ActualPoints);
                            var actualTotal = LabourLinkActClass_CustomSubEntities.getField_Decimal(labourLink, ActualTotal);

                            tbl.Cell(rowNo, 2).Range.Text = string.Format("{0} pts {1}", iActualPoints, LabourLinkActClass_CustomSubEntities.getField_String(labourLink, Tradesperson));
                            tbl.Cell(rowNo, 3).Range.Text = FormatAmount(actualTotal) ?? "";
                            tbl.Cell(rowNo, 3).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                            total2 += actualTotal;
                            rowNo++;
                        }


                        //total 2
                        tbl.Cell(rowNo, 2).Range.Bold = 1;
                        tbl.Cell(rowNo, 2).Range.Text = "Other Total:";
                        tbl.Cell(rowNo, 2).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                        tbl.Cell(rowNo, 3).Range.Text = FormatAmount(total2);
                        tbl.Cell(rowNo, 3).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                        total += total2;

                        rowNo++;
                    }

                    // A single bottom border below the last total separates the lines from the
                    // summary; one row is then left empty.
                    tbl.Rows[rowNo].Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;

                    rowNo++;
                    rowNo++;
                    tbl.Cell(rowNo, 1).Range.Bold = 1;
                    tbl.Cell(rowNo, 1).Range.Text = "Invoice To:";

                    Range tmpRng = tbl.Cell(rowNo, 2).Range;
                    // The range taken before the split still points at the first half of column 2,
                    // so Next moves to the new second half, which receives the company name. The
                    // row then has four cells, which is why Sub Total uses columns 3 and 4.
                    tbl.Cell(rowNo, 2).Split(1, 2);
                    tmpRng.Next(WdUnits.wdCell, 1).Cells[1].Range.Text = actContext.Companies.getField_String(Company, "Name");

                    tbl.Cell(rowNo, 3).Range.Bold = 1;
                    tbl.Cell(rowNo, 3).Range.Text = "Sub Total:";

                    tbl.Cell(rowNo, 4).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    tbl.Cell(rowNo, 4).Range.Text = FormatAmount(total);

                    rowNo++;

                    decimal totalGST = default(decimal);

                    if (actContext.Companies.getField_Bool(Company, "asg_actcomp_gst"))
                    {

                        // G.S.T is 10% of the subtotal, rounded to two places with Math.Round's
                        // default to-even rule. A subtotal of 123.45 gives 12.345, which becomes
                        // 12.34.
                        totalGST = Math.Round(total * 0.1M, 2);
                        tbl.Cell(rowNo, 2).Range.Bold = 1;
                        tbl.Cell(rowNo, 2).Range.Text = "G.S.T:";

                        tbl.Cell(rowNo, 3).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                        tbl.Cell(rowNo, 3).Range.Text = FormatAmount(totalGST);
                        rowNo++;


                    }

                    tbl.Cell(rowNo, 2).Range.Bold = 1;
                    tbl.Cell(rowNo, 2).Range.Text = "TOTAL:";
                    tbl.Cell(rowNo, 3).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    // With G.S.T off, totalGST stays zero, so TOTAL equals the subtotal.
                    tbl.Cell(rowNo, 3).Range.Text = FormatAmount(total + totalGST);

                    tbl.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitFixed);
                    // The template's first row is removed only after all rows are written, so rows
                    // numbered from 2 above stay valid while filling.
                    tbl.Cell(1, 1).Delete(WdDeleteCells.wdDeleteCellsEntireRow);


                }

            }
            catch (Exception)
            {

            }
        }
        #endregion
    }

}
