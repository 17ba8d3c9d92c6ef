// Stand-in for the Act! SDK: companies, their lists, field descriptors and manager. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Companies
{
    /// <summary>A company record.</summary>
    public partial class Company : MutableEntity
    {
        internal Company(ActFramework framework, Record record) : base(framework, record) { }

        public string Name
        {
            get { return Record.GetString("NAME"); }
            set { Framework.FindField(Record.Entity, "NAME").SetValue(this, value); }
        }

        public override string ToString() { return Name; }
    }

    /// <summary>A list of companies.</summary>
    public partial class CompanyList : MutableEntityList<Company>
    {
        internal CompanyList(IEnumerable<Company> items) : base(items) { }
    }

    /// <summary>A company field.</summary>
    public partial class CompanyFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal CompanyFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>Reaches the companies of the database.</summary>
    public partial class CompanyManager : EntityManagerBase<Company, CompanyFieldDescriptor>
    {
        internal const string EntityName = "Company";

        internal CompanyManager(ActFramework framework) : base(framework, EntityName) { }

        internal override Company Wrap(Record record) { return new Company(Framework, record); }

        public CompanyFieldDescriptor[] GetCompanyFieldDescriptors() { return AllDescriptors(); }

        /// <summary>The fields of the given types.</summary>
        public CompanyFieldDescriptor[] GetCompanyFieldDescriptors(FieldDataType[] types) { return AllDescriptors().Where(f => types != null && types.Contains(f.ACTFieldType)).ToArray(); }

        public CompanyFieldDescriptor GetCompanyFieldDescriptor(string name, FieldNameType nameType) { return FindDescriptor(name, nameType); }

        public CompanyFieldDescriptor GetCompanyFieldDescriptor(string name, bool isRealName) { return FindDescriptor(name, FieldNameType.Unspecified); }

        public CompanyList GetCompanies(SortCriteria[] sort) { return new CompanyList(Fetch(Records(), sort)); }

        public CompanyList GetCompaniesByID(SortCriteria[] sort, params Guid[] ids) { return new CompanyList(FetchByID(sort, ids)); }

        public CompanyList GetCompanyAsCompanyList(Company item) { return new CompanyList(item == null ? new Company[0] : new[] { item }); }

        /// <summary>A new company; it is stored when it is updated.</summary>
        public Company CreateCompany() { return Wrap(NewRecord()); }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Companies.CompanyManager companies;
        public Companies.CompanyManager Companies { get { return companies ?? (companies = new Companies.CompanyManager(this)); } }
    }
}

namespace Act.Framework.Companies
{
    public partial class Company
    {
        public Act.Framework.Contacts.ContactList GetContacts(SortCriteria[] sort)
        {
            return Framework.Contacts.GetContactsByID(sort, Framework.Store.Linked("CompanyContact", ID).ToArray());
        }

        public Act.Framework.Opportunities.OpportunityList GetOpportunities(SortCriteria[] sort)
        {
            return Framework.Opportunities.GetOpportunitiesByID(sort, Framework.Store.LinkedBack("OpportunityCompany", ID).ToArray());
        }
    }
}
