// Stand-in for the Act! SDK: facts about the database (its schema version, file, sessions and lock). The
// stand-in database is one local file with one session; a setting of the file makes it a synchronising subscriber.
// Called members only.
using System;
using System.Linq;

namespace Act.Framework.ActDatabase
{
    /// <summary>The state of the database lock.</summary>
    public enum DatabaseLockType { Unlocked, Locked, Pending }

    /// <summary>Who holds the database lock and why.</summary>
    public partial class DatabaseLockInformation
    {
        internal DatabaseLockInformation(DatabaseLockType type, string reason) { LockType = type; Reason = reason ?? ""; }
        public DatabaseLockType LockType { get; private set; }
        public string Reason { get; private set; }
    }

    /// <summary>A user logged on to the database.</summary>
    public partial class SessionUser
    {
        internal SessionUser(string userName) { UserName = userName; }
        public string UserName { get; private set; }
    }

    /// <summary>Facts about the logged-on database.</summary>
    public partial class ActDatabaseManager
    {
        private readonly ActFramework framework;
        internal ActDatabaseManager(ActFramework framework) { this.framework = framework; }

        /// <summary>The schema version the file names (setting "SchemaVersion").</summary>
        public string SchemaVersion
        {
            get { string v; return framework.Store.Settings.TryGetValue("SchemaVersion", out v) ? v : ""; }
        }

        /// <summary>A synchronising subscriber: the file's setting "Subscriber" says so (True).</summary>
        public bool IsSubscriber
        {
            get { string v; return framework.Store.Settings.TryGetValue("Subscriber", out v) && string.Equals(v, "True", StringComparison.OrdinalIgnoreCase); }
        }

        public string DatabasePath { get { return framework.Store.Path; } }

        public int GetActiveUsersCount() { return 1; }

        public SessionUser[] GetSessionUsers()
        {
            Database.Record user = framework.Store.Find("User", framework.currentUserId);
            return new[] { new SessionUser(user == null ? "" : user.GetString("NAME")) };
        }

        public DatabaseLockInformation RetrieveDatabaseLockInfo()
        {
            Database.DatabaseLock l = framework.Store.Lock;
            return l == null ? new DatabaseLockInformation(DatabaseLockType.Unlocked, null) : new DatabaseLockInformation(DatabaseLockType.Locked, l.Description);
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private global::Act.Framework.ActDatabase.ActDatabaseManager actDatabase;
        public global::Act.Framework.ActDatabase.ActDatabaseManager ActDatabase
        {
            get { return actDatabase ?? (actDatabase = new global::Act.Framework.ActDatabase.ActDatabaseManager(this)); }
        }
    }
}
