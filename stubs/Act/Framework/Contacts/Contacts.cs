// Stand-in for the Act! SDK: contacts, their lists, field descriptors and manager. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
    /// <summary>A contact record.</summary>
    public partial class Contact : MutableEntity
    {
        internal Contact(ActFramework framework, Record record) : base(framework, record) { }

        public string FullName
        {
            get
            {
                string full = Record.GetString("FULLNAME");
                if (!string.IsNullOrEmpty(full)) return full;
                return (Record.GetString("FIRSTNAME") + " " + Record.GetString("LASTNAME")).Trim();
            }
            set { Record.Set("FULLNAME", value); }
        }

        public string FirstName { get { return Record.GetString("FIRSTNAME"); } }
        public string LastName { get { return Record.GetString("LASTNAME"); } }
        public string Company { get { return Record.GetString("COMPANYNAME"); } }
        public Guid CompanyID { get { return Record.GetGuid("COMPANYID"); } }
        public string EmailAddress { get { return Record.GetString("EMAIL"); } }
        public Guid RecordManagerID { get { return Record.GetGuid("RECORDMANAGERID"); } }

        public override string ToString() { return FullName; }
    }

    /// <summary>A list of contacts.</summary>
    public partial class ContactList : MutableEntityList<Contact>
    {
        internal ContactList(IEnumerable<Contact> items) : base(items) { }
    }

    /// <summary>A contact field.</summary>
    public partial class ContactFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal ContactFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>Reaches the contacts of the database.</summary>
    public partial class ContactManager : EntityManagerBase<Contact, ContactFieldDescriptor>
    {
        internal const string EntityName = "Contact";

        internal ContactManager(ActFramework framework) : base(framework, EntityName) { }

        internal override Contact Wrap(Record record) { return new Contact(Framework, record); }

        public ContactFieldDescriptor[] GetContactFieldDescriptors() { return AllDescriptors(); }

        /// <summary>The fields of the given types.</summary>
        public ContactFieldDescriptor[] GetContactFieldDescriptors(FieldDataType[] types) { return AllDescriptors().Where(f => types != null && types.Contains(f.ACTFieldType)).ToArray(); }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name, FieldNameType nameType)
        {
            return FindDescriptor(name, nameType);
        }

        /// <summary>A field by its real name ("TABLE.COLUMN") when <paramref name="isRealName"/>, else by any of its names.</summary>
        public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool isRealName)
        {
            return FindDescriptor(name, FieldNameType.Unspecified);
        }

        /// <summary>A field by any of its names.</summary>
        public ContactFieldDescriptor GetContactFieldDescriptor(string name) { return FindDescriptor(name, FieldNameType.Unspecified); }

        public ContactList GetContacts(SortCriteria[] sort) { return new ContactList(Fetch(Records(), sort)); }

        public ContactList GetContactsByID(SortCriteria[] sort, params Guid[] ids) { return new ContactList(FetchByID(sort, ids)); }

        public ContactList GetContactAsContactList(Contact contact) { return new ContactList(contact == null ? new Contact[0] : new[] { contact }); }

        /// <summary>A new contact; it is stored when it is updated.</summary>
        public Contact CreateContact() { return Wrap(NewRecord()); }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Contacts.ContactManager contacts;
        public Contacts.ContactManager Contacts { get { return contacts ?? (contacts = new Contacts.ContactManager(this)); } }
    }
}

namespace Act.Framework.Contacts
{
    public partial class Contact
    {
        /// <summary>Links the contact to the company (COMPANYID, COMPANYNAME and the CompanyContact link); null unlinks it.</summary>
        public void SetCompanyLink(Act.Framework.Companies.Company company)
        {
            Guid old = CompanyID;
            if (old != Guid.Empty) Framework.Store.RemoveLink("CompanyContact", old, ID);
            Record.Set("COMPANYID", company == null ? (object)null : company.ID);
            if (company != null)
            {
                Record.Set("COMPANYNAME", company.Name);
                Framework.Store.AddLink("CompanyContact", company.ID, ID);
            }
        }

        public Act.Framework.Opportunities.OpportunityList GetOpportunities(SortCriteria[] sort)
        {
            return Framework.Opportunities.GetOpportunitiesByID(sort, Framework.Store.LinkedBack("OpportunityContact", ID).ToArray());
        }

        /// <summary>The opportunities linked to the contact that meet the filters.</summary>
        public Act.Framework.Opportunities.OpportunityList GetOpportunities(SortCriteria[] sort, IFilterCriteria[] filters)
        {
            HashSet<Guid> linked = new HashSet<Guid>(Framework.Store.LinkedBack("OpportunityContact", ID));
            IEnumerable<Record> rows = Framework.Opportunities.Records().Where(r => linked.Contains(r.ID));
            return new Act.Framework.Opportunities.OpportunityList(Framework.Opportunities.Fetch(Filters.Apply(rows, filters), sort));
        }
    }

    public partial class ContactManager
    {
        internal const string SecondaryEntityName = "SecondaryContact";

        /// <summary>The contacts that are users' own records (My Records).</summary>
        public ContactList GetContactsUsers(SortCriteria[] sort)
        {
            return GetContactsByID(sort, Framework.Store.RecordsOf("User").Select(u => u.GetGuid("CONTACTID")).ToArray());
        }

        /// <summary>The company the contact is linked to; null when it has none.</summary>
        public Act.Framework.Companies.Company GetLinkedCompany(Contact contact)
        {
            Record r = contact == null ? null : Framework.Store.Find(Act.Framework.Companies.CompanyManager.EntityName, contact.CompanyID);
            return r == null ? null : Framework.Companies.Wrap(r);
        }

        public ContactFieldDescriptor GetRecordManagerFieldDescriptor() { return FindDescriptor("RECORDMANAGER", FieldNameType.Column); }

        /// <summary>The fields of secondary contacts (entity "SecondaryContact").</summary>
        public ContactFieldDescriptor[] GetSecondaryContactFieldDescriptors()
        {
            return Framework.Descriptors(SecondaryEntityName).Cast<ContactFieldDescriptor>().ToArray();
        }
    }
}
