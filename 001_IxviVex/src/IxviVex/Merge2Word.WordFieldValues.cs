/*
 * Works out the text to put in place of one Word merge field, using Act contact, company, group,
 * opportunity, product and custom sub-entity records. ResolveMergeFieldValue reads the field's
 * code and its current result, then checks the code against two prefixes. The first prefix looks
 * up a stored field value through Act field descriptors. The second computes values such as
 * totals, tax, discounts, dates, copy counts and staff details. Both branches split the code into
 * a colon-separated "type:field" token and branch on its parts. The method relies on members
 * shared by the partial class: framework, actContext, taxRate, taxType, FormatAmount and
 * GetOpportunityAmount.
 */
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.CustomEntities;
using System;
using System.Runtime.CompilerServices;
using Word=Microsoft.Office.Interop.Word;

namespace IxviVex
{
	public partial class Merge2Word
	{
		/// <summary>
		/// A true return means this method claimed the field, even if result is still null, as with
		/// an opportunity field when no opportunity is passed. A false return means no branch
		/// matched, the needed record was null, a lookup found nothing, a flag was off, or the
		/// computed branch threw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ResolveMergeFieldValue(Microsoft.Office.Interop.Word.Field field, Contact primaryContact, Contact secondaryContact, Company primaryAccount, Group primaryGroup, Opportunity opportunity, OpportunityProduct product, CustomSubEntity customEntity, decimal subtotal, out string result, int proposalCopiesPrint, string entityID)
		{
			// The out parameter must be assigned on every path, so it starts as null;
			// true-returning paths that assign nothing hand back null.
			result = null;
			Microsoft.Office.Interop.Word.Range code = field.Code;            
			Microsoft.Office.Interop.Word.Range value = field.Result;

			string fieldCode = code.Text;
			string fieldValue = value.Text;            

			if (!string.IsNullOrWhiteSpace(fieldValue))
			{
				// All leading '<' and trailing '>' are removed, so "<<Name>" becomes "Name". Only
				// the secondary contact lookup below uses the trimmed value.
				fieldValue = fieldValue.TrimStart(new char[] { '<' }).TrimEnd(new char[] { '>' });
			}

			// First prefix: the field names a stored record field.
			if (fieldCode.StartsWith(StringDecoder.Strings.FJXR3KWvpK(88934)))
			{
				try
				{
					bool cdata = false;
					// The first 23 characters of the code are dropped, and the rest is split on
					// spaces. The first token carries "type:field", with an optional third part,
					// so a token "a:b:c" gives type "a", field2 "b", and "c" is checked for the
					// cdata flag.
					string msg = fieldCode.Substring(23);
					string[] s = msg.Split(new char[] { ' ' });

					if (s.Length > 0)
					{
						string[] ss = s[0].Split(new char[] { ':' });
						string type = "";
						string field2 = "";

						if (ss.Length > 1)
						{
							type = ss[0];
							field2 = ss[1];

							if (!string.IsNullOrWhiteSpace(type))
							{
								// Any type containing one of these four substrings is replaced
								// with a fixed name. The first match wins, so the order of the
								// tests matters when substrings overlap.
								if (type.Contains(StringDecoder.Strings.FJXR3KWvpK(88984)))
								{
									type = StringDecoder.Strings.FJXR3KWvpK(89002);
								}
								else if (type.Contains(StringDecoder.Strings.FJXR3KWvpK(89020)))
								{
									type = StringDecoder.Strings.FJXR3KWvpK(89036);
								}
								else if (type.Contains(StringDecoder.Strings.FJXR3KWvpK(89054)))
								{
									type = StringDecoder.Strings.FJXR3KWvpK(89068);
								}
								else if (type.Contains(StringDecoder.Strings.FJXR3KWvpK(89082)))
								{
									type = StringDecoder.Strings.FJXR3KWvpK(89102);
								}
							}

							if (ss.Length > 2)
							{
								// A matching third part turns on cdata, which makes the
								// getField_String calls below pass a non-null format argument
								// instead of null.
								if (ss[2] == StringDecoder.Strings.FJXR3KWvpK(89128))
								{
									cdata = true;
								}
							}
						}
						else
						{
							// With no colon, a default type is used and the whole token is the
							// field name.
							type = StringDecoder.Strings.FJXR3KWvpK(89134);
							field2 = ss[0];
						}

						// Each group of type names maps to one record parameter. A null record
						// falls through to the final return false.
						if (type == StringDecoder.Strings.FJXR3KWvpK(89152)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89160)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89180)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89202)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89224)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89246))
						{
							if (primaryContact != null)
							{
								ContactFieldDescriptor h = framework.Contacts.GetContactFieldDescriptor(field2, true);
								result = actContext.Contacts.getField_String(primaryContact, h, cdata == false ? null
									 : StringDecoder.Strings.FJXR3KWvpK(89630));
								return true;
							}
						}
						else if (type == StringDecoder.Strings.FJXR3KWvpK(89290)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89420)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89438))
						{
							if (secondaryContact != null)
							{
								// The secondary contact's descriptor is looked up through
								// actContext and is also given the trimmed field result, not just
								// the field name.
								ContactFieldDescriptor h = actContext.Contacts.getFieldDescriptor(field2, fieldValue);
								result = actContext.Contacts.getField_String(secondaryContact, h, cdata == false ? null
									 : StringDecoder.Strings.FJXR3KWvpK(89656));
								return true;
							}
						}
						else if (type == StringDecoder.Strings.FJXR3KWvpK(89316)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89456)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89474))
						{
							if (primaryAccount != null)
							{
								CompanyFieldDescriptor h = framework.Companies.GetCompanyFieldDescriptor(field2, true);
								result = actContext.Companies.getField_String(primaryAccount, h, cdata == false ? null
									 : StringDecoder.Strings.FJXR3KWvpK(89682));
								return true;
							}
						}
						else if (type == StringDecoder.Strings.FJXR3KWvpK(89268)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89528)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89542))
						{
							if (primaryGroup != null)
							{
								GroupFieldDescriptor h = framework.Groups.GetGroupFieldDescriptor(field2, true);
								result = actContext.Groups.getField_String(primaryGroup, h, cdata == false ? null
									 : StringDecoder.Strings.FJXR3KWvpK(89708));
								return true;
							}
						}
						else if (type == StringDecoder.Strings.FJXR3KWvpK(89342)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89368)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89556))
						{
							// The descriptor is fetched before opportunity is checked for null, so
							// the display-name match below can still produce a value without an
							// opportunity.
							MutableEntityFieldDescriptor h = actContext.Opportunities.getFieldDescriptor(field2, true);

							if (h != null)
							{
								if (h.DisplayName == StringDecoder.Strings.FJXR3KWvpK(89734))
								{
									// For this display name, the subtotal argument is formatted in
									// place of any stored opportunity value.
									result = FormatAmount(subtotal);
								}
								else if (opportunity != null)
								{
									if (CustomFunctionatlity.TorraRio_Enabled)
									{
										if (h.DisplayName == StringDecoder.Strings.FJXR3KWvpK(89748))
										{
											DateTime? date = actContext.Opportunities.getField_DateTimeN(opportunity, h);
											// An empty date falls back to today rather than
											// producing blank text.
											if (!date.HasValue) date = DateTime.Today;
											result = cdata == false ? date.Value.ToShortDateString() : date.Value.ToString(StringDecoder.Strings.FJXR3KWvpK(89772));
											return true;
										}

										if (h.DisplayName == StringDecoder.Strings.FJXR3KWvpK(89798))
										{
											DateTime? d = actContext.Opportunities.getField_DateTimeN(opportunity, h);
											if (!d.HasValue)
											{
												// Only when this field itself is empty, the date
												// comes from another opportunity date field, or from
												// today if that is also empty, and then 30 days are
												// added. A fallback date D yields D plus 30.
												d = actContext.Opportunities.getField_DateTimeN(opportunity, StringDecoder.Strings.FJXR3KWvpK(89826));
												if (!d.HasValue)
													d = DateTime.Today;
												d = d.Value.AddDays(30);
											}
											result = cdata == false ? d.Value.ToShortDateString() : d.Value.ToString(StringDecoder.Strings.FJXR3KWvpK(89850));
											return true;
										}
									}
									result = actContext.Opportunities.getField_String(opportunity, h, cdata == false ? null
									 : StringDecoder.Strings.FJXR3KWvpK(89876));
								}
								// This returns true whenever the descriptor exists, leaving result
								// null if opportunity was null.
								return true;
							}
						}
						else if (type == StringDecoder.Strings.FJXR3KWvpK(89394)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89492)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89510)
							|| type == StringDecoder.Strings.FJXR3KWvpK(89590))
						{
							if (product != null)
							{
								// Product descriptors are looked up by column name, and a missing
								// descriptor falls through to return false.
								CustomEntityFieldDescriptor h = actContext.Opportunities.getProductFieldDescriptor_ByColumnName(field2);
								if (h != null)
								{
									result = actContext.Opportunities.getProductField_String(product, h, cdata == false ? null
									 : StringDecoder.Strings.FJXR3KWvpK(89902));
									return true;
								}
							}
						}
						else
						{
							// Any type not matched above is treated as a custom sub-entity type
							// name.
							if (customEntity != null)
							{
								// A field ending in this suffix returns the record's RecordManager
								// directly, without a descriptor lookup.
								if (field2.EndsWith(StringDecoder.Strings.FJXR3KWvpK(89928)))
								{
									result = customEntity.RecordManager;
									return true;
								}
								else
								{
									// A new ActClass_CustomSubEntities is built for each field,
									// keyed by the type string.
									ActClass_CustomSubEntities custom = new ActClass_CustomSubEntities(actContext, type);
									CustomEntityFieldDescriptor des = custom.getFieldDescriptor(field2);
									if (des != null)
									{
										result = custom.getField_String(customEntity, des);
										return true;
									}
								}
							}
						}

					}
				}
				catch (Exception)
				{
					// Any exception in the record branch blanks the field and reports it as
					// handled, so the old result text is replaced.
					result = "";
					return true;
				}
			}
			else if (fieldCode.StartsWith(StringDecoder.Strings.FJXR3KWvpK(89964)))
			{
				try
				{
					// Second prefix: a computed value. The same 23 characters are skipped, but
					// only a token with exactly two colon parts is accepted.
					string msg = fieldCode.Substring(23);

					string[] s = msg.Split(new char[] { ' ' });

					if (s.Length > 0)
					{
						string[] ss = s[0].Split(new char[] { ':' });

						if (ss.Length == 2)
						{
							string type = ss[0];
							string field2 = ss[1];
							// The extra opportunity amount is added to the subtotal in several
							// totals below. It is zero when there is no opportunity.
							decimal shippingCharges = opportunity == null ? 0 : GetOpportunityAmount(opportunity);

							if (field2 == StringDecoder.Strings.FJXR3KWvpK(90020)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90046)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90280)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90308))
							{
								// Four field names all resolve to the entityID argument.
								result = entityID;
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90532))
							{
								// When the discount is nonzero this yields fixed label text;
								// otherwise it yields an empty string.
								decimal discount = actContext.Opportunities.TotalDiscount(opportunity);
								if (discount != 0)
									result = StringDecoder.Strings.FJXR3KWvpK(91736);
								else
									result = "";
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90562))
							{
								decimal discount = actContext.Opportunities.TotalDiscount(opportunity);
								if (discount != 0)
									result = FormatAmount(discount);
								else
									result = "";
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90592))
							{
								if (product != null)
								{
									// The item-number test ignores case through ToUpper. A
									// matching product uses its Total; any other uses
									// DiscountPrice times Quantity, for example 12.50 × 4 = 50.00.
									if (!string.IsNullOrWhiteSpace(product.ItemNumber) && product.ItemNumber.ToUpper() == StringDecoder.Strings.FJXR3KWvpK(91794))
										result = FormatAmount(product.Total);
									else
										result = FormatAmount(product.DiscountPrice * product.Quantity);
								}
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90336)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90364)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90392)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90420)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90448)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90626)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90644))
							{
								// The copy count passed in by the caller is formatted with a fixed
								// format string.
								result = proposalCopiesPrint.ToString(StringDecoder.Strings.FJXR3KWvpK(91812));
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90680)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90690))
							{
								// taxRate is treated as a percentage of subtotal plus the extra
								// amount. With a decimal rate of 8, subtotal 100 and extra 10,
								// this gives 110 × 0.08 = 8.80. A zero rate leaves result null but
								// still returns true.
								if (taxRate != 0)
									result = FormatAmount((subtotal + shippingCharges) * (taxRate / 100));
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90700))
							{
								if (taxRate != 0)
									result = FormatAmount((subtotal + shippingCharges) * (taxRate / 100));
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90820)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90860))
							{
								// The tax type is shown only when a rate is set; with a zero rate
								// this returns true with result null.
								if (taxRate != 0)
									result = taxType;
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90662)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90840)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90880))
							{
								// This builds a label from taxType, a separator, the rate and a
								// suffix, for example the type followed by 8.
								if (taxRate != 0)
									result = taxType + StringDecoder.Strings.FJXR3KWvpK(91820) + taxRate.ToString() + StringDecoder.Strings.FJXR3KWvpK(91828);
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90724)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90748))
							{
								// Today's date, formatted with a fixed format string.
								result = DateTime.Today.ToString(StringDecoder.Strings.FJXR3KWvpK(91836));
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90900))
							{
								result = DateTime.Today.ToShortDateString();
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90772)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90796))
							{
								// This total uses the opportunity's own ProductTotal instead of
								// the subtotal argument, plus the extra amount.
								result = FormatAmount(opportunity.ProductTotal + shippingCharges);
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90914)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90952))
							{
								result = FormatAmount(subtotal + shippingCharges);
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90072)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90098))
							{
								// Gross total: (subtotal + extra) × (100 + rate) / 100, so 110 at
								// 8 gives 118.80.
								result = FormatAmount((subtotal + shippingCharges) * ((100 + taxRate) / 100));
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(91294)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91334))
							{
								// Same gross formula, but it calls GetOpportunityAmount directly
								// instead of using the zero-defaulted shippingCharges.
								result = FormatAmount((subtotal + GetOpportunityAmount(opportunity)) * ((100 + taxRate) / 100));
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90476)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90504))
							{
								if (opportunity != null)
								{
									// This treats f as already including tax. Dividing by 1 +
									// rate/100 gives the net amount, and the difference is the
									// tax: f = 108 at 8 gives net 100 and tax 8.
									decimal f = opportunity.ProductTotal + GetOpportunityAmount(opportunity);
									decimal newTotal = f / (1 + (taxRate / 100));
									result = FormatAmount(f - newTotal);
								}
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(91374)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91416))
							{
								if (opportunity != null)
								{
									// Same tax extraction, but based on the subtotal argument
									// instead of ProductTotal.
									decimal f = subtotal + GetOpportunityAmount(opportunity);
									decimal newTotal = f / (1 + (taxRate / 100));
									result = FormatAmount(f - newTotal);
								}
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90990)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91028))
							{
								if (opportunity != null)
								{
									// This yields the net figure itself rather than the tax, so
									// 108 at 8 gives 100.
									decimal f = opportunity.ProductTotal + GetOpportunityAmount(opportunity);
									decimal newTotal = f / (1 + (taxRate / 100));
									result = FormatAmount(newTotal);
								}
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(91542)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91594))
							{
								if (opportunity != null)
								{
									// Net figure based on the subtotal argument.
									decimal f = subtotal + GetOpportunityAmount(opportunity);
									decimal newTotal = f / (1 + (taxRate / 100));
									result = FormatAmount(newTotal);
								}
								return true;
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(91458)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91500))
							{
								if (product != null)
								{
									// The product name comes first, and a further product field is
									// appended on a new line when it is non-empty. True is
									// returned only if that field's descriptor exists; otherwise
									// execution falls through to false with the name still in
									// result.
									result = product.Name;
									CustomEntityFieldDescriptor h = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(91862));
									if (h != null)
									{
										string s2 = actContext.Opportunities.getProductField_String(product, h, null);
										if (!string.IsNullOrEmpty(s2))
										{
											if (!string.IsNullOrEmpty(result))
												result += Environment.NewLine;
											result += s2;
										}
										return true;
									}
								}
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(90124)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90150)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90176)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90202)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90228)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(90254))
							{
								// This applies only when the CustomFunctionatlity flag is on;
								// otherwise it falls through to false. GetStaffContact picks the
								// contact from the opportunity using field2. Its full name is
								// joined to another contact field, and fixed text is used when no
								// contact is found.
								if (CustomFunctionatlity.TorraRio_Enabled)
								{
									Contact contact = CustomFunctionatlity.GetStaffContact(actContext, opportunity, field2);
									if (contact != null)
									{
										result = contact.FullName + StringDecoder.Strings.FJXR3KWvpK(91888) + actContext.Contacts.getField_String(contact, StringDecoder.Strings.FJXR3KWvpK(91898), null);
									}
									else
									{
										result = StringDecoder.Strings.FJXR3KWvpK(91912);
									}
									return true;
								}
							}
							else if (field2 == StringDecoder.Strings.FJXR3KWvpK(91066)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91104)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91142)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91180)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91218)
								|| field2 == StringDecoder.Strings.FJXR3KWvpK(91256))
							{
								// Like the branch above, but the result is a single contact field,
								// with different fixed text when there is no contact.
								if (CustomFunctionatlity.TorraRio_Enabled)
								{
									Contact contact = CustomFunctionatlity.GetStaffContact(actContext, opportunity, field2);
									if (contact != null)
									{
										result = actContext.Contacts.getField_String(contact, StringDecoder.Strings.FJXR3KWvpK(91918), null);
									}
									else
									{
										result = StringDecoder.Strings.FJXR3KWvpK(91960);
									}
									return true;
								}
							}
						}
					}
				}
				catch
				{

				}
			}

			// Reached when no prefix or name matched, a required record or descriptor was missing,
			// the flag was off, or the computed branch caught an exception.
			return false;
		}
	}
}
