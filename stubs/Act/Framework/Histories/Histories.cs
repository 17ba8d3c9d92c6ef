// Stand-in for the Act! SDK: histories (records of entity "History", linked to contacts, companies, groups and
// opportunities by "HistoryContact", "HistoryCompany", "HistoryGroup", "HistoryOpportunity"), their types (entity
// "HistoryType"), filter and sort criteria and the history manager, over the stand-in database. Called members only.
// History columns: HISTORYTYPEID, STARTTIME, ENDTIME, REGARDING, DETAILS, ISPRIVATE, ACTIVITYCLEAREDID,
// CREATEUSERID, MANAGEUSERID, ATTACHMENTFILE, ATTACHMENTNAME, ATTACHMENTSHORTCUT, CREATEDATE, EDITDATE.
// HistoryType columns: HISTORYTYPEID (number), NAME, DESCRIPTION, ACTIVITYTYPEID (number, 0 for none), CLEARTYPE,
// ISDEFAULT, ISSYSTEM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.SupplementalFiles;
using Act.Shared.Collections;

namespace Act.Framework.Histories
{
    /// <summary>What a result (history type) does to the activity it clears. Each part names these its own way.</summary>
    public enum HistoryClearType
    {
        Normal, None, AllHistory, ManualOnly, NoClear, DailyClear, Always, Never, IfSuccessful, RemainsOpen, Positive,
        Negative, Maybe, NotCompleted, Completed, InitialEmpty, CompleteEmpty, ClearsActivity, NoClearEditReschedule,
        ClearAndWriteComment, ClearAndSpawn,
    }

    /// <summary>The fields of a history that filters and sorting name.</summary>
    public enum HistoryField
    {
        TypeId, HistoryTypeID, HISTORY_TYPE_ID_T, Regarding, HISTORY_REGARDING_T, Notes, SpecialInfo, HISTORY_DATETIME_T,
        Date, HistoryDateTime, DateOccurred, EndTime, CreateDate, UpdateDate, Timestamp,
    }

    /// <summary>A kind of history (a result of an activity type, or a kind of its own).</summary>
    public partial class HistoryType
    {
        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal HistoryType(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        public int HistoryTypeId { get { return HistoryManager.Number(Record, "HISTORYTYPEID"); } }
        public string Name { get { return Record.GetString("NAME"); } }
        public string Description { get { return Record.GetString("DESCRIPTION"); } }
        public int ActivityTypeId { get { return HistoryManager.Number(Record, "ACTIVITYTYPEID"); } }
        public bool IsDefault { get { object v = Record.Get("ISDEFAULT"); return v is bool && (bool)v; } }

        /// <summary>The name of the activity type this is a result of ("" for none).</summary>
        public string ActivityTypeName
        {
            get
            {
                ActivityType t = ActivityTypeId == 0 ? null : Framework.Activities.GetActivityType(ActivityTypeId);
                return t == null ? "" : t.Name;
            }
        }

        public HistoryClearType ClearType
        {
            get
            {
                HistoryClearType t;
                return Enum.TryParse(Record.GetString("CLEARTYPE"), true, out t) ? t : default(HistoryClearType);
            }
        }

        public static bool operator ==(HistoryType a, HistoryType b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            return a.Record.ID == b.Record.ID;
        }

        public static bool operator !=(HistoryType a, HistoryType b) { return !(a == b); }
        public override bool Equals(object obj) { return this == (obj as HistoryType); }
        public override int GetHashCode() { return Record.ID.GetHashCode(); }
        public override string ToString() { return Name; }
    }

    /// <summary>A field of a history, as filters and sorting name it.</summary>
    public partial class HistoryFieldDescriptor : FieldDescriptor
    {
        internal HistoryFieldDescriptor(FieldDefinition definition) : base(definition) { }

        public HistoryFieldDescriptor(HistoryField field) : base(DefinitionOf(field)) { Field = field; }

