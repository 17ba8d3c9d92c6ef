/*
 * Computes the next value for a numbered field on Act framework opportunity, contact, company and
 * group records, and the next letter-based revision code. Each nextSequentialNumber overload
 * queries records through af.Lookups, sorted descending on the field, reads each value through the
 * matching ActClass helper and strips the prefix. It keeps one more than the highest parseable
 * number that is not below the initial number, then pads it and adds the prefix. The opportunity
 * and contact setNextSequentialNumber methods call their overload, then write and save the value
 * on one record. NextRevision works alone on a string, using the AlphaNumeric table.
 */
using System;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.Lookups;
using Act.Framework.Groups;
using System.Windows.Forms;
using Act.Framework.Opportunities;
using Act.Framework.Companies;

namespace IxviVex
{
    public class ActClass_Numbering
    {
        /// <summary>
        /// Supplies the getField_String helpers that every overload uses to read the numbered field
        /// from each record it finds.
        /// </summary>
        private ActClass2 ActClass;
        /// <summary>
        /// Framework session whose Lookups run every record query in the numbering overloads.
        /// </summary>
        private Act.Framework.ActFramework af;
        private Act.UI.ActApplication ActApplication;
        /// <summary>
        /// Successor table for NextRevision: the character after a given one is the next entry
        /// here, so 'B' follows 'A' and '0' follows '9'.
        /// </summary>
        private string AlphaNumeric = "ABCDEFGHIJKLMNOPQRSTUVWXYZ01234567890";

        /// <summary>
        /// Returns prefix plus padded number without saving anything, so two calls made before
        /// either value is stored can return the same number.
        /// </summary>
        public string nextSequentialNumber(MutableEntityFieldDescriptor _OpportunityField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            // Fallback result when no record yields a usable number, e.g. initial 1, length 5, pad
            // '0' gives "00001"; PadLeft never shortens longer numbers.
            string NextOppNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);
            if (_OpportunityField == null) {
                throw new Exception("Opportunity Field " + _OpportunityField.DisplayName + " not found.");
            }

            // The result does not depend on this descending order, because the loop below checks
            // every record and keeps the highest number itself.
            Act.Shared.Collections.SortCriteria[] sortBySysNumber = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(_OpportunityField, System.ComponentModel.ListSortDirection.Descending) };
            Act.Framework.Opportunities.OpportunityList oppList;
            // With a prefix, only records whose field contains the prefix are fetched; without
            // one, the lookup runs on ValueEnum.Max and otLargerEqual instead.
            if (_Prefix != string.Empty)
            {
                oppList = af.Lookups.LookupOpportunitiesReplace(_Prefix, OperatorEnum.otContains, _OpportunityField).GetOpportunities(sortBySysNumber);
            }
            else
            {
                oppList = af.Lookups.LookupOpportunitiesReplace(ValueEnum.Max, OperatorEnum.otLargerEqual, _OpportunityField).GetOpportunities(sortBySysNumber);
            }
            bool found = oppList.Count > 0;

