// Stand-in for the Act! SDK: groups, their lists, field descriptors and manager. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Groups
{
    /// <summary>A group record.</summary>
    public partial class Group : MutableEntity
    {
        internal Group(ActFramework framework, Record record) : base(framework, record) { }

        public string Name
        {
            get { return Record.GetString("NAME"); }
            set { Framework.FindField(Record.Entity, "NAME").SetValue(this, value); }
        }

        public override string ToString() { return Name; }
    }

    /// <summary>A list of groups.</summary>
    public partial class GroupList : MutableEntityList<Group>
    {
        internal GroupList(IEnumerable<Group> items) : base(items) { }
    }

    /// <summary>A group field.</summary>
    public partial class GroupFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal GroupFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>Reaches the groups of the database.</summary>
    public partial class GroupManager : EntityManagerBase<Group, GroupFieldDescriptor>
    {
        internal const string EntityName = "Group";

        internal GroupManager(ActFramework framework) : base(framework, EntityName) { }

        internal override Group Wrap(Record record) { return new Group(Framework, record); }

        public GroupFieldDescriptor[] GetGroupFieldDescriptors() { return AllDescriptors(); }

        /// <summary>The fields of the given types.</summary>
        public GroupFieldDescriptor[] GetGroupFieldDescriptors(FieldDataType[] types) { return AllDescriptors().Where(f => types != null && types.Contains(f.ACTFieldType)).ToArray(); }

        public GroupFieldDescriptor GetGroupFieldDescriptor(string name, FieldNameType nameType) { return FindDescriptor(name, nameType); }

        public GroupFieldDescriptor GetGroupFieldDescriptor(string name, bool isRealName) { return FindDescriptor(name, FieldNameType.Unspecified); }

        public GroupList GetGroups(SortCriteria[] sort) { return new GroupList(Fetch(Records(), sort)); }

        public GroupList GetGroupsByID(SortCriteria[] sort, params Guid[] ids) { return new GroupList(FetchByID(sort, ids)); }

        public GroupList GetGroupAsGroupList(Group item) { return new GroupList(item == null ? new Group[0] : new[] { item }); }

        /// <summary>A new group; it is stored when it is updated.</summary>
        public Group CreateGroup() { return Wrap(NewRecord()); }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Groups.GroupManager groups;
        public Groups.GroupManager Groups { get { return groups ?? (groups = new Groups.GroupManager(this)); } }
    }
}

namespace Act.Framework.Groups
{
    public partial class Group
    {
        public Act.Framework.Contacts.ContactList GetContacts(SortCriteria[] sort)
        {
            return Framework.Contacts.GetContactsByID(sort, Framework.Store.Linked("GroupContact", ID).ToArray());
        }

        public Act.Framework.Opportunities.OpportunityList GetOpportunities(SortCriteria[] sort)
        {
            return Framework.Opportunities.GetOpportunitiesByID(sort, Framework.Store.Linked("GroupOpportunity", ID).ToArray());
        }

        /// <summary>Makes the group a sub-group of the parent (PARENTID); null makes it a top group.</summary>
        public void SetParent(Group parent) { Record.Set("PARENTID", parent == null ? (object)null : parent.ID); }

        public bool HasSubGroups { get { return Framework.Store.RecordsOf(GroupManager.EntityName).Any(g => g.GetGuid("PARENTID") == ID); } }
    }

    public partial class GroupManager
    {
        /// <summary>The groups the contact is a member of.</summary>
        public GroupList GetGroupsByStaticContact(Act.Framework.Contacts.Contact contact, SortCriteria[] sort)
        {
            return new GroupList(FetchByID(sort, Framework.Store.LinkedBack("GroupContact", contact.ID)));
        }

        public GroupList GetSubGroups(Group parent, SortCriteria[] sort)
        {
            return new GroupList(Fetch(Records().Where(g => g.GetGuid("PARENTID") == parent.ID), sort));
        }
    }
}
