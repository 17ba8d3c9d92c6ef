// Stand-in for the Act! SDK: the schema side of the database (fields added, renamed and deleted, address blocks,
// the database lock). Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Act.Framework.CustomEntities;

namespace Act.Framework.Database
{
    /// <summary>A pick list on a field.</summary>
    public partial class PickListAttribute : FieldDescriptorAttribute
    {
        /// <summary>The four flags are kept as the callers pass them; the stand-in uses the list only.</summary>
        public PickListAttribute(Act.Framework.PickLists.PickList pickList, bool option1, bool option2, bool option3, bool option4)
        {
            PickListName = pickList == null ? null : pickList.Name;
        }

        internal PickListAttribute(string pickListName) { PickListName = pickListName; }

        public string PickListName { get; private set; }
        internal override FieldProperty Property { get { return FieldProperty.PickList; } }
    }

    /// <summary>The fields of one kind of record.</summary>
    public partial class FieldDescriptorCollection : ReadOnlyCollectionBase, IEnumerable<FieldDescriptor>
    {
        internal FieldDescriptorCollection(IEnumerable<FieldDescriptor> items) { foreach (FieldDescriptor f in items) InnerList.Add(f); }

        public FieldDescriptor this[int index] { get { return (FieldDescriptor)InnerList[index]; } }
        IEnumerator<FieldDescriptor> IEnumerable<FieldDescriptor>.GetEnumerator() { return InnerList.Cast<FieldDescriptor>().GetEnumerator(); }
    }

    /// <summary>Adds, changes and removes fields of the database.</summary>
    public partial class FieldManager
    {
        private readonly ActFramework framework;
        internal FieldManager(ActFramework framework) { this.framework = framework; }

        internal static string EntityOf(Act.Framework.RecordType recordType)
        {
            // The two optional address record kinds are the groups' and the opportunities' (002 reads the address
            // blocks of Contact, Company, Optional1 and Optional2 for its contact, company, group and opportunity jobs).
            if (recordType == Act.Framework.RecordType.Optional1) return "Group";
            if (recordType == Act.Framework.RecordType.Optional2) return "Opportunity";
            return recordType.ToString();
        }

        /// <summary>A field not yet in the database: its table is its record kind's, its column its name in capitals.</summary>
        internal static FieldDefinition NewDefinition(string name, string alias, Act.Framework.RecordType recordType, FieldDataType type)
        {
            StringBuilder column = new StringBuilder();
            foreach (char c in (name ?? "").Trim().ToUpperInvariant()) column.Append(char.IsLetterOrDigit(c) ? c : '_');
            return new FieldDefinition
            {
                Entity = EntityOf(recordType),
                Column = column.ToString(),
                DisplayName = name,
                Alias = alias,
                Type = type,
                IsCustom = true,
            };
        }

        public FieldDescriptorCollection GetFields(Act.Framework.RecordType recordType)
        {
            return new FieldDescriptorCollection(framework.Descriptors(EntityOf(recordType)));
        }

        public FieldDescriptorCollection GetFields(CustomEntityDescriptor entity)
        {
            return new FieldDescriptorCollection(framework.Descriptors(entity.Name));
        }

        /// <summary>Stores a new or changed field (length, default value and pick list from its attributes).</summary>
        public void Save(FieldDescriptor field)
        {
            ActStore s = framework.Store;
            FieldDefinition d = field.Definition;
            if (string.IsNullOrEmpty(d.Column)) throw new ArgumentException("A field needs a name.");
            if (!s.Fields.Contains(d))
            {
                FieldDefinition first = s.FieldsOf(d.Entity).FirstOrDefault();
                if (string.IsNullOrEmpty(d.Table)) d.Table = first != null ? first.Table : "TBL_" + d.Entity.ToUpperInvariant();
                if (s.FieldsOf(d.Entity).Any(f => string.Equals(f.Column, d.Column, StringComparison.OrdinalIgnoreCase)
                                                || string.Equals(f.DisplayName, d.DisplayName, StringComparison.OrdinalIgnoreCase)))
                    throw new InvalidOperationException("The field " + d.DisplayName + " already exists.");
            }
            LengthAttribute length = field.Attributes[FieldProperty.Length] as LengthAttribute;
            if (length != null) d.Length = length.Length;
            DefaultValueAttribute def = field.Attributes[FieldProperty.DefaultValue] as DefaultValueAttribute;
            if (def != null) d.DefaultValue = ActStoreValues.Coerce(def.DefaultValue, d.Type);
            PickListAttribute pick = (field.Attributes[FieldProperty.PickList] ?? field.Attributes[FieldProperty.DropdownList]) as PickListAttribute;
            if (pick != null) d.PickList = pick.PickListName;
            if (!s.Fields.Contains(d)) s.Fields.Add(d);
            s.Save();
        }