        public HistoryField Field { get; private set; }

        private static FieldDefinition DefinitionOf(HistoryField field)
        {
            string column;
            FieldDataType type = FieldDataType.DateTime;
            switch (field)
            {
                case HistoryField.TypeId:
                case HistoryField.HistoryTypeID:
                case HistoryField.HISTORY_TYPE_ID_T: column = "HISTORYTYPEID"; type = FieldDataType.Number; break;
                case HistoryField.Regarding:
                case HistoryField.HISTORY_REGARDING_T: column = "REGARDING"; type = FieldDataType.Character; break;
                case HistoryField.Notes:
                case HistoryField.SpecialInfo: column = "DETAILS"; type = FieldDataType.Memo; break;
                case HistoryField.EndTime: column = "ENDTIME"; break;
                case HistoryField.CreateDate: column = "CREATEDATE"; break;
                case HistoryField.UpdateDate:
                case HistoryField.Timestamp: column = "EDITDATE"; break;
                default: column = "STARTTIME"; break;
            }
            return new FieldDefinition { Entity = HistoryManager.EntityName, Table = "HISTORY", Column = column, DisplayName = field.ToString(), Type = type };
        }
    }

    /// <summary>Sort order of a list of histories.</summary>
    public partial class HistorySortCriteria : SortCriteria
    {
        public HistorySortCriteria(HistoryFieldDescriptor field, ListSortDirection direction) : base(field, direction) { }
    }

    /// <summary>A history: something that happened with contacts, companies, groups or opportunities.</summary>
    public partial class History : IRecordHolder
    {
        public const string TextMaskedValue_Type = "Type";
        public const string TextMaskedValue_ActivityType = "ActivityType";
        public const string TextMaskedValue_Details = "Details";
        public const string TextMaskedValue_EditDate = "EditDate";
        public const string TextMaskedValue_CreateDate = "CreateDate";
        public const string TextMaskedValue_Regarding = "Regarding";
        public const string TextMaskedValue_Duration = "Duration";
        public const string TextMaskedValue_EndTime = "EndTime";
        public const string TextMaskedValue_EndDateTime = "EndDateTime";
        public const string TextMaskedValue_StartDateTime = "StartDateTime";
        public const string TextMaskedValue_StartTime = "StartTime";
        public const string TextMaskedValue_ManagerName = "ManagerName";

        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal History(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        Record IRecordHolder.Record { get { return Record; } }
        void IRecordHolder.OnFieldChanged(FieldDescriptor field, object oldValue, object newValue) { }

        public Guid ID { get { return Record.ID; } }
        public int HistoryTypeID { get { return HistoryManager.Number(Record, "HISTORYTYPEID"); } }
        public HistoryType HistoryType { get { return Framework.Histories.TypeById(HistoryTypeID); } }

        public string Regarding { get { return Record.GetString("REGARDING"); } set { Record.Set("REGARDING", value); } }
        public string Details { get { return Record.GetString("DETAILS"); } set { Record.Set("DETAILS", value); } }
        public DateTime StartTime { get { return Record.GetDate("STARTTIME") ?? DateTime.MinValue; } set { Record.Set("STARTTIME", value); } }
        public DateTime EndTime { get { return Record.GetDate("ENDTIME") ?? StartTime; } set { Record.Set("ENDTIME", value); } }
        public DateTime CreateDate { get { return Record.GetDate("CREATEDATE") ?? DateTime.MinValue; } }
        public DateTime EditDate { get { return Record.GetDate("EDITDATE") ?? DateTime.MinValue; } }
        public bool IsPrivate { get { object v = Record.Get("ISPRIVATE"); return v is bool && (bool)v; } }

        /// <summary>The length of the history (end less start), as text.</summary>
        public string Duration { get { return ActivityDateTimeUtilities.DurationString(EndTime - StartTime, false); } }

        /// <summary>The activity that this history cleared (empty when none).</summary>
        public Guid ActivityClearedId { get { return Record.GetGuid("ACTIVITYCLEAREDID"); } }

        /// <summary>The user who manages the history.</summary>
        public Guid ManageUserID { get { return Record.GetGuid("MANAGEUSERID"); } set { Record.Set("MANAGEUSERID", value); } }

        public string ManageUserName
        {
            get
            {
                Users.User u = ManageUserID == Guid.Empty ? null : Framework.Users.GetUser(ManageUserID);
                return u == null ? "" : u.DisplayName;
            }
        }

        /// <summary>The file attached to the history; setting it keeps its path on the record.</summary>
        public Attachment Attachment
        {
            get { return HasAttachment ? new Attachment(Record.GetString("ATTACHMENTFILE"), Record.GetString("ATTACHMENTNAME"), Record.Get("ATTACHMENTSHORTCUT") is bool && (bool)Record.Get("ATTACHMENTSHORTCUT")) : null; }
            set
            {
                Record.Set("ATTACHMENTFILE", value == null ? null : value.FileName);
                Record.Set("ATTACHMENTNAME", value == null ? null : value.DisplayName);
                Record.Set("ATTACHMENTSHORTCUT", value != null && value.IsShortcut);
            }
        }

        public bool HasAttachment { get { return !string.IsNullOrEmpty(Record.GetString("ATTACHMENTFILE")); } }
        public string AttachmentFileName { get { return Record.GetString("ATTACHMENTFILE"); } }
        public string AttachmentDisplayName { get { return Record.GetString("ATTACHMENTNAME"); } }

        public ContactList ContactList { get { return Framework.Contacts.GetContactsByID(null, Framework.Store.Linked("HistoryContact", ID).ToArray()); } }
        public OpportunityList OpportunityList { get { return Framework.Opportunities.GetOpportunitiesByID(null, Framework.Store.Linked("HistoryOpportunity", ID).ToArray()); } }

        /// <summary>Stores the history, stamping its edit date.</summary>
        public void Update()
        {
            DateTime now = DateTime.Now;
            if (Record.Get("CREATEDATE") == null) Record.Set("CREATEDATE", now);
            Record.Set("EDITDATE", now);
            Framework.Store.Store(Record);
        }


        public override string ToString() { return Regarding; }
    }

