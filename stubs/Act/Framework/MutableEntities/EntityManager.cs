// Stand-in for the Act! SDK: what every entity manager shares (field lookup, fetching and sorting records).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Act.Framework.Database;
using Act.Shared.Collections;

namespace Act.Framework.MutableEntities
{
    /// <summary>Base of the managers of each kind of entity: field descriptors and record fetching.</summary>
    public abstract partial class EntityManagerBase<TEntity, TDescriptor> : MutableEntityManager
        where TEntity : class
        where TDescriptor : FieldDescriptor
    {
        internal EntityManagerBase(ActFramework framework, string entity) : base(framework, entity) { }

        internal abstract TEntity Wrap(Record record);

        /// <summary>Every field of this kind of record.</summary>
        internal TDescriptor[] AllDescriptors()
        {
            return Framework.Descriptors(Entity).Cast<TDescriptor>().ToArray();
        }

        /// <summary>A field by name; the name type says which of its names is given (any when unspecified).</summary>
        internal TDescriptor FindDescriptor(string name, FieldNameType nameType)
        {
            FieldDefinition d = Framework.FindDefinition(Entity, name, nameType);
            return d == null ? null : (TDescriptor)Framework.Descriptor(d);
        }

        internal IEnumerable<Record> Records() { return Framework.Store.RecordsOf(Entity); }

        internal List<TEntity> Fetch(IEnumerable<Record> records, SortCriteria[] sort)
        {
            return SortCriteria.Apply(records, sort).Select(Wrap).ToList();
        }

        internal List<TEntity> FetchByID(SortCriteria[] sort, IEnumerable<Guid> ids)
        {
            HashSet<Guid> wanted = new HashSet<Guid>(ids ?? new Guid[0]);
            return Fetch(Records().Where(r => wanted.Contains(r.ID)), sort);
        }

        internal Record NewRecord() { return Framework.Store.NewRecord(Entity); }
    }
}

namespace Act.Shared.Collections
{
    /// <summary>Sort order of a fetched list: a field and a direction.</summary>
    public partial class SortCriteria
    {
        public SortCriteria(PropertyDescriptor property, ListSortDirection direction)
        {
            Property = property;
            Direction = direction;
        }

        public PropertyDescriptor Property { get; private set; }
        public ListSortDirection Direction { get; private set; }

        internal static IEnumerable<Record> Apply(IEnumerable<Record> records, SortCriteria[] sort)
        {
            List<Record> list = records.ToList();
            if (sort == null || sort.Length == 0) return list;
            IOrderedEnumerable<Record> ordered = null;
            foreach (SortCriteria c in sort.Where(s => s != null && s.Property is FieldDescriptor))
            {
                string column = ((FieldDescriptor)c.Property).ColumnName;
                Func<Record, object> key = r => r.Get(column);
                if (ordered == null)
                    ordered = c.Direction == ListSortDirection.Ascending ? list.OrderBy(key, ValueComparer.Instance) : list.OrderByDescending(key, ValueComparer.Instance);
                else
                    ordered = c.Direction == ListSortDirection.Ascending ? ordered.ThenBy(key, ValueComparer.Instance) : ordered.ThenByDescending(key, ValueComparer.Instance);
            }
            return ordered == null ? (IEnumerable<Record>)list : ordered.ToList();
        }
    }

    /// <summary>Orders stored values: empty first, then by value (text without case).</summary>
    internal sealed partial class ValueComparer : IComparer<object>
    {
        public static readonly ValueComparer Instance = new ValueComparer();

        public int Compare(object x, object y)
        {
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;
            if (x.GetType() == y.GetType() && x is IComparable && !(x is string)) return ((IComparable)x).CompareTo(y);
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.OrdinalIgnoreCase);
        }
    }
}
