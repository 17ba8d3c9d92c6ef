// Stand-in for the Act! SDK: calendar accessors and calendar delegation (records of entity "CalendarDelegate":
// GRANTORID, DELEGATEID, ACCESSLEVEL). Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.ActivityAccessors;
using Act.Framework.Database;

namespace Act.Framework.ActivityAccessors
{
    /// <summary>Whose calendar an activity is on: a user.</summary>
    public partial class ActivityAccessor
    {
        internal ActivityAccessor(Guid id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>The id of the user.</summary>
        public Guid ID { get; private set; }
        public string Name { get; private set; }

        public override string ToString() { return Name; }
    }
}

namespace Act.Framework.CalendarDelegates
{
    /// <summary>How far a delegate may use a grantor's calendar.</summary>
    public enum CalendarAccessLevel
    {
        User = 1,
    }

    /// <summary>A user as a delegate of the current user's calendar.</summary>
    public partial class UserCalendarDelegate
    {
        internal UserCalendarDelegate(Guid userId, int roleId, CalendarAccessLevel? level)
        {
            UserID = userId;
            RoleID = roleId;
            Level = level;
        }

        internal CalendarAccessLevel? Level;

        public Guid UserID { get; private set; }
        public int RoleID { get; private set; }

        public CalendarAccessLevel CalendarAccessLevel
        {
            get { return Level ?? default(CalendarAccessLevel); }
            set { Level = value; }
        }
    }

    /// <summary>Calendar delegation between users.</summary>
    public partial class CalendarDelegateManager
    {
        internal const string EntityName = "CalendarDelegate";
        internal readonly ActFramework Framework;

        internal CalendarDelegateManager(ActFramework framework) { Framework = framework; }

        private ActivityAccessor AccessorOf(Guid userId)
        {
            Users.User u = Framework.Users.GetUser(userId);
            return u == null ? null : new ActivityAccessor(u.ID, u.DisplayName);
        }

        /// <summary>The current user as the grantor of a calendar.</summary>
        public ActivityAccessor UserAsDelegationGrantor() { return AccessorOf(Framework.currentUserId); }

        /// <summary>The calendar of the user with this id; null when there is no such user.</summary>
        public ActivityAccessor GetCalendarDelegateGrantorByAccessorId(Guid userId) { return AccessorOf(userId); }

        /// <summary>The other users, each with the access the current user grants them.</summary>
        public UserCalendarDelegate[] UserDelegateList()
        {
            Guid me = Framework.currentUserId;
            return Framework.Users.Users.Where(u => u.ID != me).Select(u =>
            {
                Record r = Find(me, u.ID);
                CalendarAccessLevel? level = r == null ? (CalendarAccessLevel?)null : (CalendarAccessLevel)Enum.Parse(typeof(CalendarAccessLevel), r.GetString("ACCESSLEVEL"));
                return new UserCalendarDelegate(u.ID, u.Role.RoleID, level);
            }).ToArray();
        }

        /// <summary>Stores the access that the grantor gives each delegate that has a level.</summary>
        public void UpdateDelegateAccess(Guid grantorId, UserCalendarDelegate[] delegates)
        {
            ActStore s = Framework.Store;
            foreach (UserCalendarDelegate d in delegates ?? new UserCalendarDelegate[0])
            {
                if (d == null || d.Level == null || d.UserID == grantorId) continue;
                Record r = Find(grantorId, d.UserID) ?? s.NewRecord(EntityName);
                r.Set("GRANTORID", grantorId);
                r.Set("DELEGATEID", d.UserID);
                r.Set("ACCESSLEVEL", d.Level.Value.ToString());
                if (!r.IsStored) { s.Records.Add(r); r.IsStored = true; }
            }
            s.Save();
        }

        private Record Find(Guid grantorId, Guid delegateId)
        {
            return Framework.Store.RecordsOf(EntityName).FirstOrDefault(r => r.GetGuid("GRANTORID") == grantorId && r.GetGuid("DELEGATEID") == delegateId);
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private CalendarDelegates.CalendarDelegateManager calendarDelegates;
        public CalendarDelegates.CalendarDelegateManager CalendarDelegates
        {
            get { return calendarDelegates ?? (calendarDelegates = new CalendarDelegates.CalendarDelegateManager(this)); }
        }
    }
}
