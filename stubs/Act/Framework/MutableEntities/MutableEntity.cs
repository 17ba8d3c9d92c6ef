// Stand-in for the Act! SDK: the editable entities (contacts, companies, groups, opportunities, custom entities),
// their field descriptors and lists, over the stand-in database. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.ComponentModel;
using Act.Framework.Database;

namespace Act.Framework.MutableEntities
{
    /// <summary>How a field is named when it is looked up.</summary>
    public enum FieldNameType
    {
        Unspecified, Alias, COLUMN_NAME, Column, ColumnName, Database, DatabaseIndependent, DatabaseRealName, DesignerName,
        Display, DisplayName, EntityNameWithInternalName, EntityNameWithTableColumnSyntax, InternalField, Local, MemberName,
        NAME_RAW, Name, NonLocal, PhysicalName, Programmer, ProgrammerFailIfNotFound, SQL, SqlColumnName, TableName, UserDescription,
    }

    public delegate void FieldChangedEventHandler(string fieldName);

    /// <summary>The field values of one entity.</summary>
    public partial class EntityFields
    {
        private readonly MutableEntity owner;
        internal EntityFields(MutableEntity owner) { this.owner = owner; }

        public event FieldChangedEventHandler FieldChanged;

        public int Count { get { return owner.Framework.Store.FieldsOf(owner.Record.Entity).Count(); } }

        /// <summary>The value of a field named by its table and column, column, or display name.</summary>
        public object this[string name, bool isRealName]
        {
            get
            {
                FieldDescriptor fd = owner.Framework.FindField(owner.Record.Entity, name);
                return fd == null ? null : fd.GetValue(owner);
            }
            set
            {
                FieldDescriptor fd = owner.Framework.FindField(owner.Record.Entity, name);
                if (fd == null) throw new ArgumentException("No field named " + name);
                fd.SetValue(owner, value);
            }
        }

        /// <summary>The value of a field named as the name type says.</summary>
        public object this[string name, FieldNameType nameType]
        {
            get
            {
                FieldDescriptor fd = FindByKind(name, nameType);
                return fd == null ? null : fd.GetValue(owner);
            }
            set
            {
                FieldDescriptor fd = FindByKind(name, nameType);
                if (fd == null) throw new ArgumentException("No field named " + name);
                fd.SetValue(owner, value);
            }
        }

        private FieldDescriptor FindByKind(string name, FieldNameType nameType)
        {
            FieldDefinition d = owner.Framework.Store.FieldsOf(owner.Record.Entity).FirstOrDefault(f =>
                nameType == FieldNameType.Display || nameType == FieldNameType.DisplayName || nameType == FieldNameType.Alias
                    ? string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase)
                    : string.Equals(f.Column, name, StringComparison.OrdinalIgnoreCase));
            return d != null ? owner.Framework.Descriptor(d) : owner.Framework.FindField(owner.Record.Entity, name);
        }

        internal void Raise(string name)
        {
            FieldChangedEventHandler h = FieldChanged;
            if (h != null) h(name);
        }
    }

    /// <summary>Base of every editable entity of the stand-in database.</summary>
    public abstract partial class MutableEntity : IRecordHolder, IEntity, Act.Shared.Collections.IData
    {
        internal readonly ActFramework Framework;
        internal readonly Record Record;
        private EntityFields fields;

        internal MutableEntity(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        Record IRecordHolder.Record { get { return Record; } }

        void IRecordHolder.OnFieldChanged(FieldDescriptor field, object oldValue, object newValue)
        {
            if (!Equals(oldValue, newValue)) Fields.Raise(field.Name);
        }

        public Guid ID { get { return Record.ID; } }

        public EntityFields Fields { get { return fields ?? (fields = new EntityFields(this)); } }

        public DateTime CreateDate { get { return Record.GetDate("CREATEDATE") ?? DateTime.MinValue; } }
        public DateTime EditDate { get { return Record.GetDate("EDITDATE") ?? DateTime.MinValue; } }

        /// <summary>Stores the entity (a new one is added), stamping its create and edit dates.</summary>
        public virtual void Update()
        {
            DateTime now = DateTime.Now;
            if (!Record.IsStored && Record.Get("CREATEDATE") == null) Record.Set("CREATEDATE", now);
            Record.Set("EDITDATE", now);
            Framework.Store.Store(Record);
        }

        public virtual void Delete() { Framework.Store.Remove(Record); }

        public override bool Equals(object obj)
        {
            MutableEntity other = obj as MutableEntity;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode() { return ID.GetHashCode(); }
    }

    /// <summary>A field of an editable entity.</summary>
    public partial class MutableEntityFieldDescriptor : DBFieldDescriptor
    {
        internal MutableEntityFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>A read-only list of entities, as the lookups and managers hand them out.</summary>
    public abstract partial class MutableEntityList<T> : MutableEntityList, Act.Shared.Collections.DataList<T>, IList where T : MutableEntity
    {
        internal readonly List<T> Items;

        internal MutableEntityList(IEnumerable<T> items) { Items = items == null ? new List<T>() : items.ToList(); }

        public T this[int index] { get { return Items[index]; } }
        public T[] ToArray() { return Items.ToArray(); }
        public bool Contains(T item) { return Items.Contains(item); }
        public int IndexOf(T item) { return Items.IndexOf(item); }

        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }

        object IList.this[int index] { get { return Items[index]; } set { throw new NotSupportedException(); } }
        bool IList.IsReadOnly { get { return true; } }
        bool IList.IsFixedSize { get { return true; } }
        int IList.Add(object value) { throw new NotSupportedException(); }
        void IList.Clear() { throw new NotSupportedException(); }
        bool IList.Contains(object value) { return Items.Contains(value as T); }
        int IList.IndexOf(object value) { return Items.IndexOf(value as T); }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value) { throw new NotSupportedException(); }
        void IList.RemoveAt(int index) { throw new NotSupportedException(); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return Items; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)Items).CopyTo(array, index); }
    }
}

namespace Act.Framework.ComponentModel
{
    /// <summary>A field descriptor of a database table.</summary>
    public partial class DBFieldDescriptor : FieldDescriptor
    {
        internal DBFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }
}
