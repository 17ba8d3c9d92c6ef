// Stand-in for the Act! SDK: pick lists (named lists of values that fields offer). A pick list is a record of
// entity "PickList" (NAME, DESCRIPTION, TYPE, LIMITTOLIST, MULTISELECT); its items are records of "PickListItem" (PICKLISTID,
// VALUE, DESCRIPTION). Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Database;

namespace Act.Framework.PickLists
{
    /// <summary>Kinds of pick list (each name the plug-ins pass).</summary>
    public enum PickListType { Basic, Text, PickList, User, UserDefined, Custom, Data }

    /// <summary>One value of a pick list.</summary>
    public partial class PickListItem
    {
        public PickListItem(object value, string description)
        {
            Value = value;
            Description = description ?? "";
        }

        public object Value { get; set; }
        public string Description { get; set; }

        public override string ToString() { return Convert.ToString(Value); }

        /// <summary>Two items are the same when their values are (text without case).</summary>
        public override bool Equals(object obj)
        {
            PickListItem o = obj as PickListItem;
            return o != null && string.Equals(Convert.ToString(o.Value), Convert.ToString(Value), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode() { return (Convert.ToString(Value) ?? "").ToLowerInvariant().GetHashCode(); }
    }

    /// <summary>The items of a pick list.</summary>
    public partial class PickListItemCollection : CollectionBase, IEnumerable<PickListItem>
    {
        internal IEnumerable<PickListItem> Items { get { return InnerList.Cast<PickListItem>(); } }

        public PickListItem this[int index] { get { return (PickListItem)InnerList[index]; } }
        public void Add(PickListItem item) { if (item != null) InnerList.Add(item); }
        public bool Contains(PickListItem item) { return InnerList.Contains(item); }

        /// <summary>The item whose value is the text (without case when <paramref name="ignoreCase"/>); null when none is.</summary>
        public PickListItem FindByStringValue(string value, bool ignoreCase)
        {
            return Items.FirstOrDefault(i => string.Equals(Convert.ToString(i.Value), value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        IEnumerator<PickListItem> IEnumerable<PickListItem>.GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>A named list of values; changes are stored by <c>PickLists.UpdatePickList</c>.</summary>
    public partial class PickList
    {
        internal const string EntityName = "PickList";
        internal const string ItemEntityName = "PickListItem";
        internal readonly Record Record;
        private readonly PickListItemCollection items = new PickListItemCollection();

        internal PickList(Record record, IEnumerable<Record> itemRecords)
        {
            Record = record;
            foreach (Record r in itemRecords) items.Add(new PickListItem(r.Get("VALUE"), r.GetString("DESCRIPTION")));
        }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } set { Record.Set("NAME", value); } }
        public string Description { get { return Record.GetString("DESCRIPTION"); } set { Record.Set("DESCRIPTION", value); } }

        public PickListType Type
        {
            get { PickListType t; return Enum.TryParse(Record.GetString("TYPE"), true, out t) ? t : PickListType.Basic; }
        }

        public bool LimitToList { get { return Record.GetString("LIMITTOLIST") == "True"; } set { Record.Set("LIMITTOLIST", value); } }
        public PickListItemCollection Items { get { return items; } }
        public override string ToString() { return Name; }
    }

    /// <summary>The pick lists of the database.</summary>
    public partial class PickListCollection : IEnumerable<PickList>
    {
        private readonly List<PickList> items;
        internal PickListCollection(IEnumerable<PickList> items) { this.items = items.ToList(); }
        public int Count { get { return items.Count; } }
        public PickList this[int index] { get { return items[index]; } }
        public IEnumerator<PickList> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>How a field uses its pick list.</summary>
    public partial class PickListFieldBindingInfo
    {
        internal PickListFieldBindingInfo(PickList list) { PickList = list; }
        public PickList PickList { get; private set; }
        public bool IsLimitToList { get { return PickList != null && PickList.LimitToList; } }
        public bool IsMultiSelect { get { return PickList != null && PickList.Record.GetString("MULTISELECT") == "True"; } }
    }

    /// <summary>What a control needs of the pick lists of fields.</summary>
    public partial interface IPickListControlSupport
    {
        PickListFieldBindingInfo GetPickListBindingInfo(FieldDescriptor field);
    }

    /// <summary>The pick lists of the database.</summary>
    public partial class PickListManager : IPickListControlSupport
    {
        private readonly ActFramework framework;
        internal PickListManager(ActFramework framework) { this.framework = framework; }

        private PickList Wrap(Record r)
        {
            return new PickList(r, framework.Store.RecordsOf(PickList.ItemEntityName).Where(i => i.GetGuid("PICKLISTID") == r.ID));
        }

        public PickListCollection GetPickLists() { return new PickListCollection(framework.Store.RecordsOf(PickList.EntityName).Select(Wrap)); }

        /// <summary>A pick list by name; null when there is none.</summary>
        public PickList GetPickList(string name)
        {
            Record r = framework.Store.RecordsOf(PickList.EntityName).FirstOrDefault(p => string.Equals(p.GetString("NAME"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : Wrap(r);
        }

        /// <summary>The pick list of a field; null when it has none.</summary>
        public PickList GetPickList(FieldDescriptor field)
        {
            return field == null || field.Definition.PickList == null ? null : GetPickList(field.Definition.PickList);
        }

        public PickListFieldBindingInfo GetPickListBindingInfo(FieldDescriptor field) { return new PickListFieldBindingInfo(GetPickList(field)); }

        public PickList CreatePickList(PickListType type, string name) { return CreatePickList(type, name, ""); }

        /// <summary>A new, stored pick list without items.</summary>
        public PickList CreatePickList(PickListType type, string name, string description)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A pick list needs a name.");
            if (GetPickList(name) != null) throw new InvalidOperationException("The pick list " + name + " already exists.");
            Record r = framework.Store.NewRecord(PickList.EntityName);
            r.Set("NAME", name);
            r.Set("DESCRIPTION", description ?? "");
            r.Set("TYPE", type.ToString());
            framework.Store.Store(r);
            return Wrap(r);
        }

        /// <summary>Stores the pick list and replaces its stored items with its items.</summary>
        public void UpdatePickList(PickList list)
        {
            ActStore s = framework.Store;
            s.Records.RemoveAll(i => string.Equals(i.Entity, PickList.ItemEntityName, StringComparison.OrdinalIgnoreCase) && i.GetGuid("PICKLISTID") == list.ID);
            foreach (PickListItem item in list.Items)
            {
                Record r = s.NewRecord(PickList.ItemEntityName);
                r.Set("PICKLISTID", list.ID);
                r.Set("VALUE", Convert.ToString(item.Value));
                r.Set("DESCRIPTION", item.Description);
                s.Records.Add(r);
                r.IsStored = true;
            }
            s.Store(list.Record);
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private PickLists.PickListManager pickLists;
        public PickLists.PickListManager PickLists { get { return pickLists ?? (pickLists = new PickLists.PickListManager(this)); } }
    }
}
