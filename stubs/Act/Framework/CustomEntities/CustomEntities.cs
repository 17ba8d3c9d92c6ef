// Stand-in for the Act! SDK: custom entities (tables the database adds: the products of opportunities, and
// custom sub-entities kept beside contacts, companies, groups and opportunities). Called members only.
// A custom sub-entity table is a record of entity "CustomEntity" (NAME, DISPLAYNAME); its rows are records of
// entity NAME; its links to contacts/companies/groups/opportunities are links of kind "SubEntityContact",
// "SubEntityCompany", "SubEntityGroup", "SubEntityOpportunity" from the row to the parent.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Shared.Collections;

namespace Act.Framework.CustomEntities
{
    /// <summary>A row of a custom entity.</summary>
    public abstract partial class CustomEntity : MutableEntity
    {
        internal CustomEntity(ActFramework framework, Record record) : base(framework, record) { }
    }

    /// <summary>A row of a custom sub-entity table, linked to contacts, companies, groups and opportunities.</summary>
    public partial class CustomSubEntity : CustomEntity
    {
        internal CustomSubEntity(ActFramework framework, Record record) : base(framework, record) { }

        /// <summary>The name of its table.</summary>
        public string EntityName { get { return Record.Entity; } }

        internal static string LinkKind(string parentEntity) { return "SubEntity" + parentEntity; }

        private IEnumerable<Guid> Parents(string entity) { return Framework.Store.Linked(LinkKind(entity), ID); }

        private void SetParents(string entity, IEnumerable<MutableEntity> parents)
        {
            string kind = LinkKind(entity);
            Framework.Store.Links.RemoveAll(l => l.Kind == kind && l.From == ID);
            foreach (MutableEntity p in parents ?? new MutableEntity[0]) Framework.Store.AddLink(kind, ID, p.ID);
            if (Record.IsStored) Framework.Store.Save();
        }

        public ContactList GetContacts(SortCriteria[] sort) { return Framework.Contacts.GetContactsByID(sort, Parents(ContactManager.EntityName).ToArray()); }
        public CompanyList GetCompanies(SortCriteria[] sort) { return Framework.Companies.GetCompaniesByID(sort, Parents(CompanyManager.EntityName).ToArray()); }
        public GroupList GetGroups(SortCriteria[] sort) { return Framework.Groups.GetGroupsByID(sort, Parents(GroupManager.EntityName).ToArray()); }
        public OpportunityList GetOpportunities(SortCriteria[] sort) { return Framework.Opportunities.GetOpportunitiesByID(sort, Parents(OpportunityManager.EntityName).ToArray()); }

        public void SetContacts(ContactList contacts) { SetParents(ContactManager.EntityName, contacts); }
        public void SetCompanies(CompanyList companies) { SetParents(CompanyManager.EntityName, companies); }
        public void ClearContacts() { SetParents(ContactManager.EntityName, null); }
    }

    /// <summary>A list of custom entity rows.</summary>
    public partial class CustomEntityList<T> : MutableEntityList<T> where T : CustomEntity
    {
        internal CustomEntityList(IEnumerable<T> items) : base(items) { }
    }

    /// <summary>A field of a custom entity.</summary>
    public partial class CustomEntityFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal CustomEntityFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>Describes one custom entity table.</summary>
    public partial class CustomEntityDescriptor
    {
        internal const string EntityName = "CustomEntity";
        internal readonly Record Record;

