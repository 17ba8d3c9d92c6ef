// Stand-in for the Act! SDK: activities (records of entity "Activity"), their types (entity "ActivityType"),
// contacts (links "ActivityContact", "ActivityCompany", "ActivityGroup", "ActivityOpportunity"), filter and sort
// criteria and the activity manager, over the stand-in database. Called members only.
// Activity columns: TYPEID, STARTTIME, ENDTIME, REGARDING, DETAILS, LOCATION, PRIORITY, ISTIMELESS, ISALARMED,
// LEADMINUTES, ISPRIVATE, ISCLEARED, CLEAREDDATE, ACCEPTED, SCHEDULEDFORID, SCHEDULEDBYID, EXTERNALID,
// SERIESAPPLIEDID, BANNERCOLOR, CREATEDATE, EDITDATE.
// ActivityType columns: TYPEID (number), NAME, DESCRIPTION, ISCUSTOM, ISACTIVE.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Act.Framework.ActivityAccessors;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Shared.Collections;

namespace Act.Framework.Activities
{
    /// <summary>The standard kinds of activity (their type ids are 1, 2, 3...).</summary>
    public enum StandardActivityType
    {
        Call = 1, Meeting = 2, ToDo = 3,
    }

    /// <summary>Which instances of an activity a look-up returns.</summary>
    public enum FirstInstanceRestriction
    {
        None, AllInstances, IncludeDuplicateInstances, StartDateRange, OpenActivitiesOnly, LastInstance, FirstNonCommittedInstance,
    }

    /// <summary>Whether an activity is open or cleared (the value of <see cref="ActivityField.ActivityStatus"/>).</summary>
    public enum ActivityStatus
    {
        Open = 0, Cleared = 1,
    }

    /// <summary>The fields of an activity that filters and sorting name.</summary>
    public enum ActivityField
    {
        Completed, ActivityStatus, StartTime, When, DateBegins, DatePerformed, DateCleared, TypeID, ActivityTypeId,
        Regarding, Private, Accepted, AccessorId,
    }

    /// <summary>A priority of an activity.</summary>
    public partial class ActivityPriority
    {
        internal static readonly string[] Names = { "Low", "Normal", "High" };

        internal ActivityPriority(int id) { Id = id; }

        public int Id { get; private set; }
        public string Name { get { return Id >= 0 && Id < Names.Length ? Names[Id] : Names[0]; } }
        public override string ToString() { return Name; }
    }

    /// <summary>How an activity repeats; the stand-in holds no recurring activities.</summary>
    public partial class ActivityRecurSpec
    {
    }

    /// <summary>A kind of activity.</summary>
    public partial class ActivityType
    {
        internal readonly Record Record;
        internal ActivityType(Record record) { Record = record; }

        public int ActivityTypeId { get { return Convert.ToInt32(Record.Get("TYPEID") ?? 0, CultureInfo.InvariantCulture); } }
        public string Name { get { return Record.GetString("NAME"); } }
        public string Description { get { return Record.GetString("DESCRIPTION"); } }

        /// <summary>The icon of the type (a blank one: the stand-in keeps no images).</summary>
        public Image Image { get { return new Bitmap(16, 16); } }

        public override string ToString() { return Name; }
    }

    /// <summary>A result (history type) of a new custom activity type.</summary>
    public partial class BareCustomHistoryType
    {
        /// <summary>The result as an existing history type is.</summary>
        public BareCustomHistoryType(HistoryType type) : this(type.Name, type.Description, type.ClearType, type.IsDefault) { }

        public BareCustomHistoryType(string name, string description, HistoryClearType clearType, bool isDefault)
        {
            Name = name;
            Description = description;
            ClearType = clearType;
            IsDefault = isDefault;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public HistoryClearType ClearType { get; private set; }
        public bool IsDefault { get; private set; }
    }

    /// <summary>Reads and writes durations as text ("1 hour 30 minutes", "90 minutes", "1:30", "2 days").</summary>
    public static partial class ActivityDateTimeUtilities
    {
        public static string DurationString(TimeSpan duration, bool abbreviate)
        {
            List<string> parts = new List<string>();
            if (duration.Days != 0) parts.Add(Part(duration.Days, abbreviate ? "d" : "day"));
            if (duration.Hours != 0) parts.Add(Part(duration.Hours, abbreviate ? "h" : "hour"));
            if (duration.Minutes != 0 || parts.Count == 0) parts.Add(Part(duration.Minutes, abbreviate ? "m" : "minute"));
            return string.Join(" ", parts);
        }