            if (found)
            {
                // Starting highest at the initial number means stored numbers below it are
                // ignored, so the result is never less than _InitialNumber.
                int num = _InitialNumber;
                int highest = _InitialNumber;
                foreach (Act.Framework.Opportunities.Opportunity _opp in oppList)
                {
                    string OppIDNo = ActClass.Opportunities.getField_String(_opp, _OpportunityField);
                    // Cuts exactly _Prefix.Length characters off the front, so the number must
                    // follow the prefix directly for the rest to parse.
                    if (_Prefix != string.Empty)
                        OppIDNo = OppIDNo.Substring(_Prefix.Length);
                    // Values whose remainder is not an integer, such as "OPP-12A" with prefix
                    // "OPP-", fail here and are skipped.
                    bool result = Int32.TryParse(OppIDNo, out num);
                    if (result)
                    {
                        // Uses >=, so a record equal to the initial number still counts: initial 1
                        // with a stored "0001" gives "0002".
                        if (num >= highest)
                        {
                            highest = num;
                            int tmpNum = (num + 1);
                            NextOppNumber = tmpNum.ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }
            }
            // Example: prefix "OPP-", length 4, pad '0', stored "OPP-0007" and "OPP-0012", initial
            // 1, gives "OPP-0013".
            NextOppNumber = _Prefix + NextOppNumber;
            return NextOppNumber;
        }

        /// <summary>
        /// Computes the next opportunity number, stores it in the field and saves the record with
        /// Update, returning the value written.
        /// </summary>
        public string setNextSequentialNumber(Opportunity _Opportunity, MutableEntityFieldDescriptor _OpportunityField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            string NextOppNumber;
            // Without both a record and a field, no lookup or save happens and an empty string is
            // returned.
            if ((_Opportunity != null) && (_OpportunityField != null))
            {
                NextOppNumber = nextSequentialNumber(_OpportunityField, _Prefix, _PadChar, _ValueLength, _InitialNumber);
                _OpportunityField.SetValue(_Opportunity, NextOppNumber);
                // Update persists the new field value; setting it through SetValue alone does not
                // save the opportunity.
                _Opportunity.Update();
            }
            else
            {
                NextOppNumber = string.Empty;
            }
            return NextOppNumber;
        }

        // Contacts
        public string nextSequentialNumber(ContactFieldDescriptor _ContactField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            // Same search-and-increment rule as the opportunity overload, applied to contacts
            // through ActClass.Contacts.
            string NextContactNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);
            if (true)
            {
                if (_ContactField == null)
                {
                    throw new Exception("Contact Field '" + _ContactField.DisplayName + "' not found.");
                }
                Act.Shared.Collections.SortCriteria[] sortBySysNumber = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(_ContactField, System.ComponentModel.ListSortDirection.Descending) };
                Act.Framework.Contacts.ContactList contactList;
                // The branches are in the reverse order from the opportunity overload but pick the
                // same way: Max lookup without a prefix, contains lookup with one.
                if (_Prefix == string.Empty)
                {
                    contactList = af.Lookups.LookupContactsReplace(ValueEnum.Max, OperatorEnum.otLargerEqual, _ContactField, true, true).GetContacts(sortBySysNumber);
                }
                else
                {
                    contactList = af.Lookups.LookupContactsReplace(_Prefix, OperatorEnum.otContains, _ContactField, true, true).GetContacts(sortBySysNumber);
                }
                bool found = contactList.Count > 0;

                if (found)
                {
                    int num = _InitialNumber;
                    int highest = _InitialNumber;
                    foreach (Act.Framework.Contacts.Contact _contact in contactList)
                    {
                        string ContactIDNo = ActClass.Contacts.getField_String(_contact, _ContactField);
                        if (_Prefix != string.Empty)
                            ContactIDNo = ContactIDNo.Substring(_Prefix.Length);
                        // Same rule as for opportunities: only remainders that parse as integers
                        // at or above the initial number move the result.
                        bool result = int.TryParse(ContactIDNo, out num);
                        if (result)
                        {
                            if (num >= highest)
                            {
                                highest = num;
                                int tmpNum = (num + 1);
                                NextContactNumber = tmpNum.ToString().PadLeft(_ValueLength, _PadChar);
                            }
                        }
                    }
                }
            }
            NextContactNumber = _Prefix + NextContactNumber;
            return NextContactNumber;
        }

        /// <summary>
        /// Contact counterpart of the opportunity setter: it stores the computed number in the
        /// field, saves with Update, and returns an empty string when either argument is null.
        /// </summary>
        public string setNextSequentialNumber(Contact _Contact, ContactFieldDescriptor _ContactField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            string NextContactNumber;
            if ((_Contact != null) && (_ContactField != null))
            {
                NextContactNumber = nextSequentialNumber(_ContactField, _Prefix, _PadChar, _ValueLength, _InitialNumber);
                _ContactField.SetValue(_Contact, NextContactNumber);
                _Contact.Update();
            }
            else
            {
                NextContactNumber = string.Empty;
            }
            return NextContactNumber;
        }

        //Companies

        public string nextSequentialNumber(CompanyFieldDescriptor _CompanyField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            // Company version of the same search-and-increment rule, reading values through
            // ActClass.Companies.
            string NextCompanyNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);
            if (true)
            {
                if (_CompanyField == null)
                {
                    throw new Exception("Company Field '" + _CompanyField.DisplayName + "' not found.");
                }
                Act.Shared.Collections.SortCriteria[] sortBySysNumber = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(_CompanyField, System.ComponentModel.ListSortDirection.Descending) };
                Act.Framework.Companies.CompanyList companies;
                if (_Prefix != string.Empty)
                {
                    companies = af.Lookups.LookupCompaniesReplace(_Prefix, OperatorEnum.otContains, _CompanyField).GetCompanies(sortBySysNumber);
                }
                else
                {
                    companies = af.Lookups.LookupCompaniesReplace(ValueEnum.Max, OperatorEnum.otLargerEqual, _CompanyField).GetCompanies(sortBySysNumber);
                }
                bool found = companies.Count > 0;

                if (found)
                {
                    int num = _InitialNumber;
                    int highest = _InitialNumber;
                    foreach (Act.Framework.Companies.Company _company in companies)
                    {
                        // The prefix strip and integer parse below treat company values just as
                        // opportunity values.
                        string CompanyIDNo = ActClass.Companies.getField_String(_company, _CompanyField);
                        if (_Prefix != string.Empty)
                            CompanyIDNo = CompanyIDNo.Substring(_Prefix.Length);
                        bool result = int.TryParse(CompanyIDNo, out num);
                        if (result)
                        {
                            if (num >= highest)
                            {
                                highest = num;
                                int tmpNum = (num + 1);
                                NextCompanyNumber = tmpNum.ToString().PadLeft(_ValueLength, _PadChar);
                            }
                        }
                    }
                }
            }
            NextCompanyNumber = _Prefix + NextCompanyNumber;
            return NextCompanyNumber;
        }

        //Groups

        public string nextSequentialNumber(GroupFieldDescriptor _GroupField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            // Group version of the same search-and-increment rule, reading values through
            // ActClass.Groups.
            string NextGroupNumber = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);
            if (true)
            {
                if (_GroupField == null)
                {
                    throw new Exception("Group Field '" + _GroupField.DisplayName + "' not found.");
                }
                Act.Shared.Collections.SortCriteria[] sortBySysNumber = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(_GroupField, System.ComponentModel.ListSortDirection.Descending) };
                Act.Framework.Groups.GroupList groups;
                if (_Prefix != string.Empty)
                {
                    groups = af.Lookups.LookupGroupsReplace(_Prefix, OperatorEnum.otContains, _GroupField).GetGroups(sortBySysNumber);
                }
                else
                {
                    groups = af.Lookups.LookupGroupsReplace(ValueEnum.Max, OperatorEnum.otLargerEqual, _GroupField).GetGroups(sortBySysNumber);
                }
                bool found = groups.Count > 0;

                if (found)
                {
                    int num = _InitialNumber;
                    int highest = _InitialNumber;
                    foreach (Act.Framework.Groups.Group _group in groups)
                    {
                        // A group whose stripped value does not parse is skipped, so the previous
                        // result or the padded initial number stands.
                        string GroupIDNo = ActClass.Groups.getField_String(_group, _GroupField);
                        if (_Prefix != string.Empty)
                            GroupIDNo = GroupIDNo.Substring(_Prefix.Length);
                        bool result = int.TryParse(GroupIDNo, out num);
                        if (result)
                        {
                            if (num >= highest)
                            {
                                highest = num;
                                int tmpNum = (num + 1);
                                NextGroupNumber = tmpNum.ToString().PadLeft(_ValueLength, _PadChar);
                            }
                        }
                    }
                }
            }
            NextGroupNumber = _Prefix + NextGroupNumber;
            return NextGroupNumber;
        }

        /// <summary>
        /// Steps a revision string from its rightmost character, carrying left past each 'Z', e.g.
        /// "AB" gives "AC" and "AZ" gives "BA".
        /// </summary>
        public string NextRevision(string CURRENTREV)
        {
            bool wasEmpty = string.IsNullOrEmpty(CURRENTREV);
            string retVal;
            if (wasEmpty)
            {
                // A null or empty current revision starts the sequence at "A".
                retVal = "A";
            }
            else
            {
                string nextRevision = "";
                bool carry = true;
                // Walks from the last character to the first, building the result from the right;
                // carry starts true so the rightmost character is always incremented.
                int i = CURRENTREV.Length - 1;
                while (i >= 0)
                {
                    // A 'Z' reached by the carry becomes 'A' and the carry keeps going to the left, so "AZ" gives "BA".
                    if (carry && CURRENTREV[i] == 'Z')
                    {
                        nextRevision = "A" + nextRevision;
                        // When the leftmost character is also a 'Z', one more "A" is added in
                        // front of the result, so "Z" gives "AA" and "ZZ" gives "AAA".
                        if (i == 0){
                            nextRevision = "A" + nextRevision;
                        }
                    }
                    else if (carry)
                    {
                        // Replaces the character with its successor in AlphaNumeric and ends the
                        // carry; a character missing from the table has index -1, so it becomes
                        // the first entry, 'A'.
                        nextRevision = AlphaNumeric[AlphaNumeric.IndexOf(CURRENTREV[i]) + 1] + nextRevision;
                        carry = false;
                    }
                    else
                    {
                        // Once the carry has stopped, the remaining characters to the left are
                        // copied unchanged.
                        nextRevision = CURRENTREV[i] + nextRevision;
                    }
                    i--;
                }
                retVal = nextRevision;
            }

            return retVal;
        }
    }
}
