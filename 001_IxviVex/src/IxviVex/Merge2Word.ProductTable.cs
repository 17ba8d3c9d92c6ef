/*
 * Fills Word templates with data from opportunities and their products. ReadFileFlags scans a
 * template file's raw text for marker strings and reports which opportunity-level fields it uses.
 * CollectProducts splits an opportunity's products into regular and optional lists, groups them by
 * a dynamic-list product field, and recomputes the product total. FillProductTable then expands a
 * Word table's template row into one row per product and writes each column by its label. It also
 * resolves the merge fields left in the table and finally auto-fits the table. The helpers format
 * amounts, set form fields, build sub-entity lookups and map pick-list values to descriptions.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.UI;
using Act.Framework.Database;
using Act.Framework.PickLists;
using Act.Shared.Collections;
using Microsoft.Office.Interop.Word;
using System.IO;
using Act.Framework.Activities;

using Act.Framework.Opportunities;
using Exception = System.Exception;
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;

namespace IxviVex
{
    public partial class Merge2Word
    {
		internal bool ReadFileFlags(string filePath, out bool containsCompanyField, out bool containsAccountsField, out bool containsOppTypeField, out bool containsSalesRepField, out bool containsOppTotalField, out bool containsProductField, out bool containsFollowupDateField, out bool containsFollowupSequenceField, out List<string> listP, out List<string> listO)
		{
			bool flag;
			string str;
			containsAccountsField = false;
			containsCompanyField = false;
			containsOppTypeField = false;
			containsSalesRepField = false;
			containsProductField = false;
			containsOppTotalField = false;
			containsFollowupDateField = false;
			containsFollowupSequenceField = false;
			listP = new List<string>();
			listO = new List<string>();
			// The whole file is read as plain text, and each flag is set when a marker string from
			// StringDecoder.Strings.FJXR3KWvpK occurs anywhere in it. Most flags accept either of
			// two markers, and the second is tried only when the first is missing.
			str = File.ReadAllText(filePath);
			if (!string.IsNullOrWhiteSpace(str))
			{
				containsCompanyField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79794)) > -1;
				if (!containsCompanyField)
				{
					containsCompanyField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79822)) > -1;
				}
				containsOppTypeField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79850)) > -1;
				if (!containsOppTypeField)
				{
					containsOppTypeField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79878)) > -1;
				}
				containsOppTotalField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79906)) > -1;
				if (!containsOppTotalField)
				{
					containsOppTotalField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79930)) > -1;
				}
				containsFollowupDateField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79954)) > -1;
				if (!containsFollowupDateField)
				{
					containsFollowupDateField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(79990)) > -1;
				}
				bool containsFollowupSequence = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(80026)) > -1;
				if (!containsFollowupSequence)
				{
					containsFollowupSequence = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(80052)) > -1;
				}
				// Finding a follow-up sequence marker also sets the follow-up date flag, so
				// callers that act on the date flag handle sequence templates too.
				if (containsFollowupSequence)
				{
					containsFollowupSequenceField = true;
					containsFollowupDateField = true;
				}
			}
			// The accounts, sales rep and product flags and both lists keep their initial values
			// in this method, so the result rests on the company, type, total and follow-up
			// checks.
			if (containsCompanyField || containsAccountsField || containsOppTypeField || containsSalesRepField || containsOppTotalField || containsProductField || containsFollowupDateField || containsFollowupSequenceField || listP.Count != 0 || listO.Count != 0)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			// When nothing matched, one further marker is tried as a company field before the
			// result is computed again. For a blank file every earlier check is skipped, so only
			// this check can make the result true.
			if (!flag)
			{
				containsCompanyField = str.IndexOf(StringDecoder.Strings.FJXR3KWvpK(80078)) > -1;
			}
			if (containsCompanyField || containsAccountsField || containsOppTypeField || containsSalesRepField || containsOppTotalField || containsProductField || containsFollowupDateField || containsFollowupSequenceField || listP.Count != 0 || listO.Count != 0)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Returns all kept products, regular and optional, or null when opp is null or no product
		/// is kept. listP holds the kept non-optional products, listO the kept optional ones.
		/// pTotal ends as the sum of listP totals whenever anything is kept, otherwise as the
		/// opportunity's ProductTotal. Example: A (100, regular), B (50, optional) and a bonus
		/// product C with includeBonusProducts false give listP [A], listO [B], a return of [A, B]
		/// and pTotal 100.
		/// </summary>
		private List<OpportunityProduct> CollectProducts(Opportunity opp, bool includeBonusProducts, out decimal pTotal, out List<OpportunityProduct> listP, out List<OpportunityProduct> listO, out Dictionary<string, List<OpportunityProduct>> dOPProducts)
		{
			listP = new List<OpportunityProduct>();
			listO = new List<OpportunityProduct>();
			dOPProducts = new Dictionary<string, List<OpportunityProduct>>();
			pTotal = 0;
			decimal total = 0;

			CustomEntityFieldDescriptor dlOPLField = null;
			// When this descriptor can't be found, the failure is swallowed and dOPProducts stays
			// empty.
			try
			{
				dlOPLField = (actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(80090)));
			}
			catch { }

			if (opp != null)
			{
				pTotal = opp.ProductTotal;

				CustomEntityFieldDescriptor cefdBonus = null;
				CustomEntityFieldDescriptor cefdOptional = null;

				try { cefdBonus = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(80122)); }
				catch { cefdBonus = null; }

				try { cefdOptional = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(80134)); }
				catch { cefdOptional = null; }

				// Products are requested in line-number order when a line-number field exists.
				// Otherwise they are requested by create date and the lists are sorted by create
				// date again below.
				bool bSortedByLineNumber = false;
				SortCriteria[] pSC = actContext.Opportunities.SortByCreateDate;
				try
				{
					CustomEntityFieldDescriptor bLineNumber = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(80154));
					pSC = new SortCriteria[] { new SortCriteria(bLineNumber, System.ComponentModel.ListSortDirection.Ascending) };
					bSortedByLineNumber = true;
				}
				catch { }

				CustomEntityList<OpportunityProduct> pC = opp.GetProducts(pSC);
				List<OpportunityProduct> l_AllProduct = new List<OpportunityProduct>();

				foreach (OpportunityProduct oppProduct in pC)
				{
					bool isOP = false;
					if (cefdOptional != null)
					{
						isOP = (actContext.Opportunities.getProductField_Bool(oppProduct, cefdOptional));
					}
					bool dl = false;
                    
					{
						// A product is kept unless bonus products are excluded and its bonus field
						// is true.
						if (!includeBonusProducts)
						{
							dl = !(actContext.Opportunities.getProductField_Bool(oppProduct, cefdBonus));
							
						}
						else
						{
							dl = true;
						}
					}

					if (dl)
					{
						if (isOP)
						{
                            listO.Add(oppProduct);
						}
						else
						{
							listP.Add(oppProduct);
							total += oppProduct.Total;
						}

						l_AllProduct.Add(oppProduct);
					}

					// Grouping does not depend on the keep test above, so products dropped as
					// bonus items still appear in dOPProducts. Optional products are never
					// grouped.
					if (dlOPLField!=null)
                    {
						if (isOP && cefdOptional != null)
						{
							continue;
						}

						// The field's string value is the dictionary key, so products with the
						// same value share one list in their original order.
						string oppProduct_DynamicList = actContext.Opportunities.getProductField_String(oppProduct, dlOPLField);
						if (!dOPProducts.ContainsKey(oppProduct_DynamicList))
						{
							dOPProducts.Add(oppProduct_DynamicList, new List<OpportunityProduct>());
						}

						dOPProducts[oppProduct_DynamicList].Add(oppProduct);
                    }

				}

				if (listP.Count > 0)
				{
                    if( !bSortedByLineNumber)
					{
						listP.Sort(new ProductSort_CreateDate());
					}
					// Only regular products add to total, so pTotal leaves out optional items even
					// when only optional items exist, in which case it becomes zero.
					pTotal = total;
				}
				if (listO.Count > 0)
				{
					if (!bSortedByLineNumber)
					{
						listO.Sort(new ProductSort_CreateDate());
					}
					pTotal = total;
				}

				if (l_AllProduct.Count > 0)
                {
					if (!bSortedByLineNumber)
					{
						l_AllProduct.Sort(new ProductSort_CreateDate());
					}
					pTotal = total;

					return l_AllProduct;
                }
			}


			return null;
		}

		private void SetFormFieldValue(Word.FormField formField, bool toShow)
		{
			// Check boxes take the boolean directly. Any other form field gets one of two fixed
			// result texts instead.
			if (formField.Type == Word.WdFieldType.wdFieldFormCheckBox)
			{
				formField.CheckBox.Value = toShow;
			}
			else
			{
				formField.Result = toShow ? StringDecoder.Strings.FJXR3KWvpK(80186) : StringDecoder.Strings.FJXR3KWvpK(80180);
			}
		}

		/// <summary>
		/// Returns false only when construction fails both for the name with one replacement
		/// applied in the catch path and before. A lookup with a null descriptor is retried once
		/// with a different replacement, and true is returned even if that retry also has no
		/// descriptor.
		/// </summary>
		private bool TryCreateSubEntities(string fieldName, out ActClass_CustomSubEntities pEditorsData)
		{
			try
			{
				pEditorsData = new ActClass_CustomSubEntities(actContext, fieldName);

				if (pEditorsData.descriptor == null)
				{
					pEditorsData = new ActClass_CustomSubEntities(actContext, fieldName.Replace(StringDecoder.Strings.FJXR3KWvpK(80192), StringDecoder.Strings.FJXR3KWvpK(80198)));
				}

				return true;
			}
			catch
			{
				try
				{
					pEditorsData = new ActClass_CustomSubEntities(actContext, fieldName.Replace(StringDecoder.Strings.FJXR3KWvpK(80204), StringDecoder.Strings.FJXR3KWvpK(80210)));
					return true;
				}
				catch
				{
					pEditorsData = null;
					return false;
				}
			}
		}

		/// <summary>
		/// With a currentTemplate set, the value is formatted through string.Format with the
		/// template as the first argument. Without one, a fixed decimal format string is used.
		/// </summary>
		private string FormatAmount(decimal pValue)
        {
			if (currentTemplate != null)
            {
				return string.Format(StringDecoder.Strings.FJXR3KWvpK(80216), currentTemplate, pValue);
			}

			return pValue.ToString(StringDecoder.Strings.FJXR3KWvpK(80238));
		}

		// Copy and fill in product table
		private void FillProductTable(OpportunityProduct[] pOProducts, int pOrgProductCount, ProgressForm pf, ref WordClass wc, Word.Table table, int rowStart, string[] _colLabels, string confidential)
		{
			// Tracks the table row being filled, starting at rowStart and moving down one row per
			// product.
			int pos;

			// One row fewer than the products is added, whatever rowStart is. Each pass inserts
			// a new row above row i, which pushes the template row down, so the added rows and
			// the template row below them take one product each.
			for (int i = rowStart; i < rowStart + pOProducts.Length - 1; i++)
			{
				// The table row at index i is fetched on every pass, because earlier inserts shift
				// the rows below.
				Word.Row beforeRow = table.Rows[i];
				object oBeforeRow = beforeRow;
				Word.Row newRow = table.Rows.Add(ref oBeforeRow);
				if (newRow == null)
				{
					newRow = table.Rows[i];
				}
				// The new row takes its formatting from the template row, so the template row's
				// bottom border style is copied to its top border.
				if (newRow != null)
				{
					// copy the bottom border style to the top border
					beforeRow.Borders[Word.WdBorderType.wdBorderTop].LineStyle = beforeRow.Borders[Word.WdBorderType.wdBorderBottom].LineStyle;
				}
				// Each COM wrapper is released until its count reaches zero, so Word row objects
				// are not kept alive across the loop. Failures are ignored.
				try
				{
					while (Marshal.ReleaseComObject(oBeforeRow) > 0) { }
				}
				catch { }
				try { while (Marshal.ReleaseComObject(newRow) > 0) {} } catch {}
			}
			pos = rowStart;
			foreach (OpportunityProduct oppProduct in pOProducts)
			{
				pf.stepprogresbar(StringDecoder.Strings.FJXR3KWvpK(80246) + pOrgProductCount.ToString());
				// t is the Word column index. It advances only for non-empty labels, so an empty
				// label takes no column. It is incremented inside the Cell call, so a failing cell
				// still uses up its column.
				int t = 1;
				foreach (string s in _colLabels)
				{
					if (string.IsNullOrEmpty(s))
					{
						continue;
					}
					try
					{
						Word.Cell tableCell = table.Cell(pos, t++);

						Word.Range cellRange = tableCell.Range;

						// Amount column. An item number matching one marker, compared in upper
						// case, uses the product's Total. Any other product uses DiscountPrice
						// times Quantity; for example a price of 10 and a quantity of 3 writes
						// FormatAmount(30).
						if (s == StringDecoder.Strings.FJXR3KWvpK(80334))
						{
							if (!string.IsNullOrWhiteSpace(oppProduct.ItemNumber) && oppProduct.ItemNumber.ToUpper() == StringDecoder.Strings.FJXR3KWvpK(80368))
							{
								cellRange.Text = FormatAmount(oppProduct.Total);
							}
							else
							{
								cellRange.Text = FormatAmount(oppProduct.DiscountPrice * oppProduct.Quantity);
							}
						}
						else if (s == StringDecoder.Strings.FJXR3KWvpK(80386))
						{
							// Writes no text itself. It turns the first Name.Length characters of
							// the cell into a hyperlink to the lower-cased secondary field value.
							string pageLink_As_Name = secondaryCustomField != null ? actContext.Opportunities.getProductField_String(oppProduct, secondaryCustomField) : null;
							if (pageLink_As_Name != null && !string.IsNullOrWhiteSpace(pageLink_As_Name as string))
							{
								pageLink_As_Name = ((string)pageLink_As_Name).ToLower();
								// A link that starts with neither of two prefixes gets a fixed
								// prefix added in front.
								if (!((string)pageLink_As_Name).StartsWith(StringDecoder.Strings.FJXR3KWvpK(80398)) && !((string)pageLink_As_Name).StartsWith(StringDecoder.Strings.FJXR3KWvpK(80410)))
								{
                                    pageLink_As_Name = ((StringDecoder.Strings.FJXR3KWvpK(80420))) + pageLink_As_Name;
								}
								object linkStart = cellRange.Start;
								object linkEnd = cellRange.Start + oppProduct.Name.Length;
								Word.Range linkRange = wc.doc.Range(ref linkStart, ref linkEnd);
								linkRange.Select();
								object linkAddress = pageLink_As_Name;
								wc.wordApp.Selection.Hyperlinks.Add(linkRange, ref linkAddress);
							}
						}
						else if (s == StringDecoder.Strings.FJXR3KWvpK(80438) || s== StringDecoder.Strings.FJXR3KWvpK(80480))
						{
							string pageLink_As_Name = secondaryCustomField != null ? actContext.Opportunities.getProductField_String(oppProduct, secondaryCustomField) : null;

							// The suffix is joined to the name with a separator only when the name
							// is not empty. The hyperlink below still spans just Name.Length
							// characters, so it covers the name and not the suffix.
							string sProductDesc = oppProduct.Name;
							if (nameSuffixField != null)
							{
								string sNameSuffix = actContext.Opportunities.getProductField_String(oppProduct, nameSuffixField);

								if (!string.IsNullOrEmpty(sNameSuffix))
                                {
									if(!string.IsNullOrEmpty(sProductDesc))
                                    {
										sProductDesc = sProductDesc + StringDecoder.Strings.FJXR3KWvpK(80522);
									}
									sProductDesc = sProductDesc + sNameSuffix;
                                }
							}

							cellRange.Text = sProductDesc;

							if (pageLink_As_Name != null && !string.IsNullOrWhiteSpace(pageLink_As_Name as string))
							{
								pageLink_As_Name = ((string)pageLink_As_Name).ToLower();
								if (!((string)pageLink_As_Name).StartsWith(StringDecoder.Strings.FJXR3KWvpK(80528)) && !((string)pageLink_As_Name).StartsWith(StringDecoder.Strings.FJXR3KWvpK(80540)))
								{
                                    pageLink_As_Name = StringDecoder.Strings.FJXR3KWvpK(80550) + pageLink_As_Name;
								}
								wc.setVisible(true);
								object linkStart = cellRange.Start;
								object linkEnd = cellRange.Start + oppProduct.Name.Length;
								Word.Range linkRange = wc.doc.Range(ref linkStart, ref linkEnd);
								linkRange.Select();
								object linkAddress = pageLink_As_Name;
								wc.wordApp.Selection.Hyperlinks.Add(linkRange, ref linkAddress);
							}
						}
						else if (s == StringDecoder.Strings.FJXR3KWvpK(80568) || s== StringDecoder.Strings.FJXR3KWvpK(80606))
						{
							string pageLink_As_Name = secondaryCustomField != null ? actContext.Opportunities.getProductField_String(oppProduct, secondaryCustomField) : null;
							string sProductDesc = oppProduct.Name;

							// The suffix comes from a sub-entity: a product field is read by name,
							// that text selects a sub-entity, and the sub-entity's field supplies
							// the suffix. Any failure is swallowed and the name is written alone.
							if (subEntityFieldDescriptor != null && customSubEntities != null)
                            {
								try
                                {
									string pageLink_As_Name_CSE_Text = actContext.Opportunities.getProductField_String(oppProduct, StringDecoder.Strings.FJXR3KWvpK(80644), false);

									if (!string.IsNullOrWhiteSpace(pageLink_As_Name_CSE_Text))
                                    {
										var cse = customSubEntities.getSubEntity(pageLink_As_Name_CSE_Text);

										string cse_pageLink_As_Name_field = null;
										if (cse != null)
										{
											cse_pageLink_As_Name_field = customSubEntities.getField_String(cse, subEntityFieldDescriptor);
										}

										if (!string.IsNullOrEmpty(cse_pageLink_As_Name_field))
										{
											if (!string.IsNullOrEmpty(sProductDesc))
											{
												sProductDesc = sProductDesc + StringDecoder.Strings.FJXR3KWvpK(80668);
											}
											sProductDesc = sProductDesc + cse_pageLink_As_Name_field;
										}
									}
								} catch
                                {

                                }
							}

							cellRange.Text = sProductDesc;


							if (pageLink_As_Name != null && !string.IsNullOrWhiteSpace(pageLink_As_Name as string))
							{
								pageLink_As_Name = ((string)pageLink_As_Name).ToLower();
								if (!((string)pageLink_As_Name).StartsWith(StringDecoder.Strings.FJXR3KWvpK(80674)) && !((string)pageLink_As_Name).StartsWith(StringDecoder.Strings.FJXR3KWvpK(80686)))
								{
                                    pageLink_As_Name = StringDecoder.Strings.FJXR3KWvpK(80696) + pageLink_As_Name;
								}
								wc.setVisible(true);
								object linkStart = cellRange.Start;
								object linkEnd = cellRange.Start + oppProduct.Name.Length;
								Word.Range linkRange = wc.doc.Range(ref linkStart, ref linkEnd);
								linkRange.Select();
								object linkAddress = pageLink_As_Name;
								wc.wordApp.Selection.Hyperlinks.Add(linkRange, ref linkAddress);
							}

						}
						else
						{
							// Every other label is treated as a product field name and resolved to
							// its descriptor. Some display names get special handling when the
							// quantity is zero.
							CustomEntityFieldDescriptor cefd = actContext.Opportunities.getOpportunityProductFieldDescriptor(s);
							if (cefd.DisplayName == StringDecoder.Strings.FJXR3KWvpK(80714) && oppProduct.Quantity == 0M)
							{
								// skip a field for a zero quantity product
								t++;
							}
							else if (cefd.DisplayName == StringDecoder.Strings.FJXR3KWvpK(80734))
							{
								cellRange.Text = FormatAmount(oppProduct.Quantity, false, "");
							}
							else if (oppProduct.Quantity == 0M && (
								cefd.DisplayName == StringDecoder.Strings.FJXR3KWvpK(80754) || 
								cefd.DisplayName == StringDecoder.Strings.FJXR3KWvpK(80768)|| 
								cefd.DisplayName == StringDecoder.Strings.FJXR3KWvpK(80782)))
							{
								// nothing is written for a zero quantity product
							}
							else
							{
								CustomEntityFieldDescriptor field = actContext.Opportunities.getOpportunityProductFieldDescriptor(s);
								// Currency fields go through FormatAmount so they match the amount
								// column. All other fields are written as their string value.
								if (field.ACTFieldType == FieldDataType.Currency)
								{
									cellRange.Text = FormatAmount(actContext.Opportunities.getProductField_Decimal(oppProduct, field));
								}
								else
								{
									cellRange.Text = (actContext.Opportunities.getProductField_String(oppProduct, field)).ToString();
								}
							}
						}

						// Single line spacing and no space after are applied to every filled cell
						// so rows stay compact.
						tableCell.Range.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;
						tableCell.Range.ParagraphFormat.SpaceAfter = 0;

						try { while (Marshal.ReleaseComObject(cellRange) > 0) {}} catch {}
						try { while (Marshal.ReleaseComObject(tableCell.Range) > 0) { } } catch { }
						try { while (Marshal.ReleaseComObject(tableCell) > 0) { } } catch { }
					}
					catch (Exception ee)
					{
					}
				}

				pos++;
			}

			// The merge fields left in the table are resolved after all rows are filled. oppTotal
			// is the sum of the given products' totals, not the opportunity total.
			if (table.Range.Fields != null && table.Range.Fields.Count > 0)
			{
				decimal oppTotal = 0;
				foreach (IOpportunityProduct op in pOProducts)
				{
					oppTotal += op.Total;
				}

				foreach (Word.Field field in table.Range.Fields)
				{
					pf.stepprogresbar(StringDecoder.Strings.FJXR3KWvpK(80802));

					Word.Range range = field.Code;
					string text = range.Text;

					// Fields whose code starts with this marker are left untouched.
					bool skip = text.StartsWith(StringDecoder.Strings.FJXR3KWvpK(80834));
					if (!skip)
					{
						// The field is selected so that TypeText below replaces it with the
						// resolved value. pOProducts[0] is read here, so this step needs at least
						// one product.
						field.Select();
						string newText = null;

						if (ResolveMergeFieldValue(field, null, null, null, null, null, pOProducts[0], null, oppTotal, out newText, 1, confidential))
						{
                            // An empty resolved value is replaced by a fixed text, so the field is
                            // always overwritten when resolution succeeds.
                            if(string.IsNullOrEmpty(newText))
                            {
								newText = StringDecoder.Strings.FJXR3KWvpK(80858);
									
							}
							wc.wordApp.Selection.TypeText(newText);
						}
					}
				}
			}
			// Auto-fit runs last, so column widths follow the final contents and the window width.
			table.AllowAutoFit = true;
			table.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitWindow);
		}

		/// <summary>
		/// Finds the pick-list item whose string value matches pStr, with true passed as the second
		/// argument of FindByStringValue. Returns its description, or an empty string when no item
		/// matches.
		/// </summary>
		private string GetPickListDescription(PickList pL, string pStr)
        {
			PickListItem pli = pL.Items.FindByStringValue(pStr, true);
			if (pli != null)
			{
				return pli.Description;
			}
			else
			{
				return "";
			}
		}
	}
}
