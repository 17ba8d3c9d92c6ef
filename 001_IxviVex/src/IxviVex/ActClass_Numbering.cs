/*
 * Produces the next value for a numbered text field on opportunities, contacts, companies or
 * groups, and the next letter revision for a revision string. Each nextSequentialNumber overload
 * looks up records whose field starts with the prefix, or any record with a value when the prefix
 * is empty. It parses the part after the prefix and returns one more than the highest number
 * found, padded and prefixed. The setNextSequentialNumber overloads call the matching lookup,
 * store the result in the field and save the record. Field values are read through the
 * Opportunities, Contacts, Companies and Groups members of the ActClass2 passed to the
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
using System.Net.Mail;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.CSharp;
using Act.Framework.Opportunities;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;

using Act.Shared;
using Act.Shared.Collections;
using Act.Framework;


using Act.Shared.Utilities;

using Act.UI;
using Act.UI.Core;
using System.Diagnostics.CodeAnalysis;

namespace IxviVex
{
    public class ActClass_Numbering
    {
        private ActClass2 ACTCLASS; 

        private ActFramework actFramework;
        private ActApplication actApplication;

        /// <summary>
        /// Ordered character sequence loaded from resources in the constructor. NextRevision
        /// replaces a character with the one that follows it here, so the order of this sequence
        /// defines the revision order.
        /// </summary>
        private string strAlpha;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActClass_Numbering(ActClass2 _ActClass2)
        {
            strAlpha = IxviVex.Resource1.ActClass_Numbering_strAlpha;
            ACTCLASS = _ActClass2;

            actFramework = ACTCLASS.Framework;
            actApplication = ACTCLASS.actapp;
        }


        // Generates sequential number where prefix is first part, then value with total length of _ValueLength starting with _InitialNumber
        // ex_ nextSequentialNumber(Opportunities.PONumberField, "PO_", "0"c, 3, 1) may return "PO_001"
        [MethodImpl(MethodImplOptions.NoInlining)] public string nextSequentialNumber(MutableEntityFieldDescriptor _OpportunityField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            // Default result, used when the lookup finds no record or no parsed number reaches
            // _InitialNumber. PadLeft only widens and never trims: 1234 with length 3 stays
            // "1234".
            string strNextNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            // A null field is rejected with an exception before the lookup is built.
            // setNextSequentialNumber checks for null first and so never reaches this throw.
            if (_OpportunityField == null) {
                throw new Exception("Opportunity field " + _OpportunityField?.DisplayName + " not found.");
            }

            // Descending order on the field only affects iteration order. The loop below compares
            // every record, so the result does not depend on this sort.
            SortCriteria[] oScField = {
				new SortCriteria(_OpportunityField, ListSortDirection.Descending)
			};
            OpportunityList oOpportunities;
            // With a prefix, only records whose field starts with it are fetched, which lets the
            // Substring below cut it off. With an empty prefix, every record with a non-null value
            // is fetched.
            if (!(_Prefix == string.Empty))
            {
                oOpportunities = (OpportunityList)actFramework.Lookups.LookupOpportunitiesReplace(_Prefix, OperatorEnum.StartsWith, _OpportunityField).GetOpportunities(oScField);
            }
            else
            {
                oOpportunities = (OpportunityList)actFramework.Lookups.LookupOpportunitiesReplace(ValueEnum.NotNull, OperatorEnum.IsNot, _OpportunityField).GetOpportunities(oScField);
            }
            
            // Every record whose number part parses is checked and the highest number counts,
            // whatever its padded width. For example, with "PO_041" highest, prefix "PO_", pad '0',
            // length 3 and initial 1, the result is "PO_042".
            if (oOpportunities.Count > 0)
            {
                int intCurrNumber = _InitialNumber;
                // Starting the running highest at _InitialNumber ignores smaller stored numbers:
                // with initial 1, a lone "PO_000" still yields "PO_001". Because the test below is
                // >=, a stored "PO_001" yields "PO_002".
                int intHighest = _InitialNumber;
                foreach (Opportunity oOpportunity in oOpportunities)
                {
                    string strLastNumber = ACTCLASS.Opportunities.getField_String(oOpportunity, _OpportunityField);
                    // This matches the lookup branch above, so Substring only runs on values
                    // fetched by the StartsWith lookup.
                    if (_Prefix != string.Empty)
                    {
                        strLastNumber = strLastNumber.Substring(_Prefix.Length);
                    }

                    // Remainders that are not whole numbers are skipped without error; for
                    // example, "PO_A7" leaves "A7", which does not parse.
                    if (int.TryParse(strLastNumber, out intCurrNumber))
                    {
                        if (intCurrNumber >= intHighest)
                        {
                            intHighest = intCurrNumber;
                            strNextNumber = (intCurrNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }

            }

            // The prefix is added only here, so padding applies to the number part alone.
            strNextNumber = _Prefix + strNextNumber;
            return strNextNumber;
        }


        /// <summary>
        /// Computes the next opportunity number, writes it into the field and calls Update on the
        /// opportunity, then returns the stored text. A null opportunity or field returns an empty
        /// string and changes nothing, instead of reaching the exception in nextSequentialNumber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string setNextSequentialNumber(Opportunity _Opportunity, MutableEntityFieldDescriptor _OpportunityField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            if (_Opportunity != null && _OpportunityField != null) {
                string strNextNumber = nextSequentialNumber(_OpportunityField, _Prefix, _PadChar, _ValueLength, _InitialNumber);
                _OpportunityField.SetValue(_Opportunity, strNextNumber);
                _Opportunity.Update();

                return strNextNumber;
            }
            else return string.Empty;
        }


        /// <summary>
        /// Contact variant of the opportunity algorithm above: same default, prefix stripping,
        /// &gt;= comparison and padding, with values read through ACTCLASS.Contacts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string nextSequentialNumber(ContactFieldDescriptor _ContactField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            string strNextNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            if (_ContactField == null)
            {
                throw new Exception("Contact field " + _ContactField?.DisplayName + " not found.");
            }

            SortCriteria[] oScField =
			        {
				        new SortCriteria(_ContactField, ListSortDirection.Descending)
			        };
            ContactList oContacts;
            if (!(_Prefix == string.Empty))
            {
                oContacts = (ContactList)actFramework.Lookups.LookupContactsReplace(_Prefix, OperatorEnum.StartsWith, _ContactField, true, true).GetContacts(oScField);
            }
            else
            {
                oContacts = (ContactList)actFramework.Lookups.LookupContactsReplace(ValueEnum.NotNull, OperatorEnum.IsNot, _ContactField, true, true).GetContacts(oScField);
            }

            if (oContacts.Count > 0)
            {
                int intCurrNumber = _InitialNumber;
                int intHighest = _InitialNumber;
                foreach (Contact oContact in oContacts)
                {
                    string strLastNumber = ACTCLASS.Contacts.getField_String(oContact, _ContactField);
                    if (_Prefix != string.Empty)
                    {
                        strLastNumber = strLastNumber.Substring(_Prefix.Length);
                    }

                    if (int.TryParse(strLastNumber, out intCurrNumber))
                    {
                        if (intCurrNumber >= intHighest)
                        {
                            intHighest = intCurrNumber;
                            strNextNumber = (intCurrNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }

            }
            strNextNumber = _Prefix + strNextNumber;
            return strNextNumber;
        }


        /// <summary>
        /// Contact counterpart of the opportunity setter. A null contact or field gives an empty
        /// string; otherwise the number is stored and the contact is updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string setNextSequentialNumber(Contact _Contact, ContactFieldDescriptor _ContactField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            if (_Contact != null && _ContactField != null)
            {
                string strNextNumber = nextSequentialNumber(_ContactField, _Prefix, _PadChar, _ValueLength, _InitialNumber);
                _ContactField.SetValue(_Contact, strNextNumber);
                _Contact.Update();
                return strNextNumber;
            }
            else return string.Empty;
        }


        /// <summary>
        /// Company variant of the same algorithm, reading values through ACTCLASS.Companies and
        /// looking records up with LookupCompaniesReplace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string nextSequentialNumber(CompanyFieldDescriptor _CompanyField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            string strNextNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            if (_CompanyField == null)
            {
                throw new Exception("Company field " + _CompanyField?.DisplayName + " not found.");
            }

            SortCriteria[] oScField =
			        {
				        new SortCriteria(_CompanyField, ListSortDirection.Descending)
			        };
            CompanyList oCompanies;
            if (!(_Prefix == string.Empty))
            {
                oCompanies = (CompanyList)actFramework.Lookups.LookupCompaniesReplace(_Prefix, OperatorEnum.StartsWith, _CompanyField).GetCompanies(oScField);
            }
            else
            {
                oCompanies = (CompanyList)actFramework.Lookups.LookupCompaniesReplace(ValueEnum.NotNull, OperatorEnum.IsNot, _CompanyField).GetCompanies(oScField);
            }

            if (oCompanies.Count > 0)
            {
                int intCurrNumber = _InitialNumber;
                int intHighest = _InitialNumber;
                foreach (Company oCompany in oCompanies)
                {
                    string strLastNumber = ACTCLASS.Companies.getField_String(oCompany, _CompanyField);
                    if (_Prefix != string.Empty)
                    {
                        strLastNumber = strLastNumber.Substring(_Prefix.Length);
                    }

                    if (int.TryParse(strLastNumber, out intCurrNumber))
                    {
                        if (intCurrNumber >= intHighest)
                        {
                            intHighest = intCurrNumber;
                            strNextNumber = (intCurrNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }

            }
            strNextNumber = _Prefix + strNextNumber;
            return strNextNumber;

        }

        /// <summary>
        /// Group variant of the same algorithm, reading values through ACTCLASS.Groups. The loop
        /// names Act.Framework.Groups.Group in full because System.Text.RegularExpressions, also
        /// imported, has its own Group type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string nextSequentialNumber(GroupFieldDescriptor _GroupField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            string strNextNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            if (_GroupField == null) {
                throw new Exception("Group field " + _GroupField?.DisplayName + " not found.");
            }

            SortCriteria[] oScField =  {
				new SortCriteria(_GroupField, ListSortDirection.Descending)
			};
            GroupList oGroups;
            if (!(_Prefix == string.Empty))
            {
                oGroups = (GroupList)actFramework.Lookups.LookupGroupsReplace(_Prefix, OperatorEnum.StartsWith, _GroupField).GetGroups(oScField);
            }
            else
            {
                oGroups = (GroupList)actFramework.Lookups.LookupGroupsReplace(ValueEnum.NotNull, OperatorEnum.IsNot, _GroupField).GetGroups(oScField);
            }

            if (oGroups.Count > 0)
            {
                int intCurrNumber = _InitialNumber;
                int intHighest = _InitialNumber;
                foreach (Act.Framework.Groups.Group oGroup in oGroups)
                {
                    string strLastNumber = ACTCLASS.Groups.getField_String(oGroup, _GroupField);
                    if (_Prefix != string.Empty)
                    {
                        strLastNumber = strLastNumber.Substring(_Prefix.Length);
                    }

                    if (int.TryParse(strLastNumber, out intCurrNumber))
                    {
                        if (intCurrNumber >= intHighest)
                        {
                            intHighest = intCurrNumber;
                            strNextNumber = (intCurrNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }

            }

            strNextNumber = _Prefix + strNextNumber;
            return strNextNumber;
        }

        /// <summary>
        /// Increments a revision string like an odometer from the right. Trailing 'Z's roll over to
        /// 'A' and pass the carry left. The first non-'Z' character met while carrying is replaced
        /// by its successor in strAlpha, and everything to its left is copied unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string NextRevision(string CURRENTREV)
        {
            // Null or empty input starts the sequence at "A".
            if (string.IsNullOrEmpty(CURRENTREV)) {
                return "A";
                }

            string p = "";
            // carry starts true, so the rightmost character is always changed.
            bool carry = true;
            for (int i = CURRENTREV.Length - 1;i >= 0;i += -1) {
                if (carry && CURRENTREV[i] == 'Z') {
                    p = "A" + p;
                    // When the carry runs off the leftmost 'Z', one more "A" is prepended. For
                    // example, "Z" gives "AA" and "ZZ" gives "AAA".
                    if (i == 0) {
                        p = "A" + p;
                        }
                    }
                    else if (carry) {
                        // IndexOf + 1 picks the next character of strAlpha. A character that is
                        // not present gives IndexOf -1, so strAlpha's first character is used.
                        // Clearing carry stops any further changes.
                        p = strAlpha[strAlpha.IndexOf(CURRENTREV[i]) + 1].ToString() + p;
                    carry = false;
                    }
                    else {
                    p = CURRENTREV[i].ToString() + p;
                    }
                }
            return p;
        }


    }

}