        internal CustomEntityDescriptor(Record record) { Record = record; }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } }
        public string DisplayName { get { string d = Record.GetString("DISPLAYNAME"); return d.Length > 0 ? d : Name; } }
        public override string ToString() { return DisplayName; }
    }

    /// <summary>Reaches the rows and fields of one custom entity.</summary>
    public abstract partial class CustomEntityManager<T> : EntityManagerBase<T, CustomEntityFieldDescriptor> where T : CustomEntity
    {
        internal CustomEntityManager(ActFramework framework, string entity) : base(framework, entity) { }

        public CustomEntityFieldDescriptor[] GetCustomEntityFieldDescriptors() { return AllDescriptors(); }

        public CustomEntityFieldDescriptor[] GetCustomEntityFieldDescriptors(FieldDataType[] types)
        {
            HashSet<FieldDataType> wanted = new HashSet<FieldDataType>(types ?? new FieldDataType[0]);
            return AllDescriptors().Where(d => wanted.Contains(d.ACTFieldType)).ToArray();
        }

        public CustomEntityFieldDescriptor GetCustomEntityFieldDescriptor(string name, FieldNameType nameType) { return FindDescriptor(name, nameType); }

        /// <summary>A new row; it is stored when it is updated.</summary>
        public T CreateCustomEntity() { return Wrap(NewRecord()); }

        public CustomEntityList<T> GetCustomEntities(SortCriteria[] sort) { return new CustomEntityList<T>(Fetch(Records(), sort)); }

        public CustomEntityList<T> GetCustomEntities(SortCriteria[] sort, IFilterCriteria[] filters) { return new CustomEntityList<T>(Fetch(Filters.Apply(Records(), filters), sort)); }

        public CustomEntityList<T> GetCustomEntitiesByID(SortCriteria[] sort, params Guid[] ids) { return new CustomEntityList<T>(FetchByID(sort, ids)); }

        public void DeleteCustomEntity(T entity) { if (entity != null) entity.Delete(); }
    }

    /// <summary>Reaches the rows of one custom sub-entity table.</summary>
    public partial class CustomSubEntityManager<T> : CustomEntityManager<T> where T : CustomSubEntity
    {
        internal CustomSubEntityManager(ActFramework framework, string entity) : base(framework, entity) { }

        internal override T Wrap(Record record) { return (T)new CustomSubEntity(Framework, record); }

        private CustomEntityList<T> RowsOf(MutableEntity parent, SortCriteria[] sort, IFilterCriteria[] filters)
        {
            IEnumerable<Record> rows = Records();
            if (parent != null)
            {
                HashSet<Guid> linked = new HashSet<Guid>(Framework.Store.LinkedBack(CustomSubEntity.LinkKind(parent.Record.Entity), parent.ID));
                rows = rows.Where(r => linked.Contains(r.ID));
            }
            return new CustomEntityList<T>(Fetch(Filters.Apply(rows, filters), sort));
        }

        public CustomEntityList<T> GetCustomSubEntities(MutableEntity parent, SortCriteria[] sort) { return RowsOf(parent, sort, null); }
        public CustomEntityList<T> GetCustomSubEntities(MutableEntity parent, SortCriteria[] sort, IFilterCriteria[] filters) { return RowsOf(parent, sort, filters); }
        public CustomEntityList<T> GetCustomSubEntities(SortCriteria[] sort, IFilterCriteria[] filters) { return RowsOf(null, sort, filters); }
    }

    /// <summary>The custom entity tables of the database.</summary>
    public partial class CustomEntityDescriptorManager
    {
        private readonly ActFramework framework;
        internal CustomEntityDescriptorManager(ActFramework framework) { this.framework = framework; }

        /// <summary>Every custom sub-entity table.</summary>
        public CustomEntityDescriptor[] GetCustomSubEntities()
        {
            return framework.Store.RecordsOf(CustomEntityDescriptor.EntityName).Select(r => new CustomEntityDescriptor(r)).ToArray();
        }

        /// <summary>A table by its name or display name (null when there is none).</summary>
        public CustomEntityDescriptor GetCustomEntityDescriptor(string name)
        {
            return GetEntityDescriptor(name) ?? GetCustomSubEntities().FirstOrDefault(d => string.Equals(d.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A table by its name (null when there is none).</summary>
        public CustomEntityDescriptor GetEntityDescriptor(string name)
        {
            return GetCustomSubEntities().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public CustomSubEntityManager<T> GetSubEntityManager<T>(CustomEntityDescriptor descriptor) where T : CustomSubEntity
        {
            return new CustomSubEntityManager<T>(framework, descriptor.Name);
        }

        /// <summary>Removes the table: its rows, its fields and its description.</summary>
        public void DeleteCustomEntity(CustomEntityDescriptor descriptor)
        {
            ActStore s = framework.Store;
            foreach (Record r in s.RecordsOf(descriptor.Name).ToList())
            {
                s.Records.Remove(r);
                s.Links.RemoveAll(l => l.From == r.ID || l.To == r.ID);
            }
            s.Fields.RemoveAll(f => string.Equals(f.Entity, descriptor.Name, StringComparison.OrdinalIgnoreCase));
            s.Remove(descriptor.Record);
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private CustomEntities.CustomEntityDescriptorManager customEntities;
        public CustomEntities.CustomEntityDescriptorManager CustomEntities { get { return customEntities ?? (customEntities = new CustomEntities.CustomEntityDescriptorManager(this)); } }
    }
}
