// Stand-in for the Act! SDK: notes (records of entity "Note", linked to contacts, companies, groups and
// opportunities by "NoteContact", "NoteCompany", "NoteGroup", "NoteOpportunity"). Called members only.
// Note columns: NOTETYPE (number), NOTETEXT, NOTEDATE, ISPRIVATE, CREATEUSERID, MANAGEUSERID, ATTACHMENTFILE,
// CREATEDATE, EDITDATE.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.SupplementalFiles;
using Act.Shared.Collections;

namespace Act.Framework.Notes
{
    /// <summary>The built-in kinds of note (their numbers are the note type ids).</summary>
    public enum SystemNoteType
    {
        Note = 0, Details = 1, IncomingCall = 2, ResponseReceived = 3, Opportunity = 4, LeadHistoryOpp = 5,
    }

    /// <summary>The fields of a note that sorting names.</summary>
    public enum NoteField
    {
        NoteType, DateTime, Date, CreateDateTime,
    }

    /// <summary>A kind of note.</summary>
    public partial class NoteType
    {
        public NoteType(SystemNoteType type) { Id = (int)type; }

        public int Id { get; private set; }
        public override string ToString() { return Enum.IsDefined(typeof(SystemNoteType), Id) ? ((SystemNoteType)Id).ToString() : Id.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>A field of a note, as sorting names it.</summary>
    public partial class NoteFieldDescriptor : FieldDescriptor
    {
        internal NoteFieldDescriptor(FieldDefinition definition) : base(definition) { }

        public NoteFieldDescriptor(NoteField field) : base(DefinitionOf(field)) { }

        private static FieldDefinition DefinitionOf(NoteField field)
        {
            string column = field == NoteField.NoteType ? "NOTETYPE" : field == NoteField.CreateDateTime ? "CREATEDATE" : "NOTEDATE";
            FieldDataType type = field == NoteField.NoteType ? FieldDataType.Number : FieldDataType.DateTime;
            return new FieldDefinition { Entity = NoteManager.EntityName, Table = "NOTE", Column = column, DisplayName = field.ToString(), Type = type };
        }
    }

    /// <summary>Sort order of a list of notes.</summary>
    public partial class NoteSortCriteria : SortCriteria
    {
        public NoteSortCriteria(NoteFieldDescriptor field, ListSortDirection direction) : base(field, direction) { }
    }

    /// <summary>A note on contacts, companies, groups or opportunities.</summary>
    public partial class Note : IRecordHolder
    {
        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal Note(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        Record IRecordHolder.Record { get { return Record; } }
        void IRecordHolder.OnFieldChanged(FieldDescriptor field, object oldValue, object newValue) { }

        public Guid ID { get { return Record.ID; } }
        public string NoteText { get { return Record.GetString("NOTETEXT"); } set { Record.Set("NOTETEXT", value); } }

        /// <summary>Stores the note, stamping its edit date.</summary>
        public void Update()
        {
            DateTime now = DateTime.Now;
            if (Record.Get("CREATEDATE") == null) Record.Set("CREATEDATE", now);
            Record.Set("EDITDATE", now);
            Framework.Store.Store(Record);
        }

        public override string ToString() { return NoteText; }
    }

    /// <summary>A list of notes.</summary>
    public partial class NoteList : IEnumerable<Note>
    {
        internal readonly List<Note> Items;
        internal NoteList(IEnumerable<Note> items) { Items = items.ToList(); }

        public int Count { get { return Items.Count; } }
        public Note this[int index] { get { return Items[index]; } }

        public IEnumerator<Note> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>Reaches the notes of the database.</summary>
    public partial class NoteManager
    {
        internal const string EntityName = "Note";
        internal readonly ActFramework Framework;

        internal NoteManager(ActFramework framework) { Framework = framework; }

        /// <summary>A new note on a contact; it is stored at once.</summary>
        public Note CreateNote(NoteType type, string text, DateTime date, bool isPrivate, Contact contact)
        {
            return CreateNote(type, text, date, isPrivate, contact == null ? null : Framework.Contacts.GetContactAsContactList(contact), null, null, null, null, Guid.Empty, Guid.Empty);
        }

        /// <summary>A new note with its links; it is stored at once.</summary>
        public Note CreateNote(NoteType type, string text, DateTime date, bool isPrivate, ContactList contacts, GroupList groups, CompanyList companies,
            OpportunityList opportunities, Attachment attachment, Guid createUserId, Guid manageUserId)
        {
            ActStore s = Framework.Store;
            Record r = s.NewRecord(EntityName);
            r.Set("NOTETYPE", type == null ? 0 : type.Id);
            r.Set("NOTETEXT", text ?? "");
            r.Set("NOTEDATE", date);
            r.Set("ISPRIVATE", isPrivate);
            r.Set("CREATEUSERID", createUserId == Guid.Empty ? Framework.currentUserId : createUserId);
            r.Set("MANAGEUSERID", manageUserId == Guid.Empty ? Framework.currentUserId : manageUserId);
            if (attachment != null) r.Set("ATTACHMENTFILE", attachment.FileName);
            if (contacts != null) foreach (Contact c in contacts) s.AddLink("NoteContact", r.ID, c.ID);
            if (groups != null) foreach (Group g in groups) s.AddLink("NoteGroup", r.ID, g.ID);
            if (companies != null) foreach (Company c in companies) s.AddLink("NoteCompany", r.ID, c.ID);
            if (opportunities != null) foreach (Opportunity o in opportunities) s.AddLink("NoteOpportunity", r.ID, o.ID);
            Note n = new Note(Framework, r);
            n.Update();
            return n;
        }

        public NoteList GetNotes(NoteSortCriteria[] sort, IEntity entity) { return GetNotes(sort, entity, null, false); }

        /// <summary>The notes of a contact, company, group or opportunity that meet the filters.</summary>
        public NoteList GetNotes(NoteSortCriteria[] sort, IEntity entity, IFilterCriteria[] filters, bool reload)
        {
            IRecordHolder holder = entity as IRecordHolder;
            if (holder == null || holder.Record == null) return new NoteList(new Note[0]);
            ActStore s = Framework.Store;
            string kind = "Note" + holder.Record.Entity;
            IEnumerable<Record> records = s.LinkedBack(kind, holder.Record.ID).Select(id => s.Find(EntityName, id)).Where(r => r != null);
            records = records.Where(r => RecordFilters.MatchesAll(filters, r));
            return new NoteList(SortCriteria.Apply(records, sort).Select(r => new Note(Framework, r)));
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Notes.NoteManager notes;
        public Notes.NoteManager Notes { get { return notes ?? (notes = new Notes.NoteManager(this)); } }
    }
}