        private static string Part(int n, string unit)
        {
            if (unit.Length == 1) return n.ToString(CultureInfo.InvariantCulture) + unit;
            return n.ToString(CultureInfo.InvariantCulture) + " " + unit + (Math.Abs(n) == 1 ? "" : "s");
        }

        /// <summary>A duration read from text: "h:mm", a number of minutes, or numbers with units (d, h, m, w).</summary>
        public static TimeSpan ParseDurationString(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return TimeSpan.Zero;
            string t = text.Trim().ToLowerInvariant();
            TimeSpan span;
            if (t.Contains(":") && TimeSpan.TryParse(t, CultureInfo.InvariantCulture, out span)) return span;
            double minutesOnly;
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out minutesOnly)) return TimeSpan.FromMinutes(minutesOnly);
            double total = 0;
            System.Text.RegularExpressions.MatchCollection ms = System.Text.RegularExpressions.Regex.Matches(t, @"(\d+(?:\.\d+)?)\s*([a-z]*)");
            if (ms.Count == 0) throw new FormatException("Not a duration: " + text);
            foreach (System.Text.RegularExpressions.Match m in ms)
            {
                double n = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                string u = m.Groups[2].Value;
                if (u.StartsWith("w")) total += n * 7 * 24 * 60;
                else if (u.StartsWith("d")) total += n * 24 * 60;
                else if (u.StartsWith("h")) total += n * 60;
                else total += n;
            }
            return TimeSpan.FromMinutes(total);
        }
    }

    /// <summary>A field of an activity, as filters and sorting name it.</summary>
    public partial class ActivityFieldDescriptor : FieldDescriptor
    {
        internal ActivityFieldDescriptor(FieldDefinition definition) : base(definition) { }

        public ActivityFieldDescriptor(ActivityField field) : base(DefinitionOf(field)) { Field = field; }

        public ActivityField Field { get; private set; }

        private static FieldDefinition DefinitionOf(ActivityField field)
        {
            string column;
            FieldDataType type;
            switch (field)
            {
                case ActivityField.Completed:
                case ActivityField.ActivityStatus: column = "ISCLEARED"; type = FieldDataType.Boolean; break;
                case ActivityField.StartTime:
                case ActivityField.When:
                case ActivityField.DateBegins:
                case ActivityField.DatePerformed: column = "STARTTIME"; type = FieldDataType.DateTime; break;
                case ActivityField.DateCleared: column = "CLEAREDDATE"; type = FieldDataType.DateTime; break;
                case ActivityField.TypeID:
                case ActivityField.ActivityTypeId: column = "TYPEID"; type = FieldDataType.Number; break;
                case ActivityField.Regarding: column = "REGARDING"; type = FieldDataType.Character; break;
                case ActivityField.Private: column = "ISPRIVATE"; type = FieldDataType.Boolean; break;
                case ActivityField.Accepted: column = "ACCEPTED"; type = FieldDataType.Number; break;
                default: column = "SCHEDULEDFORID"; type = FieldDataType.Character; break;
            }
            return new FieldDefinition { Entity = ActivityManager.EntityName, Table = "ACTIVITY", Column = column, DisplayName = field.ToString(), Type = type };
        }
    }

    /// <summary>Sort order of a list of activities.</summary>
    public partial class ActivitySortCriteria : SortCriteria
    {
        public ActivitySortCriteria(ActivityFieldDescriptor field, ListSortDirection direction) : base(field, direction) { }
    }

    /// <summary>A condition on activities.</summary>
    public partial interface IActivityFilterCriteria
    {
    }

    /// <summary>A field compared with a value.</summary>
    public partial class ActivityComparisonFilterCriteria : ComparisonFilterCriteria, IActivityFilterCriteria
    {
        public ActivityComparisonFilterCriteria(ActivityFieldDescriptor field, Operation operation, object value) : base(field, operation, value) { }
    }

    /// <summary>A field whose value is one of the given values.</summary>
    public partial class ActivityInFilterCriteria : InFilterCriteria, IActivityFilterCriteria
    {
        public ActivityInFilterCriteria(ActivityFieldDescriptor field, IEnumerable values) : base(field, values) { }
    }

    /// <summary>A date field within a range (both ends included).</summary>
    public partial class ActivityDateFilterCriteria : DateFilterCriteria, IActivityFilterCriteria
    {
        public ActivityDateFilterCriteria(ActivityFieldDescriptor field, DateTime from, DateTime to) : base(field, from, to) { }
    }

    /// <summary>Several conditions joined by "or".</summary>
    public partial class ActivityFilterClause : FilterClause, IActivityFilterCriteria
    {
        public ActivityFilterClause(IActivityFilterCriteria[] criteria, LogicalConnector connector) : base((IEnumerable)criteria, connector) { }
    }

    /// <summary>A contact an activity is scheduled with.</summary>
    public partial class ActivityContact
    {
        internal ActivityContact(Contact contact) { Contact = contact; }

        internal Contact Contact { get; private set; }

        public Guid ContactID { get { return Contact.ID; } }
        public string FirstName { get { return Contact.FirstName; } }
        public string LastName { get { return Contact.LastName; } }
        public string DisplayName { get { return Contact.FullName; } }
        public string CompanyName { get { return Contact.Company; } }
    }

    /// <summary>The contacts of an activity; changes are stored when the activity is updated.</summary>
    public partial class ActivityContactCollection : IEnumerable<ActivityContact>
    {
        internal readonly List<Contact> Items = new List<Contact>();

        public int Count { get { return Items.Count; } }

        public void Add(Contact contact)
        {
            if (contact != null && !Items.Contains(contact)) Items.Add(contact);
        }

        public void Clear() { Items.Clear(); }

        public IEnumerator<ActivityContact> GetEnumerator() { return Items.Select(c => new ActivityContact(c)).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>What every activity offers.</summary>
    public partial interface IActivity
    {
        Guid ActivityId { get; }
        ActivityType Type { get; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTime OccurTime { get; }
        DateTime OccurEndTime { get; }
        string Regarding { get; set; }
        string Details { get; set; }
        string Location { get; set; }
        ActivityPriority Priority { get; set; }
        string Duration { get; }
        string TimeAndDurationString { get; }
        string ScheduledFor { get; }
        string ScheduledBy { get; }
        string ScheduledWith { get; }
        string ScheduledWithCompany { get; }
        string ScheduledWithPhone { get; }
        bool IsCleared { get; }
        bool IsTimeless { get; set; }
        bool IsPrivate { get; set; }
        ActivityContactCollection ActivityContacts { get; }
        OpportunityList GetOpportunities();
        void Update();
    }

    /// <summary>
    /// An activity as it is being scheduled or edited: its values, its contacts, companies, groups and
    /// opportunities. Update() stores it.
    /// </summary>
    public partial class ActivityTemplate : IActivity, IRecordHolder
    {
        internal readonly ActFramework Framework;
        internal readonly Record Record;
        private ActivityContactCollection contacts;
        private List<Guid> companies, groups, opportunities;

        internal ActivityTemplate(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        Record IRecordHolder.Record { get { return Record; } }
        void IRecordHolder.OnFieldChanged(FieldDescriptor field, object oldValue, object newValue) { }

        public Guid ActivityId { get { return Record.ID; } }
        public Guid ID { get { return Record.ID; } }
        public DateTime CreateDate { get { return Record.GetDate("CREATEDATE") ?? DateTime.MinValue; } }

        public ActivityType Type
        {
            get
            {
                int id = Convert.ToInt32(Record.Get("TYPEID") ?? 0, CultureInfo.InvariantCulture);
                return Framework.Activities.TypeById(id);
            }
        }

        public DateTime StartTime
        {
            get { return Record.GetDate("STARTTIME") ?? DateTime.MinValue; }
            set
            {
                TimeSpan length = EndTime - StartTime;
                Record.Set("STARTTIME", value);
                Record.Set("ENDTIME", value + (length < TimeSpan.Zero ? TimeSpan.Zero : length));
            }
        }

        public DateTime EndTime
        {
            get { return Record.GetDate("ENDTIME") ?? StartTime; }
            set { Record.Set("ENDTIME", value); }
        }

        public DateTime OccurTime { get { return StartTime; } }
        public DateTime OccurEndTime { get { return EndTime; } }

        public string Regarding { get { return Record.GetString("REGARDING"); } set { Record.Set("REGARDING", value); } }
        public string Details { get { return Record.GetString("DETAILS"); } set { Record.Set("DETAILS", value); } }
        public string Location { get { return Record.GetString("LOCATION"); } set { Record.Set("LOCATION", value); } }
        public string ExternalId { get { return Record.GetString("EXTERNALID"); } set { Record.Set("EXTERNALID", value); } }
        public bool IsTimeless { get { return Flag("ISTIMELESS"); } set { Record.Set("ISTIMELESS", value); } }
        public bool IsAlarmed { get { return Flag("ISALARMED"); } set { Record.Set("ISALARMED", value); } }
        public bool IsPrivate { get { return Flag("ISPRIVATE"); } set { Record.Set("ISPRIVATE", value); } }
        public bool IsCleared { get { return Flag("ISCLEARED"); } }
        public int LeadMinutes { get { return Number("LEADMINUTES"); } set { Record.Set("LEADMINUTES", value); } }
        public Guid ActivitySeriesAppliedId { get { return Record.GetGuid("SERIESAPPLIEDID"); } }
        public ActivityRecurSpec RecurSpec { get { return null; } }

        public ActivityPriority Priority
        {
            get { return new ActivityPriority(Number("PRIORITY")); }
            set { Record.Set("PRIORITY", value == null ? 0 : value.Id); }
        }

        public Color BannerColor
        {
            get { return Color.FromArgb(Number("BANNERCOLOR")); }
            set { Record.Set("BANNERCOLOR", value.ToArgb()); }
        }

        /// <summary>The user the activity is scheduled for.</summary>
        public Guid ScheduledForUserId { get { return Record.GetGuid("SCHEDULEDFORID"); } }

        /// <summary>The user who scheduled (organizes) the activity.</summary>
        public Guid OrganizeUserId { get { return Record.GetGuid("SCHEDULEDBYID"); } }

        public string ScheduledFor { get { return UserName(ScheduledForUserId); } }
        public string ScheduledBy { get { return UserName(OrganizeUserId); } }

        /// <summary>Who organizes the activity: the accessor of the scheduling user; setting it sets that user.</summary>
        public ActivityAccessor Organizer
        {
            get { return OrganizeUserId == Guid.Empty ? null : Framework.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(OrganizeUserId); }
            set { Record.Set("SCHEDULEDBYID", value == null ? (object)null : value.ID); }
        }

        public string Duration { get { return ActivityDateTimeUtilities.DurationString(EndTime - StartTime, false); } }

        public string TimeAndDurationString
        {
            get
            {
                if (IsTimeless) return StartTime.ToShortDateString() + " " + Duration;
                return StartTime.ToShortDateString() + " " + StartTime.ToShortTimeString() + " " + Duration;
            }
        }

        /// <summary>The names of the activity's contacts, joined by "; ".</summary>
        public string ScheduledWith { get { return string.Join("; ", ActivityContacts.Items.Select(c => c.FullName)); } }

        public string ScheduledWithCompany
        {
            get { return ActivityContacts.Items.Select(c => c.Company).FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? ""; }
        }

        public string ScheduledWithPhone
        {
            get { return ActivityContacts.Items.Select(c => c.Record.GetString("BUSINESS_PHONE")).FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? ""; }
        }

        public ActivityContactCollection ActivityContacts
        {
            get
            {
                if (contacts == null)
                {
                    contacts = new ActivityContactCollection();
                    Guid[] ids = Framework.Store.Linked("ActivityContact", Record.ID).ToArray();
                    if (ids.Length > 0) contacts.Items.AddRange(Framework.Contacts.GetContactsByID(null, ids));
                }
                return contacts;
            }
        }

        public void SetCompanies(CompanyList list) { companies = list == null ? new List<Guid>() : list.Select(c => c.ID).ToList(); }
        public void SetGroups(GroupList list) { groups = list == null ? new List<Guid>() : list.Select(g => g.ID).ToList(); }
        public void SetOpportunities(OpportunityList list) { opportunities = list == null ? new List<Guid>() : list.Select(o => o.ID).ToList(); }

        /// <summary>The opportunities the activity is linked to.</summary>
        public OpportunityList GetOpportunities()
        {
            IEnumerable<Guid> ids = opportunities ?? Framework.Store.Linked("ActivityOpportunity", Record.ID);
            return Framework.Opportunities.GetOpportunitiesByID(null, ids.ToArray());
        }

        /// <summary>Stores the activity and its links.</summary>
        public virtual void Update()
        {
            DateTime now = DateTime.Now;
            if (!Record.IsStored && Record.Get("CREATEDATE") == null) Record.Set("CREATEDATE", now);
            Record.Set("EDITDATE", now);
            ActStore s = Framework.Store;
            if (contacts != null) Relink(s, "ActivityContact", contacts.Items.Select(c => c.ID));
            if (companies != null) Relink(s, "ActivityCompany", companies);
            if (groups != null) Relink(s, "ActivityGroup", groups);
            if (opportunities != null) Relink(s, "ActivityOpportunity", opportunities);
            s.Store(Record);
        }

        private void Relink(ActStore s, string kind, IEnumerable<Guid> ids)
        {
            s.Links.RemoveAll(l => l.Kind == kind && l.From == Record.ID);
            foreach (Guid id in ids) s.AddLink(kind, Record.ID, id);
        }

        private bool Flag(string column) { object v = Record.Get(column); return v is bool && (bool)v; }

        private int Number(string column)
        {
            object v = Record.Get(column);
            try { return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); } catch { return 0; }
        }

        private string UserName(Guid id)
        {
            Users.User u = id == Guid.Empty ? null : Framework.Users.GetUser(id);
            return u == null ? "" : u.DisplayName;
        }

        public override bool Equals(object obj)
        {
            ActivityTemplate other = obj as ActivityTemplate;
            return other != null && other.ActivityId == ActivityId;
        }

        public override int GetHashCode() { return ActivityId.GetHashCode(); }
    }

    /// <summary>A stored activity.</summary>
    public partial class Activity : ActivityTemplate
    {
        public const string TextMaskedValue_Type = "Type";
        public const string TextMaskedValue_OccurDate = "OccurDate";
        public const string TextMaskedValue_OccurTime = "OccurTime";
        public const string TextMaskedValue_ScheduledFor = "ScheduledFor";
        public const string TextMaskedValue_ScheduledWith = "ScheduledWith";
        public const string TextMaskedValue_ScheduledWithCompany = "ScheduledWithCompany";
        public const string TextMaskedValue_ScheduledWithPhone = "ScheduledWithPhone";
        public const string TextMaskedValue_ScheduledBy = "ScheduledBy";
        public const string TextMaskedValue_Priority = "Priority";
        public const string TextMaskedValue_Regarding = "Regarding";
        public const string TextMaskedValue_Details = "Details";
        public const string TextMaskedValue_Duration = "Duration";
        public const string TextMaskedValue_Location = "Location";
        public const string TextMaskedValue_TimeAndDurationString = "TimeAndDurationString";
        public const string TextMaskedValue_UTCOffset = "UTCOffset";
        public const string TextMaskedValue_CurrentTimeZone = "CurrentTimeZone";
        public const string TextMaskedValue_DaylightName = "DaylightName";
        public const string TextMaskedValue_EndTime = "EndTime";
        public const string TextMaskedValue_EndDateTime = "EndDateTime";

        internal Activity(ActFramework framework, Record record) : base(framework, record) { }
    }

    /// <summary>A list of activities.</summary>
    public partial class ActivityList : IEnumerable<Activity>
    {
        internal readonly List<Activity> Items;

        internal ActivityList(IEnumerable<Activity> items) { Items = items.ToList(); }

        public int Count { get { return Items.Count; } }
        public Activity this[int index] { get { return Items[index]; } }
        public Activity[] ToArray() { return Items.ToArray(); }

        public IEnumerator<Activity> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>Reaches the activities and activity types of the database.</summary>
    public partial class ActivityManager
    {
        internal const string EntityName = "Activity";
        internal const string TypeEntityName = "ActivityType";
        internal readonly ActFramework Framework;

        internal ActivityManager(ActFramework framework) { Framework = framework; }

        /// <summary>The latest date an activity can have.</summary>
        public DateTime MAX_SMALL_DATE_TIME { get { return new DateTime(2079, 6, 6, 23, 59, 0); } }

        // ---- types ----------------------------------------------------------------------------------

        internal ActivityType TypeById(int id)
        {
            Record r = Framework.Store.RecordsOf(TypeEntityName).FirstOrDefault(t => Convert.ToInt32(t.Get("TYPEID") ?? -1, CultureInfo.InvariantCulture) == id);
            return r == null ? null : new ActivityType(r);
        }

        /// <summary>The activity type of this name (case ignored); null when there is none.</summary>
        public ActivityType GetActivityType(string name)
        {
            Record r = Framework.Store.RecordsOf(TypeEntityName).FirstOrDefault(t => string.Equals(t.GetString("NAME"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : new ActivityType(r);
        }

        public ActivityType GetActivityType(StandardActivityType type) { return TypeById((int)type); }

        public ActivityType GetActivityType(int activityTypeId) { return TypeById(activityTypeId); }

        /// <summary>The active activity types.</summary>
        public ActivityType[] GetActivityTypes() { return GetActivityTypes(false); }

        /// <summary>The activity types; inactive ones too when <paramref name="includeInactive"/>.</summary>
        public ActivityType[] GetActivityTypes(bool includeInactive)
        {
            return Framework.Store.RecordsOf(TypeEntityName)
                .Where(r => includeInactive || !(r.Get("ISACTIVE") is bool) || (bool)r.Get("ISACTIVE"))
                .OrderBy(r => Convert.ToInt32(r.Get("TYPEID") ?? 0, CultureInfo.InvariantCulture))
                .Select(r => new ActivityType(r)).ToArray();
        }

        /// <summary>Adds a custom activity type with its results (history types).</summary>
        public void InsertCustomActivityType(string name, string description, Image image, bool active, BareCustomHistoryType[] results)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("An activity type needs a name.");
            if (GetActivityType(name) != null) throw new InvalidOperationException("The activity type " + name + " exists.");
            ActStore s = Framework.Store;
            int id = s.RecordsOf(TypeEntityName).Select(r => Convert.ToInt32(r.Get("TYPEID") ?? 0, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max() + 1;
            if (id < 100) id = 100;
            Record t = s.NewRecord(TypeEntityName);
            t.Set("TYPEID", id);
            t.Set("NAME", name);
            t.Set("DESCRIPTION", description ?? "");
            t.Set("ISCUSTOM", true);
            t.Set("ISACTIVE", active);
            s.Store(t);
            Framework.Histories.AddTypes(new ActivityType(t), results);
        }

        /// <summary>Sets the results (history types) of a custom activity type: new names are added.</summary>
        public void UpdateCustomActivityType(ActivityType type, bool active, BareCustomHistoryType[] results)
        {
            if (type == null) throw new ArgumentNullException("type");
            type.Record.Set("ISACTIVE", active);
            Framework.Store.Store(type.Record);
            Framework.Histories.AddTypes(type, results);
        }

        /// <summary>The pick list of the regarding texts of an activity type (pick list named after the type); null when there is none.</summary>
        public PickLists.PickList GetRegardingPicklist(ActivityType activityType)
        {
            return activityType == null ? null : Framework.PickLists.GetPickList(activityType.Name);
        }

        public ActivityPriority GetActivityPriority(string name)
        {
            int i = Array.FindIndex(ActivityPriority.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return new ActivityPriority(i < 0 ? 0 : i);
        }

        // ---- activities -------------------------------------------------------------------------------

        /// <summary>A new activity of this type for the user; it is stored when it is updated.</summary>
        public ActivityTemplate CreateActivity(ActivityType type, DateTime start, DateTime end, Guid scheduledForUserId)
        {
            Record r = Framework.Store.NewRecord(EntityName);
            r.Set("TYPEID", type == null ? 0 : type.ActivityTypeId);
            r.Set("STARTTIME", start);
            r.Set("ENDTIME", end < start ? start : end);
            r.Set("SCHEDULEDFORID", scheduledForUserId);
            r.Set("SCHEDULEDBYID", Framework.currentUserId);
            r.Set("ISCLEARED", false);
            r.Set("ISPRIVATE", false);
            r.Set("ACCEPTED", 0);
            r.Set("PRIORITY", 0);
            return new ActivityTemplate(Framework, r);
        }

        internal IEnumerable<Record> Records() { return Framework.Store.RecordsOf(EntityName); }

        internal ActivityList Fetch(IEnumerable<Record> records, IActivityFilterCriteria[] filters, SortCriteria sort)
        {
            IEnumerable<Record> found = records.Where(r => RecordFilters.MatchesAll(filters, r));
            found = SortCriteria.Apply(found, sort == null ? null : new[] { sort });
            return new ActivityList(found.Select(r => new Activity(Framework, r)));
        }

        /// <summary>The activities of a contact that meet the filters.</summary>
        public ActivityList GetActivitiesForContact(ActivitySortCriteria sort, IActivityFilterCriteria[] filters, Contact contact, FirstInstanceRestriction restriction)
        {
            if (contact == null) return new ActivityList(new Activity[0]);
            HashSet<Guid> ids = new HashSet<Guid>(Framework.Store.LinkedBack("ActivityContact", contact.ID));
            IEnumerable<Record> records = Records().Where(r => ids.Contains(r.ID));
            if (restriction == FirstInstanceRestriction.OpenActivitiesOnly) records = records.Where(r => !(r.Get("ISCLEARED") is bool && (bool)r.Get("ISCLEARED")));
            return Fetch(records, filters, sort);
        }

        /// <summary>The activities that meet the filters and start between the two dates.</summary>
        public ActivityList GetActivityList(ActivitySortCriteria sort, IActivityFilterCriteria[] filters, DateTime from, DateTime to)
        {
            return Fetch(Records().Where(r => r.GetDate("STARTTIME") >= from && r.GetDate("STARTTIME") <= to), filters, sort);
        }

        /// <summary>
        /// The calendar of the users (accessors): their activities that meet the filters and take place between
        /// the two dates; all users' when no accessor is given.
        /// </summary>
        public Activity[] GetActivitiesForCalendar(IActivityFilterCriteria[] filters, ActivityAccessor[] accessors, bool includePrivateOfOthers, DateTime from, DateTime to)
        {
            HashSet<Guid> users = accessors == null || accessors.Length == 0 ? null : new HashSet<Guid>(accessors.Where(a => a != null).Select(a => a.ID));
            IEnumerable<Record> records = Records().Where(r =>
            {
                DateTime? start = r.GetDate("STARTTIME");
                DateTime? end = r.GetDate("ENDTIME") ?? start;
                if (start == null || start.Value > to || end.Value < from) return false;
                if (users == null) return true;
                return users.Contains(r.GetGuid("SCHEDULEDFORID"));
            });
            if (!includePrivateOfOthers)
            {
                records = records.Where(r => !(r.Get("ISPRIVATE") is bool && (bool)r.Get("ISPRIVATE")) || r.GetGuid("SCHEDULEDFORID") == Framework.currentUserId);
            }
            return Fetch(records, filters, new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.StartTime), ListSortDirection.Ascending)).ToArray();
        }

        public ActivityList GetActivityInstancesByActivityId(Guid[] ids)
        {
            HashSet<Guid> wanted = new HashSet<Guid>(ids ?? new Guid[0]);
            return Fetch(Records().Where(r => wanted.Contains(r.ID)), null, null);
        }

        /// <summary>The contacts of an activity.</summary>
        public ContactList ActivityContactsAsContactList(IActivity activity, SortCriteria[] sort)
        {
            Guid[] ids = activity == null ? new Guid[0] : activity.ActivityContacts.Select(c => c.ContactID).ToArray();
            return Framework.Contacts.GetContactsByID(sort, ids);
        }

        /// <summary>Deletes the activity (for the accessor; the stand-in keeps no recurring instances).</summary>
        public void DeleteActivity(IActivity activity, ActivityAccessor accessor, bool allInstances)
        {
            ActivityTemplate a = activity as ActivityTemplate;
            if (a == null || !a.Record.IsStored) return;
            Framework.Store.Remove(a.Record);
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Activities.ActivityManager activities;
        public Activities.ActivityManager Activities { get { return activities ?? (activities = new Activities.ActivityManager(this)); } }
    }
}
