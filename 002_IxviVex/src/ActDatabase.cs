/*
 * Wraps an ACT framework instance held in one private field and exposes read-only queries about
 * the open database. These cover whether it is a remote subscriber, how many users are logged in
 * and who they are, and its lock state. Every property reads live from the framework on each
 * access and nothing is cached, so repeated reads may return different answers. The lock checks
 * chain through one another: each boolean reads the lock type, which fetches fresh lock
 * information, so each test costs its own retrieval.
 */
using System;
using System.Reflection;
using System.Text;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.ActDatabase;
using System.Runtime.CompilerServices;



namespace IxviVex
{
    public class ActDatabase
    {
        /// <summary>
        /// Framework instance that every property goes through; each getter dereferences it on
        /// every call.
        /// </summary>
        private ActFramework actfwk;

        public Assembly Version { get; private set; }

        public bool isRemoteDatabase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                // Casts the framework's database object to the manager type to reach the
                // subscriber flag, the same value that IsRemoteDB returns.
                return (((ActDatabaseManager)((ActFramework)actfwk).ActDatabase).IsSubscriber);
            }
        }

        public static DateTime actMinDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fixed lower bound of 1 January 1900, built anew on each read.
                return new DateTime(1900, 01, 01);
            }
        }

        public bool IsRemoteDB
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((ActDatabaseManager)((ActDatabaseManager)actfwk.ActDatabase)).IsSubscriber;
            }
        }

        public bool CanLockImmediately
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return actfwk.Database.CanILockImmediately();
            }
        }

        public int NumberOfLoggedInUsers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((ActDatabaseManager)actfwk.ActDatabase).GetActiveUsersCount();
            }
        }

        public string LoggedInUserNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                StringBuilder sbUsers;
                SessionUser[] sessionUsers;
                bool bHasSessionUsers;
                sbUsers = new StringBuilder();

                // A null array from GetLoggedInUsers gives an empty string rather than an
                // exception. Otherwise each name is followed by a line break, so two users give
                // two lines with a trailing newline.
                sessionUsers = this.GetLoggedInUsers;
                bHasSessionUsers = sessionUsers != null;
                if( bHasSessionUsers )
                {
                    foreach( SessionUser sessionUser in sessionUsers ) 
                    {
                        sbUsers.AppendLine(sessionUser.UserName);
                    }
                }
                return sbUsers.ToString();
            }
        }

        public SessionUser[] GetLoggedInUsers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Asks the manager for the current session users on each read; the result is cast
                // to an array of SessionUser.
                return (SessionUser[])((ActDatabaseManager)((ActDatabaseManager)actfwk.ActDatabase)).GetSessionUsers();
            }
        }

        public DatabaseLockInformation GetDBLockInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return actfwk.ActDatabase.RetrieveDatabaseLockInfo();
            }
        }
        public DatabaseLockType GetDBLockStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Retrieves fresh lock information on each read, so the three state checks below
                // each perform their own retrieval.
                return GetDBLockInfo.LockType;
            }
        }

        public bool isDBLocked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each state check reads the status anew, so testing two of them one after another
                // can see different states if the lock changes between the calls.
                return (GetDBLockStatus == DatabaseLockType.Locked);
            }
        }
        public bool isDBUnlocked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (GetDBLockStatus == DatabaseLockType.Unlocked);
            }
        }
        public bool isDBLockPending
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (GetDBLockStatus == DatabaseLockType.Pending);
            }
        }
    }
}