        /// <summary>Removes a custom field and its values.</summary>
        public void Delete(FieldDescriptor field)
        {
            if (!field.IsRemovable) throw new InvalidOperationException("The field " + field.DisplayName + " cannot be removed.");
            ActStore s = framework.Store;
            s.Fields.Remove(field.Definition);
            foreach (Record r in s.RecordsOf(field.Definition.Entity)) r.Values.Remove(field.ColumnName);
            s.Save();
        }

        internal static Guid AddressTemplateID(ActFramework f, FieldDefinition d)
        {
            if (d.AddressTemplate == null || f == null || !f.IsLoggedOn) return Guid.Empty;
            Record t = f.Store.RecordsOf(AddressTemplate.EntityName).FirstOrDefault(r =>
                string.Equals(r.GetString("NAME"), d.AddressTemplate, StringComparison.OrdinalIgnoreCase)
                && string.Equals(r.GetString("ENTITY"), d.Entity, StringComparison.OrdinalIgnoreCase));
            return t == null ? Guid.Empty : t.ID;
        }
    }

    /// <summary>An address block of a kind of record (the fields that name it hold one address).</summary>
    public partial class AddressTemplate
    {
        internal const string EntityName = "AddressTemplate";
        internal readonly Record Record;
        internal AddressTemplate(Record record) { Record = record; }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } }
        public override string ToString() { return Name; }
    }

    public partial class AddressTemplateCollection : IEnumerable<AddressTemplate>
    {
        private readonly List<AddressTemplate> items;
        internal AddressTemplateCollection(IEnumerable<AddressTemplate> items) { this.items = items.ToList(); }
        public int Count { get { return items.Count; } }
        public IEnumerator<AddressTemplate> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>The templates of the database (address blocks).</summary>
    public partial class TemplateManager
    {
        private readonly ActFramework framework;
        internal TemplateManager(ActFramework framework) { this.framework = framework; }

        public AddressTemplateCollection GetAddressTemplates(Act.Framework.RecordType recordType)
        {
            string entity = FieldManager.EntityOf(recordType);
            return new AddressTemplateCollection(framework.Store.RecordsOf(AddressTemplate.EntityName)
                .Where(r => string.Equals(r.GetString("ENTITY"), entity, StringComparison.OrdinalIgnoreCase))
                .Select(r => new AddressTemplate(r)));
        }
    }

    /// <summary>The database lock that schema changes take.</summary>
    public partial class DatabaseManager
    {
        private readonly ActFramework framework;
        internal DatabaseManager(ActFramework framework) { this.framework = framework; }

        /// <summary>True when no other session holds the database: the stand-in has one session, so unless another lock stands.</summary>
        public bool CanILockImmediately() { return framework.Store.Lock == null || framework.Store.Lock.Owner == framework.currentUserId; }

        public void LockDatabase(Act.Framework.DatabaseLockReason reason, string description)
        {
            if (!CanILockImmediately()) throw new InvalidOperationException("The database is locked by another user.");
            framework.Store.Lock = new DatabaseLock { Owner = framework.currentUserId, Reason = reason, Description = description };
        }

        public void UnlockDatabase() { framework.Store.Lock = null; }
    }

    /// <summary>A lock held on the database.</summary>
    internal sealed partial class DatabaseLock
    {
        public Guid Owner;
        public Act.Framework.DatabaseLockReason Reason;
        public string Description;
    }

    internal sealed partial class ActStore
    {
        /// <summary>The lock held on the database, if any (not written to the file).</summary>
        public DatabaseLock Lock;
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private global::Act.Framework.Database.FieldManager fields;
        private global::Act.Framework.Database.DatabaseManager database;
        private global::Act.Framework.Database.TemplateManager templates;

        public global::Act.Framework.Database.FieldManager Fields { get { return fields ?? (fields = new global::Act.Framework.Database.FieldManager(this)); } }
        public global::Act.Framework.Database.DatabaseManager Database { get { return database ?? (database = new global::Act.Framework.Database.DatabaseManager(this)); } }
        public global::Act.Framework.Database.TemplateManager Templates { get { return templates ?? (templates = new global::Act.Framework.Database.TemplateManager(this)); } }
    }
}