    /// <summary>A list of histories.</summary>
    public partial class HistoryList : System.Collections.ObjectModel.ReadOnlyCollection<History>
    {
        internal HistoryList(IEnumerable<History> items) : base(items.ToList()) { }
    }

    /// <summary>Reaches the histories and history types of the database.</summary>
    public partial class HistoryManager
    {
        internal const string EntityName = "History";
        internal const string TypeEntityName = "HistoryType";
        internal readonly ActFramework Framework;

        internal HistoryManager(ActFramework framework) { Framework = framework; }

        internal static int Number(Record r, string column)
        {
            object v = r.Get(column);
            try { return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); } catch { return 0; }
        }

        // ---- types ----------------------------------------------------------------------------------

        internal HistoryType TypeById(int id)
        {
            Record r = Framework.Store.RecordsOf(TypeEntityName).FirstOrDefault(t => Number(t, "HISTORYTYPEID") == id);
            return r == null ? null : new HistoryType(Framework, r);
        }

        /// <summary>The history type of this name (case ignored); null when there is none.</summary>
        public HistoryType GetHistoryType(string name)
        {
            Record r = Framework.Store.RecordsOf(TypeEntityName).FirstOrDefault(t => string.Equals(t.GetString("NAME"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : new HistoryType(Framework, r);
        }

        /// <summary>The results (history types) of an activity type.</summary>
        public HistoryType[] GetHistoryTypes(ActivityType activityType, bool includeSystem)
        {
            return GetHistoryTypes(activityType, includeSystem, false);
        }

        /// <summary>
        /// The results (history types) of an activity type; system types only when <paramref name="includeSystem"/>;
        /// <paramref name="customOnly"/> keeps only those the users added.
        /// </summary>
        public HistoryType[] GetHistoryTypes(ActivityType activityType, bool includeSystem, bool customOnly)
        {
            int id = activityType == null ? 0 : activityType.ActivityTypeId;
            return Framework.Store.RecordsOf(TypeEntityName)
                .Where(r => Number(r, "ACTIVITYTYPEID") == id)
                .Where(r => includeSystem || !(r.Get("ISSYSTEM") is bool && (bool)r.Get("ISSYSTEM")))
                .Where(r => !customOnly || Number(r, "HISTORYTYPEID") >= 1000)
                .OrderBy(r => Number(r, "HISTORYTYPEID"))
                .Select(r => new HistoryType(Framework, r)).ToArray();
        }

        /// <summary>Adds the results of an activity type (or updates those of the same name).</summary>
        internal void AddTypes(ActivityType activityType, BareCustomHistoryType[] results)
        {
            ActStore s = Framework.Store;
            int next = Math.Max(1000, s.RecordsOf(TypeEntityName).Select(r => Number(r, "HISTORYTYPEID")).DefaultIfEmpty(0).Max() + 1);
            foreach (BareCustomHistoryType b in results ?? new BareCustomHistoryType[0])
            {
                if (b == null) continue;
                Record r = s.RecordsOf(TypeEntityName).FirstOrDefault(t => Number(t, "ACTIVITYTYPEID") == activityType.ActivityTypeId && string.Equals(t.GetString("NAME"), b.Name, StringComparison.OrdinalIgnoreCase));
                if (r == null)
                {
                    r = s.NewRecord(TypeEntityName);
                    r.Set("HISTORYTYPEID", next++);
                    r.Set("ACTIVITYTYPEID", activityType.ActivityTypeId);
                    r.Set("NAME", b.Name);
                    s.Records.Add(r);
                    r.IsStored = true;
                }
                r.Set("DESCRIPTION", b.Description ?? "");
                r.Set("CLEARTYPE", b.ClearType.ToString());
                r.Set("ISDEFAULT", b.IsDefault);
            }
            s.Save();
        }

        /// <summary>The pick list of the regarding texts of a history type (pick list named after the type); null when there is none.</summary>
        public PickLists.PickList GetPicklistForHistoryType(HistoryType historyType)
        {
            if (historyType == null) return null;
            return Framework.PickLists.GetPickList(historyType.Name);
        }

        // ---- creating -------------------------------------------------------------------------------

        /// <summary>A new history with its links; it is stored at once.</summary>
        public History CreateHistory(ContactList contacts, GroupList groups, CompanyList companies, OpportunityList opportunities,
            Guid activityClearedId, HistoryType historyType, bool isPrivate, DateTime start, DateTime end, string regarding, string details,
            Attachment attachment, Guid createUserId, Guid manageUserId)
        {
            if (historyType == null) throw new ArgumentNullException("historyType");
            ActStore s = Framework.Store;
            Record r = s.NewRecord(EntityName);
            r.Set("HISTORYTYPEID", historyType.HistoryTypeId);
            r.Set("STARTTIME", start);
            r.Set("ENDTIME", end < start ? start : end);
            r.Set("REGARDING", regarding ?? "");
            r.Set("DETAILS", details ?? "");
            r.Set("ISPRIVATE", isPrivate);
            if (activityClearedId != Guid.Empty) r.Set("ACTIVITYCLEAREDID", activityClearedId);
            r.Set("CREATEUSERID", createUserId == Guid.Empty ? Framework.currentUserId : createUserId);
            r.Set("MANAGEUSERID", manageUserId == Guid.Empty ? Framework.currentUserId : manageUserId);
            History h = new History(Framework, r);
            h.Attachment = attachment;
            if (contacts != null) foreach (Contact c in contacts) s.AddLink("HistoryContact", r.ID, c.ID);
            if (groups != null) foreach (Group g in groups) s.AddLink("HistoryGroup", r.ID, g.ID);
            if (companies != null) foreach (Company c in companies) s.AddLink("HistoryCompany", r.ID, c.ID);
            if (opportunities != null) foreach (Opportunity o in opportunities) s.AddLink("HistoryOpportunity", r.ID, o.ID);
            h.Update();
            return h;
        }

        public History CreateHistory(Contact contact, Guid activityClearedId, HistoryType historyType, bool isPrivate, DateTime start, DateTime end, string regarding, string details)
        {
            return CreateHistory(contact == null ? null : Framework.Contacts.GetContactAsContactList(contact), null, null, null,
                activityClearedId, historyType, isPrivate, start, end, regarding, details, null, Guid.Empty, Guid.Empty);
        }

        public History CreateHistory(ContactList contacts, GroupList groups, Guid activityClearedId, HistoryType historyType, bool isPrivate, DateTime start, DateTime end, string regarding, string details)
        {
            return CreateHistory(contacts, groups, null, null, activityClearedId, historyType, isPrivate, start, end, regarding, details, null, Guid.Empty, Guid.Empty);
        }

        public History CreateHistory(ContactList contacts, Guid activityClearedId, HistoryType historyType, bool isPrivate, DateTime start, DateTime end,
            string regarding, string details, Attachment attachment, Guid createUserId, Guid manageUserId)
        {
            return CreateHistory(contacts, null, null, null, activityClearedId, historyType, isPrivate, start, end, regarding, details, attachment, createUserId, manageUserId);
        }

        /// <summary>
        /// Records an e-mail sent to the records with these ids (contacts, companies, groups or opportunities) as an
        /// "E-mail Sent" history, the sent file kept as its attachment when <paramref name="attachFile"/>.
        /// </summary>
        public History CutEmailSentHistory(string[] recipientIds, string[] copyIds, string subject, string attachmentPath, DateTime sent, bool attachFile)
        {
            HistoryType type = GetHistoryType("E-mail Sent") ?? GetHistoryType("Email Sent");
            if (type == null) throw new InvalidOperationException("The database has no history type for sent e-mail.");
            ActStore s = Framework.Store;
            List<Guid> contacts = new List<Guid>(), companies = new List<Guid>(), groups = new List<Guid>(), opportunities = new List<Guid>();
            foreach (string text in (recipientIds ?? new string[0]).Concat(copyIds ?? new string[0]))
            {
                Guid id;
                if (!Guid.TryParse(text, out id)) continue;
                Record target = s.Find(id);
                if (target == null) continue;
                switch (target.Entity)
                {
                    case "Company": companies.Add(id); break;
                    case "Group": groups.Add(id); break;
                    case "Opportunity": opportunities.Add(id); break;
                    default: contacts.Add(id); break;
                }
            }
            Attachment attachment = attachFile && !string.IsNullOrEmpty(attachmentPath) ? new Attachment(attachmentPath, Path.GetFileName(attachmentPath), false) : null;
            History h = CreateHistory(Framework.Contacts.GetContactsByID(null, contacts.ToArray()), null, null, null, Guid.Empty, type, false,
                sent, sent, subject, attachFile ? "" : attachmentPath, attachment, Guid.Empty, Guid.Empty);
            foreach (Guid id in companies) s.AddLink("HistoryCompany", h.ID, id);
            foreach (Guid id in groups) s.AddLink("HistoryGroup", h.ID, id);
            foreach (Guid id in opportunities) s.AddLink("HistoryOpportunity", h.ID, id);
            s.Save();
            return h;
        }

        // ---- reading --------------------------------------------------------------------------------

        /// <summary>The history with this id; null when there is none.</summary>
        public History GetHistory(Guid id)
        {
            Record r = Framework.Store.Find(EntityName, id);
            return r == null ? null : new History(Framework, r);
        }

        internal HistoryList Fetch(IEnumerable<Guid> ids, IEnumerable filters, SortCriteria[] sort)
        {
            ActStore s = Framework.Store;
            IEnumerable<Record> records = ids == null ? s.RecordsOf(EntityName) : ids.Distinct().Select(id => s.Find(EntityName, id)).Where(r => r != null);
            records = records.Where(r => RecordFilters.MatchesAll(filters, r));
            return new HistoryList(SortCriteria.Apply(records, sort).Select(r => new History(Framework, r)));
        }

        private IEnumerable<Guid> Of(string kind, Guid id) { return Framework.Store.LinkedBack(kind, id); }

        public HistoryList GetHistories(HistorySortCriteria[] sort, IFilterCriteria[] filters) { return Fetch(null, filters, sort); }

        public HistoryList GetHistories(HistorySortCriteria[] sort, Contact contact) { return GetHistories(sort, contact, null, false); }

        public HistoryList GetHistories(HistorySortCriteria[] sort, Contact contact, bool reload) { return GetHistories(sort, contact, null, reload); }

        public HistoryList GetHistories(HistorySortCriteria[] sort, Contact contact, IFilterCriteria[] filters) { return GetHistories(sort, contact, filters, false); }

        /// <summary>The histories of a contact that meet the filters.</summary>
        public HistoryList GetHistories(HistorySortCriteria[] sort, Contact contact, IFilterCriteria[] filters, bool reload)
        {
            return Fetch(contact == null ? new Guid[0] : Of("HistoryContact", contact.ID), filters, sort);
        }

        public HistoryList GetHistories(HistorySortCriteria[] sort, Opportunity opportunity, IFilterCriteria[] filters, bool reload)
        {
            return Fetch(opportunity == null ? new Guid[0] : Of("HistoryOpportunity", opportunity.ID), filters, sort);
        }

        /// <summary>The histories of a company; with its contacts' histories too unless only the primary entity's are asked for.</summary>
        public HistoryList GetHistories(HistorySortCriteria[] sort, Company company, Act.Framework.ComponentModel.AggregationType aggregation, IFilterCriteria[] filters, bool reload)
        {
            if (company == null) return new HistoryList(new History[0]);
            IEnumerable<Guid> ids = Of("HistoryCompany", company.ID);
            if (aggregation.ToString() != "PrimaryEntity")
            {
                foreach (Guid contact in Framework.Store.Linked("CompanyContact", company.ID)) ids = ids.Concat(Of("HistoryContact", contact));
            }
            return Fetch(ids.ToList(), filters, sort);
        }

        /// <summary>The histories of a group; with its members' histories too unless only the primary entity's are asked for.</summary>
        public HistoryList GetHistories(HistorySortCriteria[] sort, Group group, Act.Framework.ComponentModel.AggregationType aggregation, IFilterCriteria[] filters, bool reload)
        {
            if (group == null) return new HistoryList(new History[0]);
            IEnumerable<Guid> ids = Of("HistoryGroup", group.ID);
            if (aggregation.ToString() != "PrimaryEntity")
            {
                foreach (Guid contact in Framework.Store.Linked("GroupContact", group.ID)) ids = ids.Concat(Of("HistoryContact", contact));
            }
            return Fetch(ids.ToList(), filters, sort);
        }

        /// <summary>The histories that cleared this activity.</summary>
        public HistoryList GetHistories(IActivity activity)
        {
            if (activity == null) return new HistoryList(new History[0]);
            Guid id = activity.ActivityId;
            return new HistoryList(Framework.Store.RecordsOf(EntityName).Where(r => r.GetGuid("ACTIVITYCLEAREDID") == id).Select(r => new History(Framework, r)));
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Histories.HistoryManager histories;
        public Histories.HistoryManager Histories { get { return histories ?? (histories = new Histories.HistoryManager(this)); } }
    }
}
