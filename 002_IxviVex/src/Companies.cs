/*
 * Looks up, creates and numbers company records through the Act framework, extending the shared
 * entity base class with company-typed field descriptors. Most queries turn a field descriptor and
 * values into lookup criteria, run them through Lookups.LookupCompaniesReplace, and read the
 * result with GetCompanies. When a caller names no sort field, results are sorted by company name
 * ascending; otherwise they are sorted ascending on the named field. Single-record getters return
 * the first match or null, and the multi-value and date-range searches return null rather than an
 * empty list when they build no criteria.
 */
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Shared;
using Act.Shared.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxviVex
{
    /// <summary>
    /// Passing RecordType.Company to the base constructor is what lets getFieldDescriptor hand back
    /// company descriptors, which the casts in this class depend on.
    /// </summary>
    public class Companies : MutableEntities
    {
        public static string MenuURN = "1802cec3-0b97-437e-9550-5ff03a354ecf:act.today:1:ss:Cmpny:General:General";
        public Companies(ActLibrary actLibrary) : base(actLibrary, RecordType.Company)
        {

        }

        /// <summary>
        /// Narrows the base descriptor to the company type. A descriptor of another type would
        /// throw InvalidCastException here, while a null result passes through as null.
        /// </summary>
        public CompanyFieldDescriptor getCompanyFieldDescriptor(string fieldName)
        {
            return (CompanyFieldDescriptor)this.getFieldDescriptor(fieldName);
        }

        /// <summary>
        /// A new descriptor lookup runs on every read, because nothing is cached.
        /// SortBy_CompanyName and both getCompany overloads that match on name rely on this
        /// property.
        /// </summary>
        public CompanyFieldDescriptor fdCompanyName
        {
            get
            {
                CompanyFieldDescriptor fd = (CompanyFieldDescriptor)this.getFieldDescriptor("Company Name");
                return fd;
            }

        }

        /// <summary>
        /// The first value that parses as an int replaces defaultValue whatever its size; after
        /// that, only larger values replace it, so defaultValue counts only when no value parses.
        /// Example: values "7", "12" and "x" with padding 3 and '0' give 12, then "013". With no
        /// companies, or none parsable, and defaultValue 0, the result is "001".
        /// </summary>
        public string nextID(string fieldName, int defaultValue, int paddingCount, char paddingCharacter)
        {
            // Companies are sorted descending on the numbering field. If the field is stored as
            // text, the sort order is by string, not number, so every value is checked and the
            // highest integer is kept.
            CompanyList companies = actfwk.Companies.GetCompanies(new SortCriteria[] { new SortCriteria((PropertyDescriptor)ac.Companies.getCompanyFieldDescriptor(fieldName), ListSortDirection.Descending) });

            // found records that at least one value has parsed, so the first parsed value is
            // accepted even when it is below defaultValue.
            bool found = false;
            if (companies != null && companies.Count > 0)
            {
                foreach (Company c in companies)
                {
                    // If reading the field throws for one company, that company is skipped and the
                    // scan goes on with the next.
                    try
                    {
                        string idStr = ac.Companies.getField_String(c, fieldName, null, "");
                        int val = 0;

                        if (int.TryParse(idStr, out val) && (!found || val > defaultValue))
                        {
                            defaultValue = val;
                            found = true;
                        }
                    }
                    catch { }
                }
            }


            // PadLeft only adds characters on the left and never truncates. With paddingCount 3,
            // the value 1234 stays "1234".
            return (defaultValue + 1).ToString().PadLeft(paddingCount, paddingCharacter);



        }


        /// <summary>
        /// The Guid constructor runs outside any try block, so a malformed string throws a
        /// FormatException to the caller instead of returning null.
        /// </summary>
        public Company getCompanyBy_Id(string idStr)
        {
            return getCompanyBy_Id(new Guid(idStr));
        }

        /// <summary>
        /// Any exception returns null, including an index error on an empty result list. A missing
        /// record and a failed lookup therefore look the same to the caller.
        /// </summary>
        public Company getCompanyBy_Id(Guid id)
        {
            try
            {
                CompanyList companies = (CompanyList)actfwk.Companies.GetCompaniesByID(null, id);
                Company c = companies[0];
                return c;
            }
            catch { }

            return null;
        }



        /// <summary>
        /// Matches the whole company name with Equals and returns the first hit in whatever order
        /// GetCompanies gives without sort criteria. It returns null when nothing matches.
        /// </summary>
        public Company getCompany(string companyName)
        {
            CompanyList cList = null;
            Company c = null;

            cList = (CompanyList)actfwk.Lookups.LookupCompaniesReplace(companyName, Act.Framework.Lookups.OperatorEnum.Equals, fdCompanyName).GetCompanies();
            if (cList != null && cList.Count > 0)
            {
                c = (Company)cList[0];
            }
            return c;
        }

        /// <summary>
        /// Works like the name-based overload but with any company field, for example a custom ID
        /// field, to find one record by a unique value.
        /// </summary>
        public Company getCompany(CompanyFieldDescriptor fd, string fieldValue)
        {
            CompanyList companies = null;
            Company c = null;

            
                companies = (CompanyList)this.actfwk.Lookups.LookupCompaniesReplace(fieldValue, OperatorEnum.Equals, fd).GetCompanies();
            

            if (companies != null && companies.Count > 0)
            {
                c = companies[0];
            }
            else
            {
                c = null;
            }

            return c;
        }


        /// <summary>
        /// A contact whose CompanyID is Guid.Empty gets null without a lookup. Otherwise the first
        /// company returned for that ID is used.
        /// </summary>
        public Company getLinkedCompany(Contact c)
        {
            Company retVal = null;

            if (c.CompanyID != Guid.Empty)
            {
                CompanyList cList = actfwk.Companies.GetCompaniesByID(SortBy_CompanyName, c.CompanyID);

                if (cList != null && cList.Count > 0)
                    retVal = cList[0];
            }

            return retVal;
        }







        /// <summary>
        /// Resolves the field name to a descriptor and defers to the descriptor overload, so both
        /// overloads share the same sort rules.
        /// </summary>
        public CompanyList lookupCompanies(string fieldName, string fieldValue, OperatorEnum operater = Act.Framework.Lookups.OperatorEnum.Equals,string sortByFieldName = null)
        {
            return this.lookupCompanies(this.getCompanyFieldDescriptor(fieldName), fieldValue, operater,sortByFieldName);
        }

        /// <summary>
        /// Unlike getCompanies, this returns whatever GetCompanies produces and does not turn an
        /// empty match into null.
        /// </summary>
        public CompanyList lookupCompanies(CompanyFieldDescriptor fd, string fieldValue, OperatorEnum operater = Act.Framework.Lookups.OperatorEnum.Equals,string sortByFieldName = null)
        {
            SortCriteria[] criterias = ((sortByFieldName == null) ? SortBy_CompanyName : new SortCriteria[] { new SortCriteria((PropertyDescriptor)base.getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending) });

            
            CompanyList companies = this.actfwk.Lookups.LookupCompaniesReplace(fieldValue, operater, fd).GetCompanies(criterias);

            return companies;
        }


        /// <summary>
        /// Finds companies whose field matches any of fieldValues under operater, with the values
        /// ORed together. Returns null when the field is unknown, its criteria column is missing,
        /// or fieldValues is empty. A null fieldValues array throws.
        /// </summary>
        public CompanyList getCompanies(string fieldName, string[] fieldValues, OperatorEnum operater = Act.Framework.Lookups.OperatorEnum.Equals, string sortByFieldName = null)
        {
            CompanyList retVal = null;

            CompanyFieldDescriptor fd;

            fd = (CompanyFieldDescriptor)this.getCompanyFieldDescriptor(fieldName);

            if (fd != null)
            {
                // FIND COLUMN
                CriteriaColumn entityTypeColumn = this.actfwk.Lookups.GetCriteriaColumn(fd);
                bool found = (entityTypeColumn != null);

                // BUILD CRITERIA
                List<Criteria> crit = new List<Criteria>();

                // One criterion is built per value, all sharing the same column and operator.
                // Example: values {"A", "B"} give two Or criteria, and the last one is changed
                // below.
                for (int i = 0; i < fieldValues.Length; i++)
                {
                    string fieldValue = fieldValues[i];
                    // found is set once before the loop. When the column is missing, no criteria
                    // are added, and the null return then comes from the count check.
                    if (found)
                    {
                        // ADD OR PROCESS CONDITION IF MORE THAN ONE TYPE
                        crit.Add(new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.Or,
                                                                    0, // 0=NOT grouped 
                                                                    0, // 0=NOT grouped 
                                                                    entityTypeColumn,
                                                                    operater,
                                                                    fieldValue));
                    }
                }

                // An empty fieldValues array leaves crit empty, so no lookup runs and retVal stays
                // null.
                if (crit.Count > 0)
                {
                    SortCriteria[] criterias = ((sortByFieldName == null) ? SortBy_CompanyName : new SortCriteria[] { new SortCriteria((PropertyDescriptor)base.getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending) });

                    // NOW REDO LAST LOGICAL OPTO BE BASED ON BASEGROUP
                    crit[crit.Count - 1].LogicalOperator = LogicalOperator.None;

                    retVal = this.actfwk.Lookups.LookupCompaniesReplace(crit.ToArray()).GetCompanies(criterias);

                }
            }

            return retVal;
        }

        public CompanyList lookupCompanies_DateRange(string fieldName, DateTime? fromDate, DateTime? toDate, string sortByFieldName = null)
        {
            return lookupCompanies_DateRange(getCompanyFieldDescriptor(fieldName), fromDate, toDate, sortByFieldName);
        }

        /// <summary>
        /// A null descriptor returns null without querying. The four date cases are chosen in
        /// order: start only, end only, same day, then two different days. Both dates null match
        /// none of them, leave crit null, and also return null.
        /// </summary>
        public CompanyList lookupCompanies_DateRange(CompanyFieldDescriptor fd, DateTime? fromDate, DateTime? toDate, string sortByFieldName = null)
        {
            CompanyList retVal = null;

            // FIND COLUMN
            CriteriaColumn entityTypeColumn;

            bool found = (fd != null);

            if (found)
            {
                entityTypeColumn = this.actfwk.Lookups.GetCriteriaColumn(fd);

                // ADD OR PROCESS CONDITION IF MORE THAN ONE TYPE
                Criteria[] crit = null;

                {
                    // IF ONLY START DATE, LOOK FOR COMPANIES AFTER START DATE
                    if ((fromDate != null) && (toDate == null))
                    {

                        // "d" is the short date pattern of the current culture, so the time part
                        // is dropped and the comparison string follows the thread's culture
                        // settings.
                        crit = new Criteria[]{new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And,
                                                                        0, // 0=NOT grouped 
                                                                        0, // 0=NOT grouped 
                                                                        entityTypeColumn,
                                                                        Act.Framework.Lookups.OperatorEnum.GreaterThanOrEqual,
                                                                        fromDate.Value.ToString("d"))};
                    }
                    else
                    {
                        // IF ONLY END DATE, LOOK FOR COMPANIES BEFORE END DATE
                        if ((fromDate == null) && (toDate != null))
                        {
                            crit = new Criteria[]{new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.None,
                                                                        0, // 0=NOT grouped 
                                                                        0, // 0=NOT grouped 
                                                                        entityTypeColumn,
                                                                        Act.Framework.Lookups.OperatorEnum.LessThanOrEqual,
                                                                        toDate.Value.ToString("d"))};
                        }
                        else
                        {
                            // Comparing .Date ignores time of day, so two times on the same
                            // calendar day become one Equals test, not a range.
                            if (((fromDate != null) && (toDate != null)) && (fromDate.Value.Date == toDate.Value.Date))
                            {
                                // IF DATES HAVE THE SAME DATE, SEARCH FOR COMPANIES ON THIS DATE
                                crit = new Criteria[]{new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.None,
                                                                        0, // 0=NOT grouped 
                                                                        0, // 0=NOT grouped 
                                                                        entityTypeColumn,
                                                                        Act.Framework.Lookups.OperatorEnum.Equals,
                                                                        fromDate.Value.ToString("d"))};
                            }
                            else
                            {
                                // Here both dates are set and fall on different days, so the range
                                // is inclusive at both ends: on or after fromDate And on or before
                                // toDate. If fromDate is later than toDate, the criteria are still
                                // built unchanged.
                                if ((fromDate != null) && (toDate != null))
                                {
                                    //IF TWO DATES, SEARCH FOR DATES BETWEEN THESE DATES
                                    crit = new Criteria[]{new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And,
                                                                        0, // 0=NOT grouped 
                                                                        0, // 0=NOT grouped 
                                                                        entityTypeColumn,
                                                                        Act.Framework.Lookups.OperatorEnum.GreaterThanOrEqual,
                                                                        fromDate.Value.ToString("d")),
                                                          new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.None,
                                                                        0, // 0=NOT grouped 
                                                                        0, // 0=NOT grouped 
                                                                        entityTypeColumn,
                                                                        Act.Framework.Lookups.OperatorEnum.LessThanOrEqual,
                                                                        toDate.Value.ToString("d"))};
                                }
                            }
                        }
                    }
                }

                
                if (crit != null )
                {

                    // The sort is chosen only once criteria exist, so the sort field is not looked
                    // up when the method returns null.
                    SortCriteria[] criterias = ((sortByFieldName == null) ? SortBy_CompanyName : new SortCriteria[] { new SortCriteria((PropertyDescriptor)base.getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending) });

                    retVal = this.actfwk.Lookups.LookupCompaniesReplace(crit).GetCompanies(criterias);
                }

            }
            return retVal;


        }



        public CompanyList getCompanies_EditedAfter(DateTime editDate)
        {
            // Companies edited on or after editDate's day are returned, sorted by name.
            return this.lookupCompanies_DateRange(this.getCompanyFieldDescriptor("Edit Date"), new DateTime?(editDate), null, "Company Name");
        }


        /// <summary>
        /// Update is called before returning, so the caller gets a record whose name has been
        /// passed to the framework's Update. Nothing here checks for an existing company with the
        /// same name.
        /// </summary>
        public Company new_Company(string _CompanyName)
        {
            Company comp;

            Company retVal = null;

            comp = this.actfwk.Companies.CreateCompany();
            comp.Name = _CompanyName;
            comp.Update();
            retVal = comp;
            return retVal;
        }



        /// <summary>
        /// A fresh one-element array is built on every read, so callers may change the array they
        /// get without affecting later reads.
        /// </summary>
        public SortCriteria[] SortBy_CompanyName
        {
            get
            {
                CompanyFieldDescriptor fd = this.fdCompanyName;

                SortCriteria[] retVal = { new SortCriteria(fd, ListSortDirection.Ascending) };
                return retVal;
            }
        }

        /// <summary>
        /// The field is looked up by the name "Add date". A new ascending array is built on every
        /// read, just as in SortBy_CompanyName.
        /// </summary>
        public SortCriteria[] SortBy_CreateDate
        {
            get
            {
                SortCriteria[] retVal = { new SortCriteria((PropertyDescriptor)getFieldDescriptor("Add date"), ListSortDirection.Ascending) };
                return retVal;
            }
        }


    }

    
}
