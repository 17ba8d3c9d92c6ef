/*
 * Builds Merge_Records objects, each bundling at most one contact, company, group, opportunity and
 * custom sub-entity together with the record type that counts as primary. It also expands lists of
 * related records into every pairing of them. The GetRecordCombinations overloads differ by input:
 * one walks a master list and looks up each entry's related records through the Act framework, the
 * single-list overloads wrap each record alone, and the rest take one fixed record plus lists of
 * related records and return their cross product. GetPrimaryEntity reads back the record that
 * PRIMARY_TYPE names. The class keeps no static fields, and each overload returns a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Act.Framework;
using Act.Framework.MutableEntities;

namespace IxviVex
{
    /// <summary>
    /// Plain data holder for one combination: each of the five record fields holds one record or
    /// null, and PRIMARY_TYPE tells GetPrimaryEntity which of the four main fields is the primary
    /// one. All fields are public and stay writable after construction, so later code can change a
    /// combination in place.
    /// </summary>
    public class Merge_Records
    {
        // When this Object is used to move relationships to and from levels such as ChildEntities to Main Entity Levels, i.e. from Contacts to Groups
        public RecordType? PRIMARY_TYPE;
        /// <summary>
        /// Any of these record fields may be null; every factory method below passes null for a
        /// kind that has no related record, so code reading them must test for null first.
        /// </summary>
        public Act.Framework.Contacts.Contact CONTACT;
        public Act.Framework.Companies.Company COMPANY;
        public Act.Framework.Groups.Group GROUP;
        public Act.Framework.Opportunities.Opportunity OPPORTUNITY;
        /// <summary>
        /// Set from an argument only by the constructor taking a CustomSubEntity; the other
        /// constructor leaves it null, and GetPrimaryEntity has no case that returns it.
        /// </summary>
        public Act.Framework.CustomEntities.CustomSubEntity CUSTOMENTITY;

        /// <summary>
        /// Builds a combination with one of the four main records as primary. PRIMARYRECORD is a
        /// non-nullable RecordType here, so PRIMARY_TYPE always has a value afterwards. The record
        /// arguments are stored as given, null included, and nothing ties PRIMARYRECORD to a
        /// non-null field: new Merge_Records(null, company, null, null, RecordType.Contact) is
        /// accepted, and GetPrimaryEntity on it returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Merge_Records(
            Act.Framework.Contacts.Contact C, Act.Framework.Companies.Company CO, Act.Framework.Groups.Group G, Act.Framework.Opportunities.Opportunity O, RecordType PRIMARYRECORD)
        {
            CONTACT = null;
            COMPANY = null;
            GROUP = null;
            OPPORTUNITY = null;
            CUSTOMENTITY = null;
            PRIMARY_TYPE = PRIMARYRECORD;
            CUSTOMENTITY = null;
            // Net effect of the assignments: CUSTOMENTITY ends null and the four main fields hold
            // exactly the arguments.
            CONTACT = C;
            COMPANY = CO;
            GROUP = G;
            OPPORTUNITY = O;
        }

        // When this Object is used to move relationships at the Custom Subentity Level and back up to the Primary Entity Levels
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Merge_Records(
            Act.Framework.CustomEntities.CustomSubEntity CE,
            Act.Framework.Contacts.Contact C, Act.Framework.Companies.Company CO, Act.Framework.Groups.Group G, Act.Framework.Opportunities.Opportunity O, RecordType? PRIMARYRECORD)
        {
            // The Custom Subentity is the primary and related to 1 each of the Primary Entities
            CONTACT = null;
            COMPANY = null;
            GROUP = null;
            OPPORTUNITY = null;
            CUSTOMENTITY = null;
            // Unlike the first constructor, PRIMARY_TYPE may be null here; the custom sub-entity
            // overload of GetRecordCombinations always passes null, which sends GetPrimaryEntity
            // to its default branch.
            PRIMARY_TYPE = PRIMARYRECORD;
            // The sub-entity sits beside the four main records, so one object can carry five
            // linked records at once.
            CUSTOMENTITY = CE;
            CONTACT = C;
            COMPANY = CO;
            GROUP = G;
            OPPORTUNITY = O;
        }

        /// <summary>
        /// Returns the field chosen by PRIMARY_TYPE, typed as MutableEntity. The result is null
        /// whenever the chosen field is null, so callers must handle that even when PRIMARY_TYPE
        /// has a value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MutableEntity GetPrimaryEntity()
        {
            switch(PRIMARY_TYPE)
            {
                case RecordType.Contact:
                    return CONTACT;
                case RecordType.Company:
                    return COMPANY;
                case RecordType.Group:
                    return GROUP;
                case RecordType.Opportunity:
                    return OPPORTUNITY;
                // Default catches a null PRIMARY_TYPE, since a nullable enum without a value
                // matches none of the case labels. It also catches any RecordType value besides
                // these four, and both return CONTACT. Records made for a custom sub-entity
                // therefore report their contact, or null, as primary.
                default:
                    return CONTACT;
            }
        }

        /// <summary>
        /// Makes one record per entry of MASTERLIST, choosing the primary type from the list's
        /// runtime type and filling the other fields with at most one related record looked up for
        /// that entry. The contact branch takes the first company; every other related list is
        /// fetched with a create-date sort criterion and reduced to its last element, and a null or
        /// empty related list gives null. A list of none of the four known kinds, like a null or
        /// empty one, returns an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.MutableEntities.MutableEntityList MASTERLIST)
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            // Null or empty input returns the empty list before the application wrapper is created
            // or any lookup runs.
            if (MASTERLIST == null || MASTERLIST.Count == 0)
            {
            }
            else
            {
                // The wrapper built from the running application instance supplies framework
                // access, the linked-company lookup and the create-date sort criteria used by the
                // branches below.
                var actApp = new ActClass2(Act.UI.ActApplication.Instance);
                Act.Shared.Collections.SortCriteria[] sortGroups = actApp.Groups.SortGroupsByCreateDate;
                Act.Shared.Collections.SortCriteria[] sortCompanies = actApp.Companies.SortByCreateDate;
                Act.Shared.Collections.SortCriteria[] sortContacts = actApp.Contacts.SortByCreateDate;
                Act.Shared.Collections.SortCriteria[] sortOpportunities = actApp.Opportunities.SortByCreateDate;

                // Type tests run in the order contacts, companies, groups, opportunities; the
                // first match picks the branch and the primary type shared by every record made
                // from this list.
                if (MASTERLIST is Act.Framework.Contacts.ContactList)
                {
                    foreach (Act.Framework.Contacts.Contact RECORD in (Act.Framework.Contacts.ContactList)MASTERLIST)
                    {
                        Act.Framework.Companies.CompanyList companies;
                        // A contact with an empty CompanyID skips the company lookup and gets a
                        // null company; otherwise its linked company is fetched as a CompanyList,
                        // and the constructor call below takes that list's first element when it
                        // has one.
                        if (RECORD.CompanyID != System.Guid.Empty)
                            companies = actApp.Framework.Companies.GetCompanyAsCompanyList(actApp.Companies.getLinkedCompany(RECORD));
                        else
                            companies = null;
                        // Only static group membership is looked up here, sorted with the group
                        // create-date criteria; like the opportunities on the next line, only the
                        // last element of that sorted list reaches the record.
                        var groups = actApp.Framework.Groups.GetGroupsByStaticContact(RECORD, sortGroups);
                        var opportunities = RECORD.GetOpportunities(actApp.Opportunities.SortByCreateDate);
                        // Example: a contact with a linked company, groups A, B and C in sorted
                        // order and no opportunities becomes one Contact-primary record holding
                        // that contact, the company, group C and a null opportunity.
                        ReturnList.Add(new Merge_Records(RECORD,
                                                                        companies != null && companies.Count > 0 ? companies[0] : null,
                                                                        groups != null && groups.Count > 0 ? groups[groups.Count - 1] : null,
                                                                        opportunities != null && opportunities.Count > 0 ? opportunities[opportunities.Count - 1] : null, RecordType.Contact
                                                                    ));
                    }
                }
                else
                {
                    if (MASTERLIST is Act.Framework.Companies.CompanyList)
                    {
                        foreach (Act.Framework.Companies.Company RECORD in (Act.Framework.Companies.CompanyList)MASTERLIST)
                        {
                            // A company entry never carries a group: the constructor call below
                            // passes null for it, along with the last contact and last opportunity
                            // of create-date-sorted lists, or null where a list is null or empty.
                            var contacts = RECORD.GetContacts(actApp.Contacts.SortByCreateDate);

                            var opportunities = RECORD.GetOpportunities(actApp.Opportunities.SortByCreateDate);
                       ReturnList.Add(new Merge_Records(contacts != null && contacts.Count > 0 ? contacts[contacts.Count - 1] : null
                                                                                                , RECORD, null

                                                                                                , opportunities != null && opportunities.Count > 0 ? opportunities[opportunities.Count - 1] : null, RecordType.Company
                                                                ));
                        }
                    }
                    else
                    {
                        if (MASTERLIST is Act.Framework.Groups.GroupList)
                        {
                            foreach (Act.Framework.Groups.Group RECORD in (Act.Framework.Groups.GroupList)MASTERLIST)
                            {
                                // A group entry carries no company; only the last contact and the
                                // last opportunity of the group's sorted lists are kept, each null
                                // when its list is null or empty.
                                Act.Framework.Contacts.ContactList contacts = RECORD.GetContacts(actApp.Contacts.SortByCreateDate);

                                var opportunities = RECORD.GetOpportunities(actApp.Opportunities.SortByCreateDate);
                            ReturnList.Add(new Merge_Records(contacts != null && contacts.Count > 0 ? contacts[contacts.Count - 1] : null
                                                                                                    , null, RECORD
                                                                                                    , opportunities != null && opportunities.Count > 0 ? opportunities[opportunities.Count - 1] : null, RecordType.Group
                                                                ));
                            }
                        }
                        else
                        {
                            if (MASTERLIST is Act.Framework.Opportunities.OpportunityList)
                            {
                                foreach (Act.Framework.Opportunities.Opportunity RECORD in (Act.Framework.Opportunities.OpportunityList)MASTERLIST)
                                {
                                    // Opportunity entries are the only kind for which all three
                                    // other main kinds are looked up; each list is reduced to its
                                    // last element, or null when it is null or empty.
                                    Act.Framework.Contacts.ContactList contacts = RECORD.GetContacts(actApp.Contacts.SortByCreateDate);
                                    Act.Framework.Companies.CompanyList companies = RECORD.GetCompanies(actApp.Companies.SortByCreateDate);
                                    Act.Framework.Groups.GroupList groups = RECORD.GetGroups(actApp.Groups.SortGroupsByCreateDate);
                                    ReturnList.Add(new Merge_Records(contacts != null && contacts.Count > 0 ? contacts[contacts.Count - 1] : null
                                                                                                    , companies != null && companies.Count > 0 ? companies[companies.Count - 1] : null
                                                                                                    , groups != null && groups.Count > 0 ? groups[groups.Count - 1] : null, RECORD, RecordType.Opportunity
                                                                ));
                                }
                            }
                        }
                    }
                }
            }

            // Records come back in the order MASTERLIST enumerates, one per entry, or none when no
            // branch matched.
            return ReturnList;
        }

        /// <summary>
        /// Wraps each company in its own Company-primary record with every other field null, in
        /// input order; null or empty input gives an empty list. Unlike the MutableEntityList
        /// overload, this one looks up no related records. When CompanyList converts to
        /// MutableEntityList, a caller whose argument is statically a CompanyList reaches this
        /// overload, since C# prefers the more specific parameter type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Companies.CompanyList COMPANIES)
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if( COMPANIES != null && COMPANIES.Count > 0 )
            {
                foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                    ReturnList.Add(new Merge_Records(null, COMPANY, null, null, RecordType.Company ));
            }

            return ReturnList;
        }

        /// <summary>
        /// Same as the company version for contacts: one Contact-primary record per contact with
        /// the other fields null, and an empty list for null or empty input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Contacts.ContactList CONTACTS)
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if (CONTACTS != null && CONTACTS.Count > 0)
            {
                foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                    ReturnList.Add(new Merge_Records(CONTACT, null, null, null, RecordType.Contact ));
            }

            return ReturnList;
        }

        /// <summary>
        /// One Group-primary record per group, holding nothing else; null or empty input returns an
        /// empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Groups.GroupList GROUPS)
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if (GROUPS != null && GROUPS.Count > 0)
            {
                foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                    ReturnList.Add(new Merge_Records(null, null, GROUP, null, RecordType.Group ));
            }

            return ReturnList;
        }

        /// <summary>
        /// One Opportunity-primary record per opportunity with the other record fields null; null
        /// or empty input returns an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Opportunities.OpportunityList OPPORTUNITIES)
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if (OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
            {
                foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                    ReturnList.Add(new Merge_Records(null, null, null, OPPORTUNITY, RecordType.Opportunity ));
            }

            return ReturnList;
        }

        /// <summary>
        /// Pairs one contact with every combination of its related companies, groups and
        /// opportunities, and every record is Contact-primary. The branches test each of the eight
        /// empty-or-not patterns of the three lists once. Every input therefore yields at least one
        /// record: the contact alone when all three lists are null or empty, and otherwise the
        /// cross product of the non-empty lists, with null for each empty kind. The record count is
        /// the product of the non-empty list counts, ordered by company, then group, then
        /// opportunity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Contacts.Contact CONTACT
                                                                , Act.Framework.Companies.CompanyList COMPANIES
                                                                , Act.Framework.Groups.GroupList GROUPS
                                                                , Act.Framework.Opportunities.OpportunityList OPPORTUNITIES
            )
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            // 0) None are Available
            if ((COMPANIES == null || COMPANIES.Count == 0) &&
               (GROUPS == null || GROUPS.Count == 0) &&
               (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                ReturnList.Add(new Merge_Records(CONTACT, null, null, null, RecordType.Contact ));
            else
            {
                // 1) All are Available
                if (COMPANIES != null && COMPANIES.Count > 0 && GROUPS != null && GROUPS.Count > 0 && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                {
                    // Example: 2 companies, 3 groups and 2 opportunities give 2 × 3 × 2 = 12
                    // records; the opportunity loop turns fastest, so the first two records share
                    // the first company and first group.
                    foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                        foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                            foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, OPPORTUNITY, RecordType.Contact ));
                }
                else
                {
                    // 2) Combinations of Two are Available
                    if (COMPANIES != null && COMPANIES.Count > 0 && GROUPS != null && GROUPS.Count > 0 && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                    {
                        // Companies and groups present, opportunities absent: 2 companies and 3
                        // groups give 6 records, each with a null opportunity.
                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                            foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, null, RecordType.Contact ));
                    }
                    else
                    {
                        // Companies and opportunities present with no groups: each record pairs
                        // one company with one opportunity and leaves the group null.
                        if (COMPANIES != null && COMPANIES.Count > 0 && (GROUPS == null || GROUPS.Count == 0) && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                        {
                            foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                    ReturnList.Add(new Merge_Records(CONTACT, COMPANY, null, OPPORTUNITY, RecordType.Contact ));
                        }
                        else
                        {
                            // Only companies present: one record per company, so a contact with 3
                            // companies gives 3 records.
                            if (COMPANIES != null && COMPANIES.Count > 0 && (GROUPS == null || GROUPS.Count == 0) && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                            {
                                foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                    ReturnList.Add(new Merge_Records(CONTACT, COMPANY, null, null, RecordType.Contact ));
                            }
                            else
                            {
                                // No companies, but groups and opportunities: their cross product
                                // is taken with a null company.
                                if ((COMPANIES == null || COMPANIES.Count == 0) && GROUPS != null && GROUPS.Count > 0 && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                {
                                    foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                        foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                            ReturnList.Add(new Merge_Records(CONTACT, null, GROUP, OPPORTUNITY, RecordType.Contact));
                                }
                                else
                                {
                                    // Only groups present: one record per group, with a null
                                    // company and opportunity.
                                    if ((COMPANIES == null || COMPANIES.Count == 0) && GROUPS != null && GROUPS.Count > 0 && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                                    {
                                        foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                            ReturnList.Add(new Merge_Records(CONTACT, null, GROUP, null, RecordType.Contact));
                                    }
                                    else
                                    {
                                        // Only the opportunities-only pattern can still reach this
                                        // test, because every other mix was handled above. The
                                        // condition therefore holds here, and no input leaves the
                                        // list empty.
                                        if ((COMPANIES == null || COMPANIES.Count == 0) && (GROUPS == null || GROUPS.Count == 0) && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                        {
                                            foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                                ReturnList.Add(new Merge_Records(CONTACT, null, null, OPPORTUNITY, RecordType.Contact));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ReturnList;
        }

        /// <summary>
        /// Counterpart of the contact overload with a company as the fixed record: contacts, groups
        /// and opportunities are crossed in that loop order, and every record is Company-primary.
        /// The same eight emptiness patterns are covered. One record holding only the company is
        /// returned when all three lists are null or empty; otherwise the record count is the
        /// product of the non-empty list counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Companies.Company COMPANY
                                                        , Act.Framework.Contacts.ContactList CONTACTS
                                                        , Act.Framework.Groups.GroupList GROUPS
                                                        , Act.Framework.Opportunities.OpportunityList OPPORTUNITIES
            )
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if ((CONTACTS == null || CONTACTS.Count == 0) &&
               (GROUPS == null || GROUPS.Count == 0) &&
               (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                ReturnList.Add(new Merge_Records(null, COMPANY, null, null, RecordType.Company ));
            else
            {
                // 1) All are Available
                if (CONTACTS != null && CONTACTS.Count > 0 && GROUPS != null && GROUPS.Count > 0 && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                {
                    // Example: 3 contacts, 1 group and 2 opportunities give 3 × 1 × 2 = 6 records,
                    // all holding the same company.
                    foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                        foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                            foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, OPPORTUNITY, RecordType.Company ));
                }
                else
                {
                    // 2) Combinations of Two are Available
                    if (CONTACTS != null && CONTACTS.Count > 0 && GROUPS != null && GROUPS.Count > 0 && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                    {
                        // Contacts and groups but no opportunities: 2 contacts and 2 groups give 4
                        // records with a null opportunity.
                        foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                            foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, null, RecordType.Company ));
                    }
                    else
                    {
                        // Contacts and opportunities without groups: the group field stays null in
                        // each record.
                        if (CONTACTS != null && CONTACTS.Count > 0 && (GROUPS == null || GROUPS.Count == 0) && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                        {
                            foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                    ReturnList.Add(new Merge_Records(CONTACT, COMPANY, null, OPPORTUNITY, RecordType.Company ));
                        }
                        else
                        {
                            // Only contacts present: one record per contact, each pairing it with
                            // the fixed company.
                            if (CONTACTS != null && CONTACTS.Count > 0 && (GROUPS == null || GROUPS.Count == 0) && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                            {
                                foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                    ReturnList.Add(new Merge_Records(CONTACT, COMPANY, null, null, RecordType.Company ));
                            }
                            else
                            {
                                // From here on the contact list is null or empty, so every record
                                // below holds a null contact; groups and opportunities are crossed
                                // when both exist.
                                if ((CONTACTS == null || CONTACTS.Count == 0) && GROUPS != null && GROUPS.Count > 0 && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                {
                                    foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                        foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                            ReturnList.Add(new Merge_Records(null, COMPANY, GROUP, OPPORTUNITY, RecordType.Company));
                                }
                                else
                                {
                                    // Only groups present: one record per group.
                                    if ((CONTACTS == null || CONTACTS.Count == 0) && GROUPS != null && GROUPS.Count > 0 && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                                    {
                                        foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                            ReturnList.Add(new Merge_Records(null, COMPANY, GROUP, null, RecordType.Company));
                                    }
                                    else
                                    {
                                        // Last pattern left, only opportunities present, so the
                                        // condition holds whenever control arrives here.
                                        if ((CONTACTS == null || CONTACTS.Count == 0) && (GROUPS == null || GROUPS.Count == 0) && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                        {
                                            foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                                ReturnList.Add(new Merge_Records(null, COMPANY, null, OPPORTUNITY, RecordType.Company));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ReturnList;
        }

        /// <summary>
        /// Counterpart for a fixed group: contacts, companies and opportunities are crossed in that
        /// loop order, and every record is Group-primary. When all three lists are null or empty,
        /// the result is one record holding only the group. Otherwise each branch below handles one
        /// pattern of non-empty lists, and the record count is the product of their counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Groups.Group GROUP
                                                , Act.Framework.Contacts.ContactList CONTACTS
                                                , Act.Framework.Companies.CompanyList COMPANIES
                                                , Act.Framework.Opportunities.OpportunityList OPPORTUNITIES
            )
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if ((CONTACTS == null || CONTACTS.Count == 0) &&
               (COMPANIES == null || COMPANIES.Count == 0) &&
               (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                ReturnList.Add(new Merge_Records(null, null, GROUP, null, RecordType.Group ));
            else
            {
                // 1) All are Available
                if (CONTACTS != null && CONTACTS.Count > 0 && COMPANIES != null && COMPANIES.Count > 0 && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                {
                    // Example: 2 contacts, 2 companies and 1 opportunity give 4 records, grouped
                    // first by contact.
                    foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                            foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, OPPORTUNITY, RecordType.Group ));
                }
                else
                {
                    // 2) Combinations of Two are Available
                    if (CONTACTS != null && CONTACTS.Count > 0 && COMPANIES != null && COMPANIES.Count > 0 && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                    {
                        // Contacts and companies without opportunities: 3 contacts and 2 companies
                        // give 6 records.
                        foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                            foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, null, RecordType.Group ));
                    }
                    else
                    {
                        // Contacts and opportunities, no companies: the company field stays null.
                        if (CONTACTS != null && CONTACTS.Count > 0 && (COMPANIES == null || COMPANIES.Count == 0) && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                        {
                            foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                    ReturnList.Add(new Merge_Records(CONTACT, null, GROUP, OPPORTUNITY, RecordType.Group ));
                        }
                        else
                        {
                            // Only contacts: one record per contact, each holding the fixed group.
                            if (CONTACTS != null && CONTACTS.Count > 0 && (COMPANIES == null || COMPANIES.Count == 0) && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                            {
                                foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                    ReturnList.Add(new Merge_Records(CONTACT, null, GROUP, null, RecordType.Group ));
                            }
                            else
                            {
                                // No contacts from here on; companies and opportunities are
                                // crossed when both exist.
                                if ((CONTACTS == null || CONTACTS.Count == 0) && COMPANIES != null && COMPANIES.Count > 0 && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                {
                                    foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                        foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                            ReturnList.Add(new Merge_Records(null, COMPANY, GROUP, OPPORTUNITY, RecordType.Group));
                                }
                                else
                                {
                                    // Only companies: one record per company.
                                    if ((CONTACTS == null || CONTACTS.Count == 0) && COMPANIES != null && COMPANIES.Count > 0 && (OPPORTUNITIES == null || OPPORTUNITIES.Count == 0))
                                    {
                                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                            ReturnList.Add(new Merge_Records(null, COMPANY, GROUP, null, RecordType.Group));
                                    }
                                    else
                                    {
                                        // Only opportunities remain possible at this point, so
                                        // this test succeeds whenever it is reached.
                                        if ((CONTACTS == null || CONTACTS.Count == 0) && (COMPANIES == null || COMPANIES.Count == 0) && OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                        {
                                            foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                                ReturnList.Add(new Merge_Records(null, null, GROUP, OPPORTUNITY, RecordType.Group));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ReturnList;
        }

        /// <summary>
        /// Counterpart for a fixed opportunity: contacts, companies and groups are crossed in that
        /// loop order, and every record is Opportunity-primary, with the opportunity repeated in
        /// each. All three lists null or empty gives one record holding only the opportunity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.Opportunities.Opportunity OPPORTUNITY
                                                , Act.Framework.Contacts.ContactList CONTACTS
                                                , Act.Framework.Companies.CompanyList COMPANIES
                                                , Act.Framework.Groups.GroupList GROUPS
            )
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            if ((CONTACTS == null || CONTACTS.Count == 0) &&
               (COMPANIES == null || COMPANIES.Count == 0) &&
               (GROUPS == null || GROUPS.Count == 0))
                ReturnList.Add(new Merge_Records(null, null, null, OPPORTUNITY, RecordType.Opportunity ));
            else
            {
                // 1) All are Available
                if (CONTACTS != null && CONTACTS.Count > 0 && COMPANIES != null && COMPANIES.Count > 0 && GROUPS != null && GROUPS.Count > 0)
                {
                    // Example: 1 contact, 2 companies and 2 groups give 4 records that differ only
                    // in company and group.
                    foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                            foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, GROUP, OPPORTUNITY, RecordType.Opportunity ));
                }
                else
                {
                    // 2) Combinations of Two are Available
                    if (CONTACTS != null && CONTACTS.Count > 0 && COMPANIES != null && COMPANIES.Count > 0 && (GROUPS == null || GROUPS.Count == 0))
                    {
                        // Contacts and companies without groups: 2 contacts and 3 companies give 6
                        // records with a null group.
                        foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                            foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                ReturnList.Add(new Merge_Records(CONTACT, COMPANY, null, OPPORTUNITY, RecordType.Opportunity ));
                    }
                    else
                    {
                        // Contacts and groups, no companies: each record leaves the company null.
                        if (CONTACTS != null && CONTACTS.Count > 0 && (COMPANIES == null || COMPANIES.Count == 0) && GROUPS != null && GROUPS.Count > 0)
                        {
                            foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                    ReturnList.Add(new Merge_Records(CONTACT, null, GROUP, OPPORTUNITY, RecordType.Opportunity ));
                        }
                        else
                        {
                            // Only contacts: one record per contact, all sharing the fixed
                            // opportunity.
                            if (CONTACTS != null && CONTACTS.Count > 0 && (COMPANIES == null || COMPANIES.Count == 0) && (GROUPS == null || GROUPS.Count == 0))
                            {
                                foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                    ReturnList.Add(new Merge_Records(CONTACT, null, null, OPPORTUNITY, RecordType.Opportunity ));
                            }
                            else
                            {
                                // No contacts from here on; companies and groups are crossed when
                                // both exist.
                                if ((CONTACTS == null || CONTACTS.Count == 0) && COMPANIES != null && COMPANIES.Count > 0 && GROUPS != null && GROUPS.Count > 0)
                                {
                                    foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                        foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                            ReturnList.Add(new Merge_Records(null, COMPANY, GROUP, OPPORTUNITY, RecordType.Opportunity));
                                }
                                else
                                {
                                    // Only companies: one record per company.
                                    if ((CONTACTS == null || CONTACTS.Count == 0) && COMPANIES != null && COMPANIES.Count > 0 && (GROUPS == null || GROUPS.Count == 0))
                                    {
                                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                            ReturnList.Add(new Merge_Records(null, COMPANY, null, OPPORTUNITY, RecordType.Opportunity));
                                    }
                                    else
                                    {
                                        // Only groups remain possible here, so this test holds
                                        // whenever control reaches it.
                                        if ((CONTACTS == null || CONTACTS.Count == 0) && (COMPANIES == null || COMPANIES.Count == 0) && GROUPS != null && GROUPS.Count > 0)
                                        {
                                            foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                                ReturnList.Add(new Merge_Records(null, null, GROUP, OPPORTUNITY, RecordType.Opportunity));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ReturnList;
        }

        /// <summary>
        /// Crosses a custom sub-entity with its related contacts, companies and groups, storing the
        /// sub-entity in every record. Each record gets a null PRIMARY_TYPE, so GetPrimaryEntity
        /// returns its CONTACT field. Opportunities are read only when contacts, companies and
        /// groups are all non-empty; every other branch passes null for the opportunity. Like the
        /// other fixed-record overloads, it covers each emptiness pattern of the three main lists
        /// exactly once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IxviVex.Merge_Records> GetRecordCombinations(Act.Framework.CustomEntities.CustomSubEntity CUSTOMENTITY
                                                , Act.Framework.Contacts.ContactList CONTACTS
                                                , Act.Framework.Companies.CompanyList COMPANIES
                                                , Act.Framework.Groups.GroupList GROUPS
                                                , Act.Framework.Opportunities.OpportunityList OPPORTUNITIES
            )
        {
            List<IxviVex.Merge_Records> ReturnList = new List<Merge_Records>();

            // This test leaves OPPORTUNITIES out, so opportunities alone, with no contacts,
            // companies or groups, still give a single record holding only the sub-entity.
            if ((CONTACTS == null || CONTACTS.Count == 0) &&
               (COMPANIES == null || COMPANIES.Count == 0) &&
               (GROUPS == null || GROUPS.Count == 0))
                ReturnList.Add(new Merge_Records(CUSTOMENTITY, null, null, null, null, null ));
            else
            {
                // 1) All are Available
                if (CONTACTS != null && CONTACTS.Count > 0 && COMPANIES != null && COMPANIES.Count > 0 && GROUPS != null && GROUPS.Count > 0)
                {
                    // Contacts, companies and groups are crossed with the opportunities when there
                    // are any. For example, 2 × 2 × 1 × 3 gives 12 combinations, and 2 × 2 × 1 with
                    // no opportunities gives 4.
                    foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                            foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                if (OPPORTUNITIES != null && OPPORTUNITIES.Count > 0)
                                    foreach (Act.Framework.Opportunities.Opportunity OPPORTUNITY in OPPORTUNITIES)
                                        ReturnList.Add(new Merge_Records(CUSTOMENTITY, CONTACT, COMPANY, GROUP, OPPORTUNITY, null ));
                                else
                                    ReturnList.Add(new Merge_Records(CUSTOMENTITY, CONTACT, COMPANY, GROUP, null, null ));
                }
                else
                {
                    // 2) Combinations of Two are Available
                    if (CONTACTS != null && CONTACTS.Count > 0 && COMPANIES != null && COMPANIES.Count > 0 && (GROUPS == null || GROUPS.Count == 0))
                    {
                        // From here on OPPORTUNITIES is not read: 2 contacts and 3 companies with
                        // no groups give 6 records, each with a null opportunity, however many
                        // opportunities were passed.
                        foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                            foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                ReturnList.Add(new Merge_Records(CUSTOMENTITY, CONTACT, COMPANY, null, null, null ));
                    }
                    else
                    {
                        // Contacts and groups without companies: the company field stays null, as
                        // does the opportunity.
                        if (CONTACTS != null && CONTACTS.Count > 0 && (COMPANIES == null || COMPANIES.Count == 0) && GROUPS != null && GROUPS.Count > 0)
                        {
                            foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                    ReturnList.Add(new Merge_Records(CUSTOMENTITY, CONTACT, null, GROUP, null, null ));
                        }
                        else
                        {
                            // Only contacts: one record per contact.
                            if (CONTACTS != null && CONTACTS.Count > 0 && (COMPANIES == null || COMPANIES.Count == 0) && (GROUPS == null || GROUPS.Count == 0))
                            {
                                foreach (Act.Framework.Contacts.Contact CONTACT in CONTACTS)
                                    ReturnList.Add(new Merge_Records(CUSTOMENTITY, CONTACT, null, null, null, null ));
                            }
                            else
                            {
                                // No contacts from here on; companies and groups are crossed when
                                // both exist.
                                if ((CONTACTS == null || CONTACTS.Count == 0) && COMPANIES != null && COMPANIES.Count > 0 && GROUPS != null && GROUPS.Count > 0)
                                {
                                    foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                        foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                            ReturnList.Add(new Merge_Records(CUSTOMENTITY, null, COMPANY, GROUP, null, null ));
                                }
                                else
                                {
                                    // Only companies: one record per company.
                                    if ((CONTACTS == null || CONTACTS.Count == 0) && COMPANIES != null && COMPANIES.Count > 0 && (GROUPS == null || GROUPS.Count == 0))
                                    {
                                        foreach (Act.Framework.Companies.Company COMPANY in COMPANIES)
                                            ReturnList.Add(new Merge_Records(CUSTOMENTITY, null, COMPANY, null, null, null ));
                                    }
                                    else
                                    {
                                        // This is the only pattern left once contacts and
                                        // companies are both empty, so the condition holds
                                        // whenever control gets here.
                                        if ((CONTACTS == null || CONTACTS.Count == 0) && (COMPANIES == null || COMPANIES.Count == 0) && GROUPS != null && GROUPS.Count > 0)
                                        {
                                            foreach (Act.Framework.Groups.Group GROUP in GROUPS)
                                                ReturnList.Add(new Merge_Records(CUSTOMENTITY, null, null, GROUP, null, null ));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every path above adds at least one record, so the returned list is never empty.
            return ReturnList;
        }
    }
}
