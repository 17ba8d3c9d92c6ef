/*
 * Fills a Word invoice table from the merge record's invoice sub-entities, grouped under client
 * headings that come from a pick list keyed by each entry's Job field. The table's first row
 * serves only as an anchor and is removed once filling is done. Blank rows are inserted up front,
 * then filled top to bottom through a single row cursor: client headings, optional date rows, line
 * items, per-client subtotals, an ungrouped block, and the invoice totals with optional GST.
 * FormatGroupTitle builds the heading text, and any exception is rethrown to the caller.
 */
namespace IxviVex
{
  using System;
  using System.Collections.Generic;
  using Act.Framework.CustomEntities;
  using Act.Framework.Companies;
  using Act.Framework.Contacts;
  using Microsoft.Office.Interop.Word;
  using Word = Microsoft.Office.Interop.Word;

  public partial class Merge2Word
  {
    /// <summary>
    /// Returns nothing when the feature flag is off; otherwise hands the merge record's invoicing
    /// list back through subEnts, even when that list is null or empty and no rows are written.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void FillInvoiceTable(ref Word.Table invoicingTable, ref WordClass wordClass, Contact customer, FenlaVia_MergeRecord mergeRecord, out List<CustomSubEntity> subEnts)
    {
      // The out parameter must be assigned on every path, including the early return below.
      subEnts = null;

      if (!CustomFunctionatlity.FenlaVia_Enabled)
        return;

      try
      {
        // Get Invoice ECD...
        var CSE = new ActClass_CustomSubEntities(actContext, CustomFunctionatlity.FenlaVia_InvoicesECD_ID);

        // Get the Job field descriptor...
        var ceFD_Job = CSE.getFieldDescriptor("Job");

        // Get the invoices...
        subEnts = mergeRecord.invoicing;

        // Write out each job...
        if (subEnts?.Count > 0)
        {
          // Build the invoice list...
          var invBuilder = new Dictionary<string, List<CustomSubEntity>>();

          // Get the pick list...
          var J_pickList = this.actContext.PickLists.getPickList(FenlaVia_ECD_PickList_Name, false);

          foreach (var invoice in subEnts)
          {
            var job = CSE.getField_String(invoice, ceFD_Job);

            // When the job is missing from the pick list, J_pick is null and the entry falls into
            // the empty-string group, which is written as the ungrouped block further down.
            var J_pick = J_pickList.Items.FindByStringValue(job, true);

            var client = J_pick != null ? J_pick.Description : "";

            // Entries keep their original order within each client group, because the list grows
            // in the order of subEnts.
            if (!invBuilder.ContainsKey(client))
            {
              invBuilder.Add(client, new List<CustomSubEntity>() { invoice });
            }
            else
              invBuilder[client].Add(invoice);
          }

          // Invoice, with client headings, and job subheadings...
          var rows = subEnts.Count + 2 * invBuilder.Keys.Count + 4;

          var clients = new List<string>();
          clients.AddRange(invBuilder.Keys);
          // The default comparer puts the empty key first, but the loop below skips it and the
          // ungrouped block handles it afterwards.
          clients.Sort();

          // rows counts one row per entry, two per group (heading and subtotal) and four for the
          // footer. For example, 5 entries in 2 groups give 5+4+4=13, so i runs 2..13 and inserts
          // 12 rows. Date rows are not counted here and are inserted later as they arise.
          for (var i = 2; i <= rows; i++)
          {
            // Rows.Add inserts before the given row, so the table needs at least two rows to start
            // with. Each insertion pushes the old row i down, which means Rows[i] exists on every
            // pass.
            object iRow = invoicingTable.Rows[i];
            Microsoft.Office.Interop.Word.Row newRow = invoicingTable.Rows.Add(ref iRow);
            if (newRow == null)
            {
              newRow = invoicingTable.Rows[i];
            }
            // Gives the row passed to Add a top border matching its own bottom border.
            if (newRow != null)
              ((Word.Row)iRow).Borders[Word.WdBorderType.wdBorderTop].LineStyle = ((Word.Row)iRow).Borders[Word.WdBorderType.wdBorderBottom].LineStyle;
            try
            {
              // Drops the COM wrapper's reference count to zero so Word objects are not held open.
              // Release errors are ignored.
              while (System.Runtime.InteropServices.Marshal.ReleaseComObject(iRow) > 0)
              {
              }
            }
            catch 
            {
              // Do nothing with exception
            }
            try
            {
              while (System.Runtime.InteropServices.Marshal.ReleaseComObject(newRow) > 0)
              {
              }
            }
            catch 
            {
              // Do nothing with exception
            }
          }


          // Filling starts at row 2 because row 1 is deleted at the end, which shifts everything
          // up by one.
          int row = 2;
          decimal totalAmount = 0;
          // Shared across all groups, so a date row is not repeated if the next dated group starts
          // on the same day as the last one written.
          DateTime? currentDate = null;

          var clientFD = CSE.getFieldDescriptor("Client");
          var tasksFD = CSE.getFieldDescriptor("Tasks");
          var amountFD = CSE.getFieldDescriptor("Amount");
          var recordDateFD = CSE.getFieldDescriptor("RecordDate");

          foreach (var client in clients)
          {
            if (string.IsNullOrWhiteSpace(client))
              continue;

            decimal clientAmount = 0;

            // The heading spans columns 1–3 as one merged cell.
            invoicingTable.Cell(row, 1).Merge(invoicingTable.Cell(row, 3));
            invoicingTable.Cell(row, 1).Range.Underline = Word.WdUnderline.wdUnderlineSingle;
            invoicingTable.Cell(row, 1).Range.Bold = 1;
            invoicingTable.Cell(row, 1).Range.Text = FormatGroupTitle(client, mergeRecord.Payer);
            row++;

            var addDate = client.Contains("Trademarks and Designs");

            var CSEs = invBuilder[client];
            foreach (var CSE2 in CSEs)
            {
              var recordDate = CSE.getField_DateTime(CSE2, recordDateFD);

              // Only groups whose name contains that phrase get date rows. A new date row appears
              // before the first entry and whenever the record date changes. Each one is freshly
              // inserted at the cursor, which keeps the pre-inserted blank rows below it.
              if (addDate && (!currentDate.HasValue || recordDate.Date != currentDate.GetValueOrDefault().Date))
              {
                object iRow = invoicingTable.Rows[row];
                invoicingTable.Rows.Add(ref iRow);
                try
                {
                  while (System.Runtime.InteropServices.Marshal.ReleaseComObject(iRow) > 0)
                  {
                  }
                }
                catch 
                {
                  // Do nothing with exception
                }
                invoicingTable.Cell(row, 1).Merge(invoicingTable.Cell(row, 3));
                invoicingTable.Cell(row, 1).Range.Bold = 1;
                invoicingTable.Cell(row, 1).Range.Text = "Date: " + recordDate.ToShortDateString();

                row++;

                currentDate = recordDate;
              }

              var tasks = CSE.getField_Int(CSE2, tasksFD);
              var amount = CSE.getField_Decimal(CSE2, amountFD);

              // The line text uses the entity's own Client field, not the group name.
              invoicingTable.Cell(row, 2).Range.Text = string.Format("Time - {0} tasks @ {1}", tasks, CSE.getField_String(CSE2, clientFD));
              // A null result from FormatAmount leaves the cell empty.
              invoicingTable.Cell(row, 3).Range.Text = FormatAmount(amount) ?? "";
              invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;

              clientAmount += amount;

              row++;
            }

            invoicingTable.Cell(row, 2).Range.Bold = 1;
            invoicingTable.Cell(row, 2).Range.Text = "SUB TOTAL FOR ";
            invoicingTable.Cell(row, 2).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
            invoicingTable.Cell(row, 3).Range.Text = FormatAmount(clientAmount);
            invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;

            totalAmount += clientAmount;

            row++;
          }

          // Handle non-client entries...
          if (invBuilder.ContainsKey(""))
          {
            // Ungrouped entries get a merged separator row with no heading text, then their items
            // and a plain subtotal.
            decimal clientAmount = 0;

            invoicingTable.Cell(row, 1).Merge(invoicingTable.Cell(row, 3));

            row++;

            var CSEs = invBuilder[""];
            foreach (var CSE2 in CSEs)
            {
              var tasks = CSE.getField_Int(CSE2, tasksFD);
              var amount = CSE.getField_Decimal(CSE2, amountFD);

              invoicingTable.Cell(row, 2).Range.Text = string.Format("Time - {0} tasks @ {1}", tasks, CSE.getField_String(CSE2, clientFD));
              invoicingTable.Cell(row, 3).Range.Text = FormatAmount(amount) ?? "";
              invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;

              clientAmount += amount;

              row++;
            }

            invoicingTable.Cell(row, 2).Range.Bold = 1;
            invoicingTable.Cell(row, 2).Range.Text = "SUB TOTAL";
            invoicingTable.Cell(row, 2).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
            invoicingTable.Cell(row, 3).Range.Text = FormatAmount(clientAmount);
            invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;

            totalAmount += clientAmount;

            row++;
          }

          // Draws a single line under the row that follows the last subtotal. The cursor then
          // skips that row and one more blank row.
          invoicingTable.Rows[row].Borders[Word.WdBorderType.wdBorderBottom].LineStyle = Word.WdLineStyle.wdLineStyleSingle;

          row++;

          // Subtotal...
          row++;
          invoicingTable.Cell(row, 1).Range.Bold = 1;
          invoicingTable.Cell(row, 1).Range.Text = "INVOICE TOTAL";
          // The range is captured before splitting cell 2 into two. Next then reaches the newly
          // created cell, which receives the payer's ExportFieldA. After the split this row has
          // four cells, so the label and amount sit in cells 3 and 4.
          Word.Range cellRange = invoicingTable.Cell(row, 2).Range;
          invoicingTable.Cell(row, 2).Split(1, 2);
          cellRange.Next(Word.WdUnits.wdCell, 1).Cells[1].Range.Text = actContext.Companies.getField_String(mergeRecord.Payer, "ExportFieldA");

          invoicingTable.Cell(row, 3).Range.Bold = 1;
          invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
          invoicingTable.Cell(row, 3).Range.Text = "SUBTOTAL:";
          invoicingTable.Cell(row, 4).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
          invoicingTable.Cell(row, 4).Range.Text = FormatAmount(totalAmount);

          row++;

          // GST Calc...
          decimal gst = 0;

          if (mergeRecord.chargeGST)
          {
            // GST is a flat 10% rounded to 2 places with Math.Round's default to-even rule. For
            // example, 1234.56 gives 123.46, while 1.25 gives 0.125, which rounds to 0.12.
            gst = Math.Round(totalAmount * (decimal).1, 2);

            invoicingTable.Cell(row, 2).Range.Bold = 1;
            invoicingTable.Cell(row, 2).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
            invoicingTable.Cell(row, 2).Range.Text = "GST (CHARGE RATE 10.00%):";
            invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
            invoicingTable.Cell(row, 3).Range.Text = FormatAmount(gst);

            row++;
          }

          invoicingTable.Cell(row, 2).Range.Bold = 1;
          invoicingTable.Cell(row, 2).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
          invoicingTable.Cell(row, 2).Range.Text = "INVOICE TOTAL:";
          invoicingTable.Cell(row, 3).Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphRight;
          invoicingTable.Cell(row, 3).Range.Text = FormatAmount(totalAmount + gst);

          // After fixing the layout, row 1 is removed, so every filled row moves up one.
          invoicingTable.AutoFitBehavior(Word.WdAutoFitBehavior.wdAutoFitFixed);

          // Delete the first row.
          invoicingTable.Cell(1, 1).Delete(WdDeleteCells.wdDeleteCellsEntireRow);
        }
      }
      catch (Exception)
      {
        // Pass the failure on to the caller so a partly filled table is not used.
        throw;
      }
    }

    /// <summary>
    /// Strips everything up to and including the first '.' and trims the rest. For a name starting
    /// with "Patents", it also appends the payer company's PPacField value when that is not blank.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string FormatGroupTitle(string c, Company e)
    {
      string m = c;

      if (!string.IsNullOrWhiteSpace(c))
      {
        int r = c.IndexOf('.');

        if (r > -1)
        {
          m = c.Substring(r + 1).Trim();
        }
      }

      // The test uses the original name, so "Patents. General" becomes "General file ref. X",
      // while "3. Patents" gets no suffix.
      if (c.StartsWith("Patents"))
      {
        string cfName = actContext.Companies.getField_String(e, "PPacField") ;
        if (!string.IsNullOrWhiteSpace(cfName))
        {
          m = m + " file ref. " + cfName;
        }
      }

      return m;
    }
  }
}
