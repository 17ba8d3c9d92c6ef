// Stand-in for the Act! SDK: what the managers of editable entities share (field descriptors by kind, accessors,
// record access), the non-generic list base, and the data-list interfaces the plug-ins cast lists to. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Shared.Collections;

namespace Act.Framework.MutableEntities
{
    /// <summary>Who may reach a record: a user or a team.</summary>
    public enum AccessorType { User, Team }

    /// <summary>How widely a record can be reached.</summary>
    public enum AccessType { Normal, EveryoneCanAccess, ReadAndWrite, Limited }

    /// <summary>A user or team that may reach records.</summary>
    public partial class Accessor
    {
        public static readonly Accessor Empty = new Accessor(Guid.Empty, "", AccessorType.User);

        internal Accessor(Guid id, string name, AccessorType type)
        {
            ID = id;
            Name = name;
            AccessorType = type;
        }

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public AccessorType AccessorType { get; private set; }
        public override string ToString() { return Name; }
    }

    /// <summary>The text size of a character field.</summary>
    public partial class StringSizeAttribute : FieldDescriptorAttribute
    {
        public StringSizeAttribute(int size) { Size = size; }
        public int Size { get; private set; }
        internal override FieldProperty Property { get { return FieldProperty.Length; } }
    }

    /// <summary>Base of the managers of every kind of editable entity.</summary>
    public abstract partial class MutableEntityManager
    {
        internal readonly ActFramework Framework;
        internal readonly string Entity;

        internal MutableEntityManager(ActFramework framework, string entity)
        {
            Framework = framework;
            Entity = entity;
        }

        internal const string AccessorLink = "Accessor";

        /// <summary>Every user and team of the database, as accessors.</summary>
        public Accessor[] GetAccessors()
        {
            return Framework.Store.RecordsOf("User").Select(u => new Accessor(u.ID, u.GetString("NAME"), AccessorType.User))
                .Concat(Framework.Store.RecordsOf("Team").Select(t => new Accessor(t.ID, t.GetString("NAME"), AccessorType.Team)))
                .ToArray();
        }

        /// <summary>The accessors of the given users and teams.</summary>
        public Accessor[] GetAccessors(Guid[] ids)
        {
            HashSet<Guid> wanted = new HashSet<Guid>(ids ?? new Guid[0]);
            return GetAccessors().Where(a => wanted.Contains(a.ID)).ToArray();
        }

        /// <summary>Limits the entity to the given accessors (stored as links from the entity).</summary>
        public void SetAccessors(MutableEntity entity, Accessor[] accessors)
        {
            ActStore s = Framework.Store;
            s.Links.RemoveAll(l => l.Kind == AccessorLink && l.From == entity.ID);
            foreach (Accessor a in accessors ?? new Accessor[0])
            {
                if (a != null && a.ID != Guid.Empty) s.AddLink(AccessorLink, entity.ID, a.ID);
            }
            entity.Record.Set("ACCESSTYPE", accessors != null && accessors.Length > 0 ? AccessType.Limited.ToString() : AccessType.EveryoneCanAccess.ToString());
            s.Store(entity.Record);
        }

        /// <summary>Every field of this kind of record.</summary>
        public DBFieldDescriptor[] GetFieldDescriptors() { return Framework.Descriptors(Entity).Cast<DBFieldDescriptor>().ToArray(); }

        public MutableEntityFieldDescriptor[] GetMutableEntityFieldDescriptors()
        {
            return Framework.Descriptors(Entity).OfType<MutableEntityFieldDescriptor>().ToArray();
        }

        /// <summary>The primary fields (those copied to a duplicate and that must hold a value).</summary>
        public MutableEntityFieldDescriptor[] GetPrimaryFieldDescriptors()
        {
            return Framework.Store.FieldsOf(Entity).Where(f => f.IsPrimary).Select(Framework.Descriptor).OfType<MutableEntityFieldDescriptor>().ToArray();
        }

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name, bool isRealName)
        {
            return FindField(name, FieldNameType.Unspecified);
        }

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name, FieldNameType nameType)
        {
            return FindField(name, nameType);
        }

        /// <summary>A field by name; the name type says which of its names is given (any when unspecified).</summary>
        internal MutableEntityFieldDescriptor FindField(string name, FieldNameType nameType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            FieldDefinition d = Framework.FindDefinition(Entity, name, nameType);
            return d == null ? null : Framework.Descriptor(d) as MutableEntityFieldDescriptor;
        }
    }

    /// <summary>Any list of editable entities.</summary>
    public abstract partial class MutableEntityList
    {
        internal abstract IEnumerable<MutableEntity> Entities { get; }

        public int Count { get { return Entities.Count(); } }
    }

    public abstract partial class MutableEntityList<T>
    {
        internal override IEnumerable<MutableEntity> Entities { get { return Items; } }

        bool DataList.Contains(object item) { return Items.Contains(item as T); }

        /// <summary>Orders the list by the given fields.</summary>
        public void Sort(SortCriteria[] sort)
        {
            Dictionary<Record, T> byRecord = Items.ToDictionary(i => i.Record);
            List<T> sorted = SortCriteria.Apply(Items.Select(i => i.Record), sort).Select(r => byRecord[r]).ToList();
            Items.Clear();
            Items.AddRange(sorted);
        }
    }
}

namespace Act.Shared.Collections
{
    /// <summary>A record that a data list holds.</summary>
    public partial interface IData
    {
    }

    /// <summary>A list of records, as the plug-ins reach it without its item type.</summary>
    public partial interface DataList : IEnumerable
    {
        int Count { get; }
        bool Contains(object item);
    }

    /// <summary>A list of records of one kind (a list of contacts is also a list of <see cref="IData"/>).</summary>
    public partial interface DataList<out T> : DataList, IEnumerable<T>
    {
        void Sort(SortCriteria[] sort);
    }
}

namespace Act.Framework.MutableEntities
{
    public abstract partial class MutableEntity
    {
        /// <summary>The user who manages the record (RECORDMANAGERID).</summary>
        public Guid RecordManagerID { get { return Record.GetGuid("RECORDMANAGERID"); } }

        /// <summary>The name of the user who manages the record.</summary>
        public string RecordManager
        {
            get
            {
                Record u = Framework.Store.Find("User", RecordManagerID);
                return u == null ? Record.GetString("RECORDMANAGER") : u.GetString("NAME");
            }
        }

        /// <summary>The name of the user who created the record (CREATEUSERID; the record manager when it was not noted).</summary>
        public string RecordCreator
        {
            get
            {
                Guid g = Record.GetGuid("CREATEUSERID");
                Record u = Framework.Store.Find("User", g == Guid.Empty ? RecordManagerID : g);
                return u == null ? "" : u.GetString("NAME");
            }
        }

        public void SetRecordManager(Act.Framework.Users.User user)
        {
            Record.Set("RECORDMANAGERID", user == null ? (object)null : user.ID);
            Record.Set("RECORDMANAGER", user == null ? null : user.DisplayName);
        }

        /// <summary>Who may reach the record; a limited record lists its accessors (see MutableEntityManager.SetAccessors).</summary>
        public AccessType AccessType
        {
            get { AccessType t; return Enum.TryParse(Record.GetString("ACCESSTYPE"), out t) ? t : AccessType.Normal; }
            set { Record.Set("ACCESSTYPE", value.ToString()); }
        }

        public bool IsLimitedAccess() { return AccessType == AccessType.Limited; }

        public override string ToString() { return Record.GetString("NAME"); }
    }
}
