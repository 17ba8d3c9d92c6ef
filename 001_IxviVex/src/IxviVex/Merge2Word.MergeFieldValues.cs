/*
 * Resolves one mail-merge field name to its text. The name is cleaned, then split into an entity
 * part, a field part and an optional HTML flag, and the entity part decides which of the passed
 * records supplies the value. Contact, company, group and opportunity values are read through
 * actContext descriptor lookups; when the first lookup throws, a second one runs under an
 * alternate field spelling. Product fields come from the passed product row. A last set of names
 * is computed from opp, productsSub, lineNumber, sku and the taxRate and taxType members rather
 * than read from a record.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;

namespace IxviVex
{
    public partial class Merge2Word
    {
        /// <summary>
        /// Returns true when a branch recognised the field, even if the text it leaves is empty or
        /// null, and false when nothing handled it. pContact, sContact, pComp, grp, opp and prod
        /// are each null-checked by their own branch, and a null record makes that branch fall
        /// through to false. productsSub is the caller's product subtotal and replaces the
        /// opportunity's own total in several computed fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryGetMergeFieldValue(string fieldName, Contact pContact, Contact sContact, Act.Framework.Companies.Company pComp, Group grp, Opportunity opp, OpportunityProduct prod, decimal productsSub, out string resultString, int lineNumber, string sku)
        {
            // The out value has to be set on every path. Null is what the caller sees when a
            // recognised branch produces nothing, for example a tax field while taxRate is zero.
            resultString = null;
            // Any exception that escapes the branches below is swallowed by the outer catch, which
            // reports the field as handled with an empty value.
            try
            {
                // A blank or null name skips every branch and ends in return false, after the
                // finally block has left the null result untouched.
                if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    bool IsHTML = false;
                    // Runs before splitting so the colon-separated parts come from the cleaned
                    // name. The cleaned value also overwrites fieldName, which the product branch
                    // splits again later.
                    fieldName = RemoveAngleBracketed(fieldName);
                    // The expected shape is Entity:Field or Entity:Field:HTML. A name with no
                    // colon is treated as a field of the default entity chosen below.
                    string[] customSplit = fieldName.Split(':');
                    if (customSplit.Length >= 1)
                    {
                        string EntityName = "";
                        string FldName = "";
                        string FldName2 = "";
                        if (customSplit.Length > 1)
                        {
                            EntityName = customSplit[0];
                            FldName = customSplit[1];
                            if (customSplit.Length > 2)
                            {
                                // Only an exact, case-sensitive third part of "HTML" turns on HTML
                                // output; any other third part, and any further parts, are
                                // ignored.
                                if (customSplit[2] == "HTML")
                                {
                                    // IsHTML decides whether each getField_StringHTML call
                                    // receives a format argument from
                                    // StringDecoder.Strings.FJXR3KWvpK or null.
                                    IsHTML = true;
                                }
                            }
                        }
                        else
                        {
                            // With no colon the whole name becomes FldName and the entity is the
                            // fixed string returned here, so a bare name resolves as though it
                            // carried that prefix.
                            EntityName = StringDecoder.Strings.FJXR3KWvpK(92630);
                            FldName = customSplit[0];
                        }
                        // Normalises the entity: "_Name" is removed and "_Field" is replaced, so
                        // "Abc_Name" and "Abc" select the same branch below.
                        EntityName = EntityName.Replace("_Name", "").Replace("_Field", StringDecoder.Strings.FJXR3KWvpK(92662));
                        // FldName2 is the retry spelling. It matches the raw field part except
                        // that "_Name" is replaced rather than removed, and "_Field" is left as
                        // written. It is used only when the lookup with FldName throws.
                        FldName2 = FldName.Replace("_Name", StringDecoder.Strings.FJXR3KWvpK(92674));
                        // The primary spelling has "_Name" stripped and "_Field" replaced, so
                        // "Abc_Name" becomes "Abc".
                        FldName = FldName.Replace("_Name", "").Replace("_Field", StringDecoder.Strings.FJXR3KWvpK(92694));

                        //Work out the entity
                        if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92700)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92708)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92730)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92752)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92774)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92818))
                        {
                            // Branch for pContact. If pContact is null nothing is assigned and
                            // control reaches the final return false.
                            if (pContact != null)
                            {
                                try
                                {
                                    // If FindContactField or the read throws, the catch retries
                                    // with FldName2. An exception there escapes to the outer
                                    // catch, which yields an empty result.
                                    ContactFieldDescriptor cnf = FindContactField(FldName);
                                    // Returns as soon as a value is read, even a null or empty
                                    // one, so an empty contact field still counts as handled.
                                    resultString = actContext.Contacts.getField_StringHTML(pContact, cnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93656) : null);

                                    return true;
                                }
                                catch
                                {
                                    // The second attempt uses the alternate spelling and reads the
                                    // descriptor exactly as the try block does.
                                    ContactFieldDescriptor cnf = FindContactField(FldName2);
                                    resultString = actContext.Contacts.getField_StringHTML(pContact, cnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93682) : null);

                                    return true;
                                }
                            }
                        }
                        else if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92838)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92994)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93012))
                        {
                            // Same two-step lookup as the pContact branch, applied to sContact.
                            if (sContact != null)
                            {
                                try
                                {
                                    ContactFieldDescriptor cnf = FindContactField(FldName);
                                    resultString = actContext.Contacts.getField_StringHTML(sContact, cnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93708) : null);

                                    return true;
                                }
                                catch
                                {
                                    ContactFieldDescriptor cnf = FindContactField(FldName2);
                                    resultString = actContext.Contacts.getField_StringHTML(sContact, cnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93734) : null);

                                    return true;
                                }
                            }
                        }
                        else if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92864)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93030)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93048))
                        {
                            // Company fields use FindCompanyField and actContext.Companies with
                            // the same FldName-then-FldName2 retry.
                            if (pComp != null)
                            {
                                try
                                {
                                    CompanyFieldDescriptor cnf = FindCompanyField(FldName);
                                    resultString = actContext.Companies.getField_StringHTML(pComp, cnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93760) : null);

                                    return true;
                                }
                                catch
                                {
                                    CompanyFieldDescriptor cnf = FindCompanyField(FldName2);
                                    resultString = actContext.Companies.getField_StringHTML(pComp, cnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93786) : null);

                                    return true;
                                }
                            }
                        }
                        else if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92796)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93102)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93116))
                        {
                            // Group fields follow the same pattern through FindGroupField and
                            // actContext.Groups.
                            if (grp != null)
                            {
                                try
                                {
                                    GroupFieldDescriptor Grpnf = FindGroupField(FldName);
                                    resultString = actContext.Groups.getField_StringHTML(grp, Grpnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93812) : null);
                                    return true;
                                }
                                catch
                                {
                                    GroupFieldDescriptor Grpnf = FindGroupField(FldName2);
                                    resultString = actContext.Groups.getField_StringHTML(grp, Grpnf, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93838) : null);
                                    return true;
                                }
                            }
                        }
                        else if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92890)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(92916)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93130))
                        {
                            if (opp != null)
                            {
                                try
                                {
                                    // Unlike the other entities, a null descriptor here is not
                                    // retried: the block is left without returning and the method
                                    // ends with false. Only an exception triggers the FldName2
                                    // lookup in the catch.
                                    MutableEntityFieldDescriptor mtef = FindOpportunityField(FldName);

                                    if (mtef != null)
                                    {
                                        // Currency is tested first, so a currency field whose
                                        // display name is Total still shows its stored amount.
                                        if (mtef.ACTFieldType == FieldDataType.Currency)
                                        {
                                            // getField_Decimal reads the raw stored amount, so
                                            // FormatAmount alone controls how it is displayed.
                                            resultString = FormatAmount(actContext.Opportunities.getField_Decimal(opp, mtef));
                                        }
                                        else if (mtef.DisplayName == "Total")
                                        {
                                            // A non-currency field displayed as Total shows the
                                            // caller's productsSub instead of the value stored on
                                            // the opportunity.
                                            resultString = FormatAmount(productsSub);
                                        }
                                        else
                                        {
                                            // All other opportunity fields are read as text, with
                                            // the HTML format argument passed only when IsHTML is
                                            // set.
                                            resultString = actContext.Opportunities.getField_StringHTML(opp, mtef, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93878) : null);
                                        }
                                        return true;
                                    }
                                }
                                catch
                                {
                                    // The fallback repeats the same three-way choice using the
                                    // alternate spelling.
                                    MutableEntityFieldDescriptor mtef = FindOpportunityField(FldName2);

                                    if (mtef != null)
                                    {
                                        if (mtef.ACTFieldType == FieldDataType.Currency)
                                        {
                                            resultString = FormatAmount(actContext.Opportunities.getField_Decimal(opp, mtef));
                                        }
                                        else if (mtef.DisplayName == "Total")
                                        {
                                            resultString = FormatAmount(productsSub);
                                        }
                                        else
                                        {
                                            resultString = actContext.Opportunities.getField_StringHTML(opp, mtef, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(93918) : null);
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                        else if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92942)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93066)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93084)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93164)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93266)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93302)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93340)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93380)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93412))
                        {
                            // Product branch; if prod is null the method ends with false.
                            if (prod != null)
                            {
                                // Derives the product field name again from the whole cleaned
                                // fieldName after three substring replacements, rather than
                                // reusing FldName, so product field spellings can differ from the
                                // normalised ones above.
                                string customSplit2 = fieldName.Replace(StringDecoder.Strings.FJXR3KWvpK(93944), StringDecoder.Strings.FJXR3KWvpK(93952)).Replace(StringDecoder.Strings.FJXR3KWvpK(93958), "").Replace(StringDecoder.Strings.FJXR3KWvpK(93964), StringDecoder.Strings.FJXR3KWvpK(93972));
                                string[] customSplit3 = customSplit2.Split(':');
                                // Takes the second colon-separated part. If the rewritten name has
                                // no colon, the index throws and the outer catch returns true with
                                // an empty string.
                                FldName = customSplit3[1];

                                string FldName5 = FldName;
                                if (FldName5 == StringDecoder.Strings.FJXR3KWvpK(93978))
                                {
                                    // The name is read straight from the product object, with no
                                    // descriptor lookup.
                                    resultString = prod.Name;

                                    return true;
                                }
                                else if (FldName5 == StringDecoder.Strings.FJXR3KWvpK(93990))
                                {
                                    string str = prod.Quantity.ToString();
                                    // Trailing zeros are trimmed only when the text contains a
                                    // period. "2.500" becomes "2.5", and "3.000" becomes "3." and
                                    // then "3". Text without a period, such as "10", is left alone
                                    // so its zeros survive.
                                    if (!String.IsNullOrWhiteSpace(str) && str.Contains('.'))
                                    {
                                        str = str.TrimEnd('0');

                                        if (str.EndsWith("."))
                                        {
                                            str = str.TrimEnd('.');
                                        }
                                    }

                                    resultString = str;

                                    return true;
                                }
                                else
                                {
                                    // Any other product field goes through the product field
                                    // descriptor. If that returns null, the branch falls through
                                    // to return false.
                                    var cnf2 = actContext.Opportunities.getProductFieldDescriptor(FldName);

                                    if (cnf2 != null)
                                    {
                                        if (cnf2.ACTFieldType == FieldDataType.Currency)
                                        {
                                            // Currency values are read as decimals so FormatAmount
                                            // gives them the same display as the other amounts in
                                            // this method.
                                            var val = actContext.Opportunities.getProductField_Decimal(prod, cnf2);

                                            resultString = FormatAmount(val);
                                        }
                                        else
                                        {
                                            // Non-currency product fields are read as text, with
                                            // the HTML format argument only when IsHTML is set.
                                            var val = actContext.Opportunities.getProductField_StringHTML(prod, cnf2, IsHTML ? StringDecoder.Strings.FJXR3KWvpK(94016) : null);
                                            resultString = val;
                                        }

                                        return true;
                                    }
                                }
                            }
                        }
                        else if (EntityName == StringDecoder.Strings.FJXR3KWvpK(92968)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93198)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93232)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93444)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93476)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93508)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93538)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93568)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93598)
                            || EntityName == StringDecoder.Strings.FJXR3KWvpK(93628))
                        {
                            // Fields in this last group are calculated rather than read from one
                            // record, and most of them do not read prod. Every handled name
                            // returns true, even when resultString stays null.
                            if (FldName == StringDecoder.Strings.FJXR3KWvpK(94284)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94312)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94536)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94562))
                            {
                                // The caller's sku argument is passed back unchanged, null
                                // included.
                                resultString = sku;

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94196))
                            {
                                // Only whether the discount is zero matters here: any nonzero
                                // total discount shows a single "-", and zero gives an empty
                                // string.
                                var discount = actContext.Opportunities.TotalDiscount(opp);
                                if (discount != decimal.Zero)
                                {
                                    resultString = "-";
                                }
                                else
                                {
                                    resultString = "";
                                }

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94226))
                            {
                                // Shows the formatted discount amount, or an empty string when the
                                // total discount is zero, so a zero discount never prints as an
                                // amount.
                                var prodDiscountAmt = actContext.Opportunities.TotalDiscount(opp);
                                if (prodDiscountAmt != decimal.Zero)
                                {
                                    resultString = FormatAmount(prodDiscountAmt);
                                }
                                else
                                {
                                    resultString = "";
                                }

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94640))
                            {
                                if (prod != null)
                                {
                                    // An item numbered GST, in any letter case, shows its stored
                                    // Total. Every other line shows DiscountPrice × Quantity, for
                                    // example 12.50 × 4 = 50.00. A null prod leaves resultString
                                    // null but still returns true.
                                    if (!string.IsNullOrWhiteSpace(prod.ItemNumber) && prod.ItemNumber.ToUpper() == "GST")
                                    {
                                        resultString = FormatAmount(prod.Total);
                                    }
                                    else
                                    {
                                        resultString = FormatAmount(prod.DiscountPrice * prod.Quantity);
                                    }
                                }

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94340)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94368)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94396)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94424)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94452)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94674)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94692))
                            {
                                // Zero-pads to at least three digits: 7 gives "007", 42 gives
                                // "042", and 1234 stays "1234".
                                resultString = lineNumber.ToString("000");

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94728)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94738))
                            {
                                // Tax on the subtotal plus GetOpportunityAmount. With productsSub
                                // 100, an opportunity amount of 0 and a taxRate of 10 in decimal
                                // arithmetic, this is 100 × 0.10 = 10. A zero rate or a null opp
                                // leaves the result null.
                                if (opp != null && taxRate != 0)
                                {
                                    resultString = FormatAmount((productsSub + GetOpportunityAmount(opp)) * (taxRate / 100));
                                }

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94748))
                            {
                                // Uses the same calculation as the branch above, reached by a
                                // different field name.
                                if (opp != null && taxRate != 0)
                                {
                                    resultString = FormatAmount((productsSub + GetOpportunityAmount(opp)) * (taxRate / 100));
                                }

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94710)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94868)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94888))
                            {
                                // Builds a label from taxType, the rate and two fixed strings from
                                // StringDecoder.Strings.FJXR3KWvpK. With a zero rate the label
                                // stays null.
                                if (taxRate != 0)
                                {
                                    resultString = taxType + StringDecoder.Strings.FJXR3KWvpK(95644) + taxRate.ToString() + StringDecoder.Strings.FJXR3KWvpK(95652);
                                }

                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94908))
                            {
                                // Culture-dependent short date of the current day on the machine
                                // running the merge.
                                resultString = DateTime.Today.ToShortDateString();
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94772)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94796))
                            {
                                // The custom pattern gives a four-digit year followed by a
                                // two-digit month and day joined by hyphens, whatever the current
                                // culture.
                                resultString = DateTime.Today.ToString("yyyy-MM-dd");
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94820)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94844))
                            {
                                if (opp != null)
                                {
                                    // Uses the opportunity's stored ProductTotal, not productsSub,
                                    // plus GetOpportunityAmount.
                                    resultString = FormatAmount(opp.ProductTotal + GetOpportunityAmount(opp));
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94922)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94960))
                            {
                                if (opp != null)
                                {
                                    // Same sum, but built from the caller's productsSub, so it
                                    // reflects the products passed to this merge.
                                    resultString = FormatAmount(productsSub + GetOpportunityAmount(opp));
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94588)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94614))
                            {
                                if (opp != null)
                                {
                                    // Adds tax to the subtotal: (productsSub + opportunity amount)
                                    // × (100 + rate) / 100. With 100, 0 and a rate of 10 in
                                    // decimal arithmetic this gives 110; a zero rate gives the
                                    // untaxed sum.
                                    resultString = FormatAmount((productsSub + GetOpportunityAmount(opp)) * ((100 + taxRate) / 100));
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(95074)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(95114))
                            {
                                if (opp != null)
                                {
                                    // Uses the same formula as the branch above under other field
                                    // names.
                                    resultString = FormatAmount((productsSub + GetOpportunityAmount(opp)) * ((100 + taxRate) / 100));
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94480)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(94508))
                            {
                                if (opp != null)
                                {
                                    // Treats the stored total as tax-inclusive and extracts the
                                    // tax: total − total / (1 + rate/100). For a total of 110 at a
                                    // rate of 10, 110 / 1.1 = 100, so the result is 10.
                                    decimal total = opp.ProductTotal + GetOpportunityAmount(opp);
                                    decimal minusGSTTotal = total / (1 + taxRate / 100);
                                    resultString = FormatAmount(total - minusGSTTotal);
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(95154)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(95196))
                            {
                                if (opp != null)
                                {
                                    // Same extraction, but starting from productsSub plus the
                                    // opportunity amount instead of ProductTotal.
                                    decimal broductstotal = productsSub + GetOpportunityAmount(opp);
                                    decimal broductsMinusGSTTotal =
                                        broductstotal / (1 + taxRate / 100);
                                    resultString = FormatAmount(broductstotal - broductsMinusGSTTotal);
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(94998)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(95036))
                            {
                                if (opp != null)
                                {
                                    // Returns the tax-exclusive part of the stored total: 110 at a
                                    // rate of 10 gives 100.
                                    decimal optotal = opp.ProductTotal + GetOpportunityAmount(opp);
                                    decimal opMinusGSTTotal = optotal / (1 + taxRate / 100);
                                    resultString = FormatAmount(opMinusGSTTotal);
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(95322)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(95374))
                            {
                                if (opp != null)
                                {
                                    // Tax-exclusive part computed from productsSub plus the
                                    // opportunity amount; 110 at a rate of 10 again gives 100.
                                    decimal optotalu = productsSub + GetOpportunityAmount(opp);
                                    decimal opMinusGSTTotalv = optotalu / (1 + taxRate / 100);
                                    resultString = FormatAmount(opMinusGSTTotalv);
                                }
                                return true;
                            }
                            else if (FldName == StringDecoder.Strings.FJXR3KWvpK(95238)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(95280)
                                || FldName == StringDecoder.Strings.FJXR3KWvpK(95470))
                            {
                                if (prod != null)
                                {
                                    // Starts from the plain product name. Prefix and suffix fields
                                    // only change it when the suffix descriptor below exists.
                                    resultString = prod.Name;
                                    try
                                    {
                                        // If this lookup returns null, the try block ends without
                                        // returning and the method reaches the final return false
                                        // with resultString still holding the name.
                                        var appendFld = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(95686));

                                        if (appendFld != null)
                                        {
                                            CustomEntityFieldDescriptor prefixFld = null;
                                            // A failed prefix lookup is swallowed, so the name can
                                            // still get its suffix without a prefix.
                                            try
                                            {
                                                prefixFld = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.FJXR3KWvpK(95712));
                                            }
                                            catch
                                            {
                                            }

                                            string prefixText = prefixFld != null ? actContext.Opportunities.getProductField_String(prod, prefixFld, (string)null) : null;
                                            if (!string.IsNullOrWhiteSpace(prefixText))
                                            {
                                                // A non-blank prefix is combined with the name
                                                // through the format string from
                                                // StringDecoder.Strings.FJXR3KWvpK, with the prefix
                                                // as argument 0 and the name as argument 1.
                                                resultString = string.Format(StringDecoder.Strings.FJXR3KWvpK(95722), prefixText, resultString);
                                            }

                                            string appendText = actContext.Opportunities.getProductField_String(prod, appendFld, (string)null);
                                            // The suffix gets a separator only when text already
                                            // comes before it, so a result with an empty name does
                                            // not start with a separator.
                                            if (!string.IsNullOrEmpty(appendText))
                                            {
                                                if (!string.IsNullOrEmpty(resultString))
                                                {
                                                    resultString = resultString + StringDecoder.Strings.FJXR3KWvpK(95768);
                                                }
                                                resultString = resultString + appendText;
                                            }

                                            return true;
                                        }
                                    }
                                    catch
                                    {
                                        // Any failure while building the prefix or suffix falls
                                        // back to the plain product name, which still counts as
                                        // handled.
                                        resultString = prod.Name;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions from any branch, including the Find…Field helpers and the actContext
                // reads, end here. The field is reported as handled but blank, so the merge shows
                // nothing for it rather than failing.
                resultString = "";
                return true;
            }
            finally
            {
                // Runs after every return, including those inside the try. Because resultString is
                // an out parameter, the replacement below changes what the caller receives. Null,
                // empty and whitespace-only results are left as they are.
                if (!string.IsNullOrWhiteSpace(resultString))
                {
                    resultString = resultString.Replace(StringDecoder.Strings.FJXR3KWvpK(95780), StringDecoder.Strings.FJXR3KWvpK(95786));
                }
            }

            // Reached when the name is blank, the entity or field is not recognised, the needed
            // record is null, or a descriptor lookup returned null without throwing.
            return false;
        }
    }
}
