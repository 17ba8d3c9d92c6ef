// Stand-in for the Act! SDK: activity series templates (records of entity "ActivitySeries": NAME; and of entity
// "ActivitySeriesItem": SERIESID, TYPEID, DAYOFFSET, STARTMINUTES, DURATION (minutes), REGARDING, DETAILS, PRIORITY)
// and their scheduling as activities. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Act.Framework.Activities;
using Act.Framework.Database;

namespace Act.Framework.ActivitySeries
{
    /// <summary>A series template: activities to schedule relative to an anchor date.</summary>
    public partial class ActivitySeries
    {
        internal readonly Record Record;
        internal readonly List<Record> ItemRecords;

        internal ActivitySeries(ActFramework framework, Record record, IEnumerable<Record> items)
        {
            Record = record;
            ItemRecords = items.ToList();
            Items = ItemRecords.Select(i =>
            {
                Record r = framework.Store.NewRecord("Activity");
                r.Set("TYPEID", i.Get("TYPEID"));
                r.Set("REGARDING", i.GetString("REGARDING"));
                r.Set("DETAILS", i.GetString("DETAILS"));
                r.Set("PRIORITY", i.Get("PRIORITY") ?? 0);
                r.Set("ISCLEARED", false);
                return new ActivityTemplate(framework, r);
            }).ToList();
        }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } }

        /// <summary>The activities of the series, as they will be scheduled.</summary>
        public List<ActivityTemplate> Items { get; private set; }
    }

    /// <summary>A list of series templates.</summary>
    public partial class ActivitySeriesList : IEnumerable<ActivitySeries>
    {
        private readonly List<ActivitySeries> items;
        internal ActivitySeriesList(IEnumerable<ActivitySeries> items) { this.items = items.ToList(); }

        public int Count { get { return items.Count; } }
        public ActivitySeries this[int index] { get { return items[index]; } }

        public IEnumerator<ActivitySeries> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>Reaches the series templates and schedules them.</summary>
    public partial class ActivitySeriesManager
    {
        internal readonly ActFramework Framework;
        internal ActivitySeriesManager(ActFramework framework) { Framework = framework; }

        public ActivitySeriesList GetActivitySeriesTemplates()
        {
            ActStore s = Framework.Store;
            List<Record> items = s.RecordsOf("ActivitySeriesItem").ToList();
            return new ActivitySeriesList(s.RecordsOf("ActivitySeries").Select(r =>
                new ActivitySeries(Framework, r, items.Where(i => i.GetGuid("SERIESID") == r.ID).OrderBy(i => Number(i, "DAYOFFSET")))));
        }

        public bool ActivitySeriesNameExists(string name)
        {
            return Framework.Store.RecordsOf("ActivitySeries").Any(r => string.Equals(r.GetString("NAME"), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stores the series' activities: each starts its day offset after the anchor date, at its start minutes,
        /// for its organizer's user (the current user when it has none); all carry one new series-applied id.
        /// </summary>
        public void ScheduleActivitySeries(ActivitySeries series, DateTime anchorDate)
        {
            if (series == null) throw new ArgumentNullException("series");
            Guid applied = Guid.NewGuid();
            for (int i = 0; i < series.Items.Count; i++)
            {
                ActivityTemplate item = series.Items[i];
                Record plan = series.ItemRecords[i];
                DateTime start = anchorDate.Date.AddDays(Number(plan, "DAYOFFSET")).AddMinutes(Number(plan, "STARTMINUTES"));
                item.Record.Set("STARTTIME", start);
                item.Record.Set("ENDTIME", start.AddMinutes(Number(plan, "DURATION")));
                Guid user = item.Record.GetGuid("SCHEDULEDBYID");
                if (user == Guid.Empty) user = Framework.currentUserId;
                item.Record.Set("SCHEDULEDBYID", user);
                item.Record.Set("SCHEDULEDFORID", user);
                item.Record.Set("SERIESAPPLIEDID", applied);
                item.Update();
            }
        }

        private static int Number(Record r, string column)
        {
            object v = r.Get(column);
            try { return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); } catch { return 0; }
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private ActivitySeries.ActivitySeriesManager activitySeries;
        public ActivitySeries.ActivitySeriesManager ActivitySeries
        {
            get { return activitySeries ?? (activitySeries = new ActivitySeries.ActivitySeriesManager(this)); }
        }
    }
}
