/*
 * Fills a Word template with data from a contact record and a merge record (pp), then can mark
 * invoicing records as sent. doMerge opens the template in the WordClass it is given, or in a new
 * one that it hands back through the ref parameter. It then walks each table in the document. The
 * first row's merge fields name the columns, and the method inserts and fills rows with
 * opportunity products or custom sub-entity records. Next it resolves every remaining merge field
 * in the body and in each section's primary header and footer through ResolveMergeField, typing
 * each result over the selected field. If updateStatus is set, each invoicing record in cl is set
 * to sent and saved.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Security.AccessControl;
using Microsoft.Office;
using System.Security.Principal;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.Word;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Act.Framework;
using Act.Shared;
using Act.Framework.CustomEntities;
using Act.Framework.Opportunities;


namespace IxviVex
{
	public partial class Merge2Word
	{
		/// <summary>
		/// Returns true when the merge runs to the end. Most failures inside table cells and during
		/// COM cleanup are caught and ignored. A failure in FillInvoiceTable closes the progress
		/// form and is rethrown. When wc is null, a new WordClass is created and given back to the
		/// caller through ref; otherwise the existing instance opens the template, so one Word
		/// instance can serve several merges.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool doMerge(string templatefilename, Act.Framework.Contacts.Contact cmyrecord, FenlaVia_MergeRecord pp, bool updateStatus, bool displayhiddenproducts, ref WordClass wc, int version_number)
		{
			ProgressForm f = new ProgressForm("Merging Data into Word", "", 3);
			f.Show();
			f.Refresh();
			f.stepprogresbar("Beginning the Merge....");
			// num stays at zero in this method and is passed unchanged to every ResolveMergeField
			// call.
			decimal num = 0.0m;
			List<OpportunityProduct> products = null;
			List<OpportunityProduct> showproducts = null;
			// Maps a group key to its products. In the needproduct branch each entry fills its own
			// copy of the table, in the order of the keys.
			Dictionary<string, List<OpportunityProduct>> bundlegroups = new Dictionary<string, List<OpportunityProduct>>();
			// Starts as the merge record's invoicing list. FillInvoiceTable can replace it, and
			// whatever it holds at the end is the list whose status is updated.
			List<CustomSubEntity> cl = pp.invoicing;
			
			if (wc == null)
			{
				WriteLog("Creating a new Word object");
				wc = new WordClass(templatefilename, false, false, false);
				WriteLog("Created a new Word object");
			}
			else
			{
				WriteLog("Opening an existing Word object");
				wc.Open(templatefilename, false, false, false);
				WriteLog("Opened an existing Word object");
			}
			// Each table adds steps to the progress bar: the product count, or 1 when there is no
			// list, once for each of the two product lists.
			if (wc.doc.Tables != null && wc.doc.Tables.Count > 0)
			{
				ProgressBar progressbar = f.progressbar;
				progressbar.Maximum += wc.doc.Tables.Count * (((products == null) ? 1 : products.Count) + ((showproducts == null) ? 1 : showproducts.Count));
				// The tables are copied into a list first, so num2 is fixed before any table is
				// pasted or split. Copies pasted in the needproduct branch are therefore not
				// processed again as new tables.
				List<Table> tables = new List<Table>();
				foreach (Table item in wc.doc.Tables)
				{
					tables.Add(item);
				}
				int num2 = tables.Count;
				int i = 1;
				while (i <= num2)
				{
					bool needproduct = false;
					f.stepprogresbar("Creating records for table " + i.ToString());
					// By default data rows start at row 2, just below the row of field markers. A
					// BUNDLE column moves the field row to 2 and the data to row 3.
					int rowindex = 2;
					Table table = tables[i - 1];
					// Only a table that holds fields and has at least two rows is filled. Other
					// tables skip straight to the COM release steps.
					if (table.Range.Fields != null && table.Range.Fields.Count > 0 && table.Rows.Count > 1)
					{
						bool showpricingleft = false;
						string showpricing = null;
						ActClass_CustomSubEntities showpricinglist = null;
						bool showpricingloc = false;
						bool fillingInvoice = false;
						int cellindex = 1;
						// One entry per column, holding the property name parsed from that
						// column's field, or null if the column has none. The fill loops count
						// cells only for entries that are not empty, so a column without a name
						// does not use up a cell index.
						string[] mpropnames = new string[table.Columns.Count];
						for (int j = 1; j <= table.Columns.Count; j = checked(j + 1))
						{
							try
							{
								// cellindex is the row that holds the field markers, 1 unless a
								// BUNDLE column has moved it to 2.
								Cell tmpcel = table.Cell(cellindex, j);
								if (tmpcel.Range.Fields != null && tmpcel.Range.Fields.Count > 0)
								{
									string text;
									string text2;
									string text3;
									// ParseMergeField splits the cell's first field into three
									// parts. text is tested against the pricing and position
									// markers, and text2 becomes the column's property name.
									if (this.ParseMergeField(tmpcel.Range.Fields[1], out text, out text2, out text3))
									{
										// A _RIGHT PRODUCT or EQUIP field hands the whole table to
										// FillInvoiceTable. That call replaces cl, the list later
										// marked as sent, and the break stops the column scan. A failure
										// there is not swallowed by the column catch below.
										if (text.EndsWith("_RIGHT") && (text2 == "PRODUCT" || text2 == "EQUIP"))
										{
											fillingInvoice = true;
											try { this.FillInvoiceTable(ref table, ref wc, cmyrecord, pp, out cl); }
											catch { f.Close(); throw; }
											break;
										}
										if (!string.IsNullOrWhiteSpace(text2) && text2.Equals("BUNDLE", StringComparison.CurrentCultureIgnoreCase))
										{
											// With a BUNDLE marker, the real column field sits one
											// row lower, so the field is parsed again from row 2
											// and data starts at row 3.
											cellindex = 2;
											rowindex = 3;
											tmpcel = table.Cell(cellindex, j);
											this.ParseMergeField(tmpcel.Range.Fields[1], out text, out text2, out text3);
										}
										// A column is accepted only when the row just below the
										// field row has an empty first cell, or one reading
										// PROJECT. Rows are numbered from 1, so cellindex + 1 is
										// that next row.
										if (table.Rows.Count > 1 && (string.IsNullOrWhiteSpace(table.Rows[cellindex + 1].Cells[1].Range.Text) || table.Rows[cellindex + 1].Cells[1].Range.Text == "PROJECT"))
										{
											if (text == "SHOW-PRICING" || text == "SHOW-PRICING_LOC")
											{
												showpricingleft = true;
											}
											else if (!string.IsNullOrWhiteSpace(text) && text.Contains("_LEFT"))
											{
												needproduct = true;
											}
											// Every accepted column overwrites showpricing, so the
											// last accepted column decides which fill branch runs
											// below. It can choose TABLE, a sub-entity name, or a
											// SHOW-PRICING marker.
											showpricing = text;
											mpropnames[j - 1] = text2;
											// The marker field is deleted before the cell text is
											// read. Only text that was typed around the field
											// stays, and any such text beyond blank spaces sets
											// showpricingloc, which keeps data off this row.
											tmpcel.Range.Fields[1].Delete();
											string text4 = tmpcel.Range.Text;
											if (!(string.IsNullOrEmpty(text4) || text4 == " " || text4 == "  " || text4 == "  "))
											{
												showpricingloc = true;
											}
										}
									}
								}
								try
								{
									// ReleaseComObject returns the count left on the runtime
									// wrapper, so the loop repeats until it reaches zero and Word
									// is no longer held by this object. Errors are ignored so that
									// cleanup never stops the merge.
									while (Marshal.ReleaseComObject(tmpcel.Range.Fields) > 0)
									{
									}
								}
								catch
								{
								}
								try
								{
									while (Marshal.ReleaseComObject(tmpcel.Range) > 0)
									{
									}
								}
								catch
								{
								}
								try
								{
									while (Marshal.ReleaseComObject(tmpcel) > 0)
									{
									}
								}
								catch
								{
								}
							}
							catch when (!fillingInvoice)
							{
							}
							// This check runs after every column. If there is no leftover text,
							// data starts on row 1 and overwrites the field row. A later column
							// with leftover text sets it back to 2.
							if (!showpricingloc && rowindex == 2)
							{
								rowindex = 1;
							}
							else if (showpricingloc && rowindex == 1)
							{
								rowindex = 2;
							}
						}
						try
						{
							// The product descriptors are loaded again for each table, and a
							// failed lookup leaves the field unchanged. A null nameSuffixField
							// means no second name line is written. A null secondaryCustomField
							// means no vendor hyperlinks are added.
							this.nameSuffixField = this.actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(103974));
						}
						catch
						{
						}
						try
						{
							this.secondaryCustomField = this.actContext.Opportunities.getProductFieldDescriptor("NAME");
						}
						catch
						{
						}
						try
						{
							// Sets up the CD_PAYPACKS_DETAIL sub-entities and their PKGDECID
							// field. Bundle-name columns use them to add a detail line below the
							// product name. If either setup step fails, that lookup is skipped.
							this.customSubEntities = new ActClass_CustomSubEntities(this.actContext, "CD_PAYPACKS_DETAIL");
							this.subEntityFieldDescriptor = this.customSubEntities.getFieldDescriptor("PKGDECID");
						}
						catch
						{
						}
						// For product groups, the filled table is copied to the clipboard. Each
						// group after the first gets a pasted copy directly after the previous
						// table. List l collects the original table and its copies in order, and
						// l[groupindex] is matched to the key at the same position.
						if (needproduct)
						{
							List<Table> l = new List<Table>();
							Range range = table.Range;
							range.Copy();
							wc.setVisible(true);
							// This is the original row count. A copy pasted right after a table
							// becomes part of it, so splitting before row secondstart + 1
							// separates the pasted rows into a table of their own, which is then
							// used as the anchor for the next paste.
							int secondstart = table.Rows.Count;
							l.Add(table);
							int k;
							for (k = 1; k < bundlegroups.Count; k = checked(k + 1))
							{
								object rangeStart = range.End;
								object rangeEnd = range.End;
								range = wc.doc.Range(ref rangeStart, ref rangeEnd);
								range.Paste();
								Table table2 = range.Tables[1];
								object index = table2.Rows[checked(secondstart + 1)];
								table2 = table2.Split(ref index);
								l.Add(table2);
								range = table2.Range;
							}
							int groupindex = 0;
							foreach (string key2 in new List<string>(bundlegroups.Keys))
							{
								// Each group's products are filled into its own table. The group
								// number passed is counted from 1, and the shared rowindex and
								// column names are used.
								this.FillProductTable(bundlegroups[key2].ToArray(), checked(groupindex + 1), f, ref wc, l[groupindex], rowindex, mpropnames, key2);
								groupindex = checked(groupindex + 1);
							}
						}
						else if ((showpricingleft || showpricing == "TABLE") && mpropnames != null && mpropnames.Length != 0)
						{
							// SHOW-PRICING markers take the products list, and a TABLE column
							// takes showproducts. A list that is null or empty leaves the table as
							// it is.
							List<OpportunityProduct> temparray = showpricingleft ? products : showproducts;
							if (temparray != null && temparray.Count > 0)
							{
								List<OpportunityProduct> tempproducts = new List<OpportunityProduct>();
								foreach (OpportunityProduct item2 in temparray)
								{
									tempproducts.Add(item2);
								}
								checked
								{
									// This inserts count - 1 rows before row end. For example,
									// rowindex 2 with 4 products adds 3 rows, giving data rows 2
									// to 5. Each new row takes the bottom border style as its top
									// border.
									int end = rowindex;
									while (end <= tempproducts.Count + rowindex - 2)
									{
										object end2 = table.Rows[end];
										// Rows.Add inserts the new row in front of the row passed
										// in. If it returns null, the row now at that index is
										// used instead, so the border copy still has a row to act
										// on.
										Row row = table.Rows.Add(ref end2);
										if (row == null)
										{
											row = table.Rows[end];
										}
										if (row != null)
										{
											((Word.Row)end2).Borders[WdBorderType.wdBorderTop].LineStyle = ((Word.Row)end2).Borders[WdBorderType.wdBorderBottom].LineStyle;
										}
										try
										{
											while (Marshal.ReleaseComObject(end2) > 0)
											{
											}
										}
										catch
										{
										}
										try
										{
											while (Marshal.ReleaseComObject(row) > 0)
											{
											}
										}
										catch
										{
										}
										end++;
									}
									// Each product fills row rowindex, one cell per named column
									// from left to right, and then moves down one row. The loop
									// relies on the rows inserted above already existing.
									foreach (OpportunityProduct prod2 in tempproducts)
									{
										f.stepprogresbar("Creating records for table " + i.ToString());
										int j = 1;
										string[] array = mpropnames;
										for (int k = 0; k < array.Length; k++)
										{
											string text5 = array[k];
											if (!string.IsNullOrEmpty(text5))
											{
												try
												{
													Cell cel = table.Cell(rowindex, j++);
													Range range4 = cel.Range;
													if (text5 == StringDecoder.Strings.FJXR3KWvpK(104188))
													{
														if (!string.IsNullOrWhiteSpace(prod2.ItemNumber) && prod2.ItemNumber.ToUpper() == "NON-ITEM")
														{
															// Items numbered NON-ITEM, matched without regard to
															// case, show their stored Total. Other products show
															// DiscountPrice × Quantity; for example, 3 × 12.50
															// gives 37.50, which FormatAmount then formats.
															range4.Text = this.FormatAmount(prod2.Total);
														}
														else
														{
															range4.Text = this.FormatAmount(prod2.DiscountPrice * prod2.Quantity);
														}
													}
													else if (text5 == "SHOW_VENDOR-URL")
													{
														object value = (this.secondaryCustomField != null) ? this.actContext.Opportunities.getProductField_String(prod2, this.secondaryCustomField, null) : null;
														if (value != null && !string.IsNullOrWhiteSpace(value as string))
														{
															value = ((string)value).ToLower();
															if (!((string)value).StartsWith("http://") && !((string)value).StartsWith("https://"))
															{
																value = "http://" + value;
															}
															object linkStart = range4.Start;
															object linkEnd = range4.Start + prod2.Name.Length;
															Range range5 = wc.doc.Range(ref linkStart, ref linkEnd);
															// The range is selected and the link is added
															// through the selection's Hyperlinks collection,
															// with the vendor value as the address and the other
															// arguments left as Type.Missing.
															range5.Select();
															Hyperlinks links = wc.wordApp.Selection.Hyperlinks;
															object missing3 = Type.Missing;
															object missing4 = Type.Missing;
															object missing5 = Type.Missing;
															object missing6 = Type.Missing;
															links.Add(range5, ref value, ref missing3, ref missing4, ref missing5, ref missing6);
														}
													}
													else if (text5 == "SHOW_VENDOR-NAME" || text5 == StringDecoder.Strings.FJXR3KWvpK(104334))
													{
														object value = (this.secondaryCustomField != null) ? this.actContext.Opportunities.getProductField_String(prod2, this.secondaryCustomField, null) : null;
														// The cell shows the product name, with the suffix
														// field on a second line when it has a value. For
														// example, Widget and XL give Widget, a line break,
														// then XL. The cell text is written only when
														// nameSuffixField was loaded.
														string valueh = prod2.Name;
														if (this.nameSuffixField != null)
														{
															string value2 = this.actContext.Opportunities.getProductField_String(prod2, this.nameSuffixField, null);
															if (!string.IsNullOrEmpty(value2))
															{
																if (!string.IsNullOrEmpty(valueh))
																{
																	valueh += "\r\n";
																}
																valueh += value2;
															}
															range4.Text = valueh;
														}
														if (value != null && !string.IsNullOrWhiteSpace(value as string))
														{
															value = ((string)value).ToLower();
															if (!((string)value).StartsWith("http://") && !((string)value).StartsWith("https://"))
															{
																value = "http://" + value;
															}
															wc.setVisible(true);
															object linkStart = range4.Start;
															object linkEnd = range4.Start + prod2.Name.Length;
															Range range7 = wc.doc.Range(ref linkStart, ref linkEnd);
															range7.Select();
															Hyperlinks links2 = wc.wordApp.Selection.Hyperlinks;
															object missing3 = Type.Missing;
															object missing4 = Type.Missing;
															object missing5 = Type.Missing;
															object missing6 = Type.Missing;
															links2.Add(range7, ref value, ref missing3, ref missing4, ref missing5, ref missing6);
														}
													}
													else if (text5 == "SHOW-BUNDLE_NAME" || text5 == "SHOW-BUNDLE_NAME_TRACK")
													{
														// The product's CD_PAYPACKS_DETAIL value serves as
														// the key for the detail sub-entity. Its PKGDECID
														// text is added on a new line below the name. Any
														// failure in this lookup leaves just the product
														// name.
														object value3 = (this.secondaryCustomField != null) ? this.actContext.Opportunities.getProductField_String(prod2, this.secondaryCustomField, null) : null;
														string value4 = prod2.Name;
														if (this.subEntityFieldDescriptor != null && this.customSubEntities != null)
														{
															try
															{
																string field_String = this.actContext.Opportunities.getProductField_String(prod2, "CD_PAYPACKS_DETAIL", false);
																if (!string.IsNullOrWhiteSpace(field_String))
																{
																	CustomSubEntity subEntity = this.customSubEntities.getSubEntity(field_String);
																	string text6 = null;
																	if (subEntity != null)
																	{
																		text6 = this.customSubEntities.getField_String(subEntity, this.subEntityFieldDescriptor);
																	}
																	if (!string.IsNullOrEmpty(text6))
																	{
																		if (!string.IsNullOrEmpty(value4))
																		{
																			value4 += "\r\n";
																		}
																		value4 += text6;
																	}
																}
															}
															catch
															{
															}
														}
														range4.Text = value4;
														if (value3 != null && !string.IsNullOrWhiteSpace(value3 as string))
														{
															value3 = ((string)value3).ToLower();
															if (!((string)value3).StartsWith("http://") && !((string)value3).StartsWith("https://"))
															{
																value3 = "http://" + value3;
															}
															wc.setVisible(true);
															object linkStart = range4.Start;
															object linkEnd = range4.Start + prod2.Name.Length;
															Range range9 = wc.doc.Range(ref linkStart, ref linkEnd);
															range9.Select();
															Hyperlinks links3 = wc.wordApp.Selection.Hyperlinks;
															object missing7 = Type.Missing;
															object missing8 = Type.Missing;
															object missing9 = Type.Missing;
															object missing10 = Type.Missing;
															links3.Add(range9, ref value3, ref missing7, ref missing8, ref missing9, ref missing10);
														}
													}
													else
													{
														// Any other column name is looked up as a product
														// field descriptor, and its DisplayName picks how
														// the cell is filled. One name formats the quantity.
														// Three others leave the cell blank when the
														// quantity is zero. Everything else writes the
														// field's string value.
														CustomEntityFieldDescriptor productFieldDescriptor = this.actContext.Opportunities.getOpportunityProductFieldDescriptor(text5);
														string displayName = productFieldDescriptor.DisplayName;
														if (displayName == StringDecoder.Strings.FJXR3KWvpK(104568) && prod2.Quantity == 0.0m)
														{
															// With a zero quantity, j moves forward a second
															// time. This cell stays blank and the next named
															// column writes one cell further to the right.
															j++;
														}
														else if (displayName == StringDecoder.Strings.FJXR3KWvpK(104588))
														{
															range4.Text = this.FormatAmount(prod2.Quantity, false, "");
														}
														else if (!(prod2.Quantity == 0.0m && (displayName == StringDecoder.Strings.FJXR3KWvpK(104608) || displayName == StringDecoder.Strings.FJXR3KWvpK(104622) || displayName == StringDecoder.Strings.FJXR3KWvpK(104636))))
														{
															range4.Text = this.actContext.Opportunities.getProductField_String(prod2, text5, false).ToString();
														}
													}
													// Every filled cell gets single line spacing and no
													// space after, so multi-line values such as the name
													// and suffix stay compact.
													cel.Range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;
													cel.Range.ParagraphFormat.SpaceAfter = 0f;
													try
													{
														while (Marshal.ReleaseComObject(range4) > 0)
														{
														}
													}
													catch
													{
													}
													try
													{
														while (Marshal.ReleaseComObject(cel.Range) > 0)
														{
														}
													}
													catch
													{
													}
													try
													{
														while (Marshal.ReleaseComObject(cel) > 0)
														{
														}
													}
													catch
													{
													}
												}
												catch
												{
												}
											}
										}
										// The next product goes on the following row.
										rowindex++;
									}
								}
							}
						}
						else if (this.TryCreateSubEntities(showpricing, out showpricinglist) && mpropnames != null && mpropnames.Length != 0)
						{
							// showpricing here names a sub-entity type, and TryCreateSubEntities
							// builds its manager. The records that belong to currentEntity are
							// read sorted ascending by EQUIPDID, and that order sets the row
							// order.
							CustomEntityList<CustomSubEntity> subEntityList = showpricinglist.manager.GetCustomSubEntities(this.currentEntity, new Act.Shared.Collections.SortCriteria[]
							{
								new Act.Shared.Collections.SortCriteria(showpricinglist.getFieldDescriptor("EQUIPDID"), ListSortDirection.Ascending)
							});
							if (subEntityList != null && ((Act.Shared.Collections.DataList<CustomSubEntity>)subEntityList).Count > 0)
							{
								checked
								{
									int k = rowindex;
									// This inserts one row fewer than there are sub-entities,
									// so the data rows run from rowindex onward.
									while (k <= ((Act.Shared.Collections.DataList<CustomSubEntity>)subEntityList).Count + rowindex - 2)
									{
										object index2 = table.Rows[k];
										Row row2 = table.Rows.Add(ref index2);
										if (row2 == null)
										{
											row2 = table.Rows[k];
										}
										if (row2 != null)
										{
											((Word.Row)index2).Borders[WdBorderType.wdBorderTop].LineStyle = ((Word.Row)index2).Borders[WdBorderType.wdBorderBottom].LineStyle;
										}
										try
										{
											while (Marshal.ReleaseComObject(index2) > 0)
											{
											}
										}
										catch
										{
										}
										try
										{
											while (Marshal.ReleaseComObject(row2) > 0)
											{
											}
										}
										catch
										{
										}
										k++;
									}
									CustomEntityFieldDescriptor readonlyFieldDescriptor = null;
									try
									{
										readonlyFieldDescriptor = this.actContext.Opportunities.getProductFieldDescriptor("EQUIPDID");
									}
									catch
									{
									}
									using (IEnumerator<CustomSubEntity> enumerator3 = ((Act.Shared.Collections.DataList<CustomSubEntity>)subEntityList).GetEnumerator())
									{
										while (enumerator3.MoveNext())
										{
											CustomSubEntity customSubEntity = enumerator3.Current;
											f.stepprogresbar("Creating records for table " + i.ToString());
											int j = 1;
											// Each column name is read as a field of the
											// sub-entity, and its string value goes into the next
											// cell on the current row.
											foreach (string text7 in mpropnames)
											{
												if (!string.IsNullOrEmpty(text7))
												{
													try
													{
														Cell cel2 = table.Cell(rowindex, j++);
														Range range11 = cel2.Range;
														CustomEntityFieldDescriptor readonlyFieldDescriptor2 = showpricinglist.getFieldDescriptor(text7);
														range11.Text = showpricinglist.getField_String(customSubEntity, text7).ToString();
														cel2.Range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;
														cel2.Range.ParagraphFormat.SpaceAfter = 0f;
														try
														{
															while (Marshal.ReleaseComObject(range11) > 0)
															{
															}
														}
														catch
														{
														}
														try
														{
															while (Marshal.ReleaseComObject(cel2.Range) > 0)
															{
															}
														}
														catch
														{
														}
														try
														{
															while (Marshal.ReleaseComObject(cel2) > 0)
															{
															}
														}
														catch
														{
														}
													}
													catch
													{
													}
												}
											}
											// Each record fills one row, starting at rowindex, and
											// uses the rows inserted above.
											rowindex++;
										}
									}
								}
							}
						}
					}
					// The table's COM wrappers are released whether or not the table was filled,
					// before moving on to the next table in the list.
					try
					{
						while (Marshal.ReleaseComObject(table.Range.Fields) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(table.Range) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(table.Rows) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(table) > 0)
						{
						}
					}
					catch
					{
					}
					checked
					{
						i++;
					}
				}
			}
			try
			{
				while (Marshal.ReleaseComObject(wc.doc.Tables) > 0)
				{
				}
			}
			catch
			{
			}
			// Fields still left in the body after the tables are done are handled one by one. Each
			// one adds one step to the progress bar.
			if (wc.doc.Fields != null && wc.doc.Fields.Count > 0)
			{
				ProgressBar progressbar2 = f.progressbar;
				progressbar2.Maximum += wc.doc.Fields.Count;
				foreach (Field field in wc.doc.Fields)
				{
					f.stepprogresbar("Performing generic fields...");
					Range range12 = field.Code;
					// Word field code text begins with a space, so the test is written as "
					// EQUIP_". Fields with that prefix are left in place.
					if (!range12.Text.StartsWith(" EQUIP_"))
					{
						// The field is selected so that TypeText replaces it with the resolved
						// value. If ResolveMergeField returns false, the field stays as it is.
						field.Select();
						string fieldvalue = null;
						if (this.ResolveMergeField(field, cmyrecord, pp, num, out fieldvalue, version_number, ""))
						{
							Selection wordApp = wc.wordApp.Selection;
							bool getextraspace = false;
							if (string.IsNullOrEmpty(fieldvalue))
							{
								// An empty value is typed as Not available. It also starts the
								// line check below, which adjusts the blank lines around the
								// placeholder.
								fieldvalue = "Not available";
								getextraspace = true;
							}
							wordApp.TypeText(fieldvalue);
							Selection wordApp2 = wordApp;
							if (getextraspace)
							{
								// The selection is extended over the current line. If that line is
								// blank, nearby lines are checked in turn. When a blank one is
								// found, a line break is typed over the selection. If none is
								// found, the selection is cut to the clipboard, and any error from
								// the cut is ignored.
								object wdLine = WdUnits.wdLine;
								object wdExtend = WdMovementType.wdExtend;
								wordApp.EndOf(ref wdLine, ref wdExtend);
								wordApp.StartOf(ref wdLine, ref wdExtend);
								string text8 = wordApp.Text;
								if (string.IsNullOrWhiteSpace(text8))
								{
									object count = -1;
									wordApp.MoveStart(ref wdLine, ref count);
									count = 1;
									// count is passed as both the unit and the count. With the
									// value 1 this moves the end by one character, since
									// wdCharacter is 1 in WdUnits.
									wordApp.MoveEnd(ref count, ref count);
									if (string.IsNullOrWhiteSpace(wordApp.Range.Text))
									{
										wordApp.TypeText(Environment.NewLine);
									}
									else
									{
										count = -1;
										wordApp.MoveEnd(ref wdLine, ref count);
										if (string.IsNullOrWhiteSpace(wordApp.Range.Text))
										{
											wordApp.TypeText(Environment.NewLine);
										}
										else
										{
											count = 1;
											wordApp.MoveStart(ref wdLine, ref count);
											wordApp.MoveEnd(ref wdLine, ref count);
											if (string.IsNullOrWhiteSpace(wordApp.Range.Text))
											{
												wordApp.TypeText(Environment.NewLine);
											}
											else
											{
												count = -1;
												wordApp.MoveEnd(ref wdLine, ref count);
												// If the selection takes in a field, its end is
												// pulled back two more lines so the cut leaves that
												// field in place.
												if (wordApp.Fields.Count > 0)
												{
													count = -2;
													wordApp.MoveEnd(ref wdLine, ref count);
												}
												try
												{
													wordApp2.Cut();
												}
												catch
												{
												}
											}
										}
									}
								}
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp.Range.Text) > 0)
								{
								}
							}
							catch
							{
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp.Range) > 0)
								{
								}
							}
							catch
							{
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp) > 0)
								{
								}
							}
							catch
							{
							}
						}
					}
					try
					{
						while (Marshal.ReleaseComObject(range12.Text) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(range12) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(field) > 0)
						{
						}
					}
					catch
					{
					}
				}
			}
			try
			{
				while (Marshal.ReleaseComObject(wc.doc.Fields) > 0)
				{
				}
			}
			catch
			{
			}
			// Header and footer fields are not part of the document's main Fields collection, so
			// each section's primary header and footer are processed separately in the same way as
			// the body.
			foreach (object obj5 in wc.doc.Sections)
			{
				Section section = (Section)obj5;
				// This follows the body steps: fields starting with EQUIP_ are skipped, resolved
				// values are typed over the selection, and an empty value triggers the placeholder
				// and line check.
				Range range13 = section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
				Fields fields = range13.Fields;
				ProgressBar progressbar3 = f.progressbar;
				progressbar3.Maximum += wc.doc.Fields.Count;
				foreach (object obj6 in fields)
				{
					Field field2 = (Field)obj6;
					f.stepprogresbar("Performing generic fields...");
					Range range14 = field2.Code;
					if (!range14.Text.StartsWith(" EQUIP_"))
					{
						field2.Select();
						string fieldvalue2 = null;
						if (this.ResolveMergeField(field2, cmyrecord, pp, num, out fieldvalue2, version_number, ""))
						{
							Selection wordApp5 = wc.wordApp.Selection;
							bool getextraspace2 = false;
							if (string.IsNullOrEmpty(fieldvalue2))
							{
								fieldvalue2 = StringDecoder.Strings.FJXR3KWvpK(104914);
								getextraspace2 = true;
							}
							wordApp5.TypeText(fieldvalue2);
							Selection wordApp6 = wordApp5;
							if (getextraspace2)
							{
								object wdLine = WdUnits.wdLine;
								object wdExtend = WdMovementType.wdExtend;
								wordApp5.EndOf(ref wdLine, ref wdExtend);
								wordApp5.StartOf(ref wdLine, ref wdExtend);
								string text12 = wordApp5.Text;
								if (string.IsNullOrWhiteSpace(text12))
								{
									object count = -1;
									wordApp5.MoveStart(ref wdLine, ref count);
									count = 1;
									wordApp5.MoveEnd(ref count, ref count);
									if (string.IsNullOrWhiteSpace(wordApp5.Range.Text))
									{
										wordApp5.TypeText(Environment.NewLine);
									}
									else
									{
										count = -1;
										wordApp5.MoveEnd(ref wdLine, ref count);
										if (string.IsNullOrWhiteSpace(wordApp5.Range.Text))
										{
											wordApp5.TypeText(Environment.NewLine);
										}
										else
										{
											count = 1;
											wordApp5.MoveStart(ref wdLine, ref count);
											wordApp5.MoveEnd(ref wdLine, ref count);
											if (string.IsNullOrWhiteSpace(wordApp5.Range.Text))
											{
												wordApp5.TypeText(Environment.NewLine);
											}
											else
											{
												count = -1;
												wordApp5.MoveEnd(ref wdLine, ref count);
												if (wordApp5.Fields.Count > 0)
												{
													count = -2;
													wordApp5.MoveEnd(ref wdLine, ref count);
												}
												try
												{
													wordApp6.Cut();
												}
												catch
												{
												}
											}
										}
									}
								}
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp5.Range.Text) > 0)
								{
								}
							}
							catch
							{
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp5.Range) > 0)
								{
								}
							}
							catch
							{
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp5) > 0)
								{
								}
							}
							catch
							{
							}
						}
					}
					try
					{
						while (Marshal.ReleaseComObject(range14.Text) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(range14) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(field2) > 0)
						{
						}
					}
					catch
					{
					}
				}
				// The same section's primary footer is then processed like its header.
				range13 = section.Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
				fields = range13.Fields;
				ProgressBar progressbar4 = f.progressbar;
				progressbar4.Maximum += wc.doc.Fields.Count;
				foreach (object obj7 in fields)
				{
					Field field3 = (Field)obj7;
					f.stepprogresbar("Performing generic fields...");
					Range range15 = field3.Code;
					if (!range15.Text.StartsWith(" EQUIP_"))
					{
						field3.Select();
						string fieldvalue3 = null;
						if (this.ResolveMergeField(field3, cmyrecord, pp, num, out fieldvalue3, version_number, ""))
						{
							Selection wordApp3 = wc.wordApp.Selection;
							bool getextraspace3 = false;
							if (string.IsNullOrEmpty(fieldvalue3))
							{
								fieldvalue3 = StringDecoder.Strings.FJXR3KWvpK(104976);
								getextraspace3 = true;
							}
							wordApp3.TypeText(fieldvalue3);
							Selection wordApp4 = wordApp3;
							if (getextraspace3)
							{
								object wdLine = WdUnits.wdLine;
								object wdExtend = WdMovementType.wdExtend;
								wordApp3.EndOf(ref wdLine, ref wdExtend);
								wordApp3.StartOf(ref wdLine, ref wdExtend);
								string text10 = wordApp3.Text;
								if (string.IsNullOrWhiteSpace(text10))
								{
									object count = -1;
									wordApp3.MoveStart(ref wdLine, ref count);
									count = 1;
									wordApp3.MoveEnd(ref count, ref count);
									if (string.IsNullOrWhiteSpace(wordApp3.Range.Text))
									{
										wordApp3.TypeText(Environment.NewLine);
									}
									else
									{
										count = -1;
										wordApp3.MoveEnd(ref wdLine, ref count);
										if (string.IsNullOrWhiteSpace(wordApp3.Range.Text))
										{
											wordApp3.TypeText(Environment.NewLine);
										}
										else
										{
											count = 1;
											wordApp3.MoveStart(ref wdLine, ref count);
											wordApp3.MoveEnd(ref wdLine, ref count);
											if (string.IsNullOrWhiteSpace(wordApp3.Range.Text))
											{
												wordApp3.TypeText(Environment.NewLine);
											}
											else
											{
												count = -1;
												wordApp3.MoveEnd(ref wdLine, ref count);
												if (wordApp3.Fields.Count > 0)
												{
													count = -2;
													wordApp3.MoveEnd(ref wdLine, ref count);
												}
												try
												{
													wordApp4.Cut();
												}
												catch
												{
												}
											}
										}
									}
								}
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp3.Range.Text) > 0)
								{
								}
							}
							catch
							{
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp3.Range) > 0)
								{
								}
							}
							catch
							{
							}
							try
							{
								while (Marshal.ReleaseComObject(wordApp3) > 0)
								{
								}
							}
							catch
							{
							}
						}
					}
					try
					{
						while (Marshal.ReleaseComObject(range15.Text) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(range15) > 0)
						{
						}
					}
					catch
					{
					}
					try
					{
						while (Marshal.ReleaseComObject(field3) > 0)
						{
						}
					}
					catch
					{
					}
				}
			}
			// This runs only when updateStatus is set and cl has items. Each
			// CD_PAYPACKS_INVOICINGS record gets PAYPSDIINVST set to STATUS_SENT and is saved with
			// Update, one record at a time.
			if (cl != null && cl.Count > 0 && updateStatus)
			{
				ActClass_CustomSubEntities actClass_CustomSubEntities = new ActClass_CustomSubEntities(this.actContext, "CD_PAYPACKS_INVOICINGS");
				CustomEntityFieldDescriptor fieldDescriptor = actClass_CustomSubEntities.getFieldDescriptor("PAYPSDIINVST");
				foreach (CustomSubEntity item3 in cl)
				{
					actClass_CustomSubEntities.setField(item3, fieldDescriptor, "STATUS_SENT");
					((Act.Framework.MutableEntities.MutableEntity)item3).Update();
				}
			}
			// The progress form is closed here, before the result is returned, on the path that
			// did not throw.
			f.Close();
			bool result;
			try
			{
				result = true;
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message, "Error Generating Quote", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			return result;
		}
	}
}
