// Stand-in for the Act! SDK: associations (relationships) between two records, e.g. two contacts. An association
// is a record of entity "Association" (ENTITYONEID, ENTITYTWOID, ROLE1, ROLE2, STATUS, MEMO). Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Database;
using Act.Framework.MutableEntities;

namespace Act.Framework.Associations
{
    /// <summary>The fields of an association, by each name the plug-ins use. The relationship of entity one to
    /// entity two, its reverse, the status and the memo each have their own column.</summary>
    public enum StandardField
    {
        EntityOneId = 0, EntityTwoId = 1, RelationshipOfOneToTwo = 2, RelationshipOfTwoToOne = 3, Status = 4, Memo = 5,
        ContactRelationship, RelationshipOne, RoleEntity1,
        ContactRelationshipBack, RelationshipTwo, Role, AssociationRole,
    }

    /// <summary>The field values of one association.</summary>
    public partial class AssociationFields
    {
        private readonly Record record;
        internal AssociationFields(Record record) { this.record = record; }

        internal static string Column(StandardField field)
        {
            switch (field)
            {
                case StandardField.EntityOneId: return "ENTITYONEID";
                case StandardField.EntityTwoId: return "ENTITYTWOID";
                case StandardField.RelationshipOfOneToTwo:
                case StandardField.ContactRelationship:
                case StandardField.RelationshipOne:
                case StandardField.RoleEntity1: return "ROLE1";
                case StandardField.Status: return "STATUS";
                case StandardField.Memo: return "MEMO";
                default: return "ROLE2";
            }
        }

        /// <summary>The value as text (ids too); empty text when it holds none.</summary>
        public object this[StandardField field]
        {
            get { return record.GetString(Column(field)); }
            set { record.Set(Column(field), value); }
        }
    }

    /// <summary>A relationship between two records.</summary>
    public partial class Association
    {
        internal const string EntityName = "Association";
        private readonly ActFramework framework;
        internal readonly Record Record;

        internal Association(ActFramework framework, Record record)
        {
            this.framework = framework;
            Record = record;
            Fields = new AssociationFields(record);
        }

        public Guid ID { get { return Record.ID; } }
        public AssociationFields Fields { get; private set; }
        public MutableEntity EntityOne { get { return framework.EntityByID(Record.GetGuid("ENTITYONEID")); } }
        public MutableEntity EntityTwo { get { return framework.EntityByID(Record.GetGuid("ENTITYTWOID")); } }
    }

    /// <summary>The associations between two kinds of record.</summary>
    public partial class AssociationManager
    {
        private readonly ActFramework framework;
        internal AssociationManager(ActFramework framework) { this.framework = framework; }

        /// <summary>The associations the entity is on either side of.</summary>
        public Association[] GetAssociations(MutableEntity entity)
        {
            return framework.Store.RecordsOf(Association.EntityName)
                .Where(r => r.GetGuid("ENTITYONEID") == entity.ID || r.GetGuid("ENTITYTWOID") == entity.ID)
                .Select(r => new Association(framework, r)).ToArray();
        }
    }

    /// <summary>Reaches the association managers.</summary>
    public partial class AssociationsManager
    {
        private readonly ActFramework framework;
        internal AssociationsManager(ActFramework framework) { this.framework = framework; }

        public AssociationManager GetAssociationManager(MutableEntity entityOne, MutableEntity entityTwo) { return new AssociationManager(framework); }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Associations.AssociationsManager associations;
        public Associations.AssociationsManager Associations { get { return associations ?? (associations = new Associations.AssociationsManager(this)); } }

        /// <summary>A contact, company, group or opportunity by its id; null when there is none.</summary>
        internal MutableEntities.MutableEntity EntityByID(Guid id)
        {
            Database.Record r = Store.Find(id);
            if (r == null) return null;
            switch (r.Entity)
            {
                case global::Act.Framework.Contacts.ContactManager.EntityName: return Contacts.Wrap(r);
                case global::Act.Framework.Companies.CompanyManager.EntityName: return Companies.Wrap(r);
                case global::Act.Framework.Groups.GroupManager.EntityName: return Groups.Wrap(r);
                case global::Act.Framework.Opportunities.OpportunityManager.EntityName: return Opportunities.Wrap(r);
            }
            return null;
        }
    }
}
