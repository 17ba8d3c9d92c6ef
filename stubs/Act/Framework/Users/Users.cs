// Stand-in for the Act! SDK: users (records of entity "User": NAME, LOGON, PASSWORD, ROLE, CONTACTID = the
// user's "My Record"), their roles and teams, over the stand-in database. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.Database;

namespace Act.Framework.Users
{
    /// <summary>A user of the database.</summary>
    public partial class User : IRecordHolder
    {
        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal User(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        Record IRecordHolder.Record { get { return Record; } }
        void IRecordHolder.OnFieldChanged(FieldDescriptor field, object oldValue, object newValue) { }

        public Guid ID { get { return Record.ID; } }

        /// <summary>The name shown for the user.</summary>
        public string DisplayName { get { return Record.GetString("NAME"); } }

        /// <summary>The name the user logs on with.</summary>
        public string UserLogOn { get { return Record.GetString("LOGON"); } }

        public Roles.Role Role { get { return new Roles.Role(Record.GetString("ROLE")); } }

        /// <summary>The user's own contact record ("My Record"); null when it is missing.</summary>
        public Contact Contact
        {
            get
            {
                Guid id = Record.GetGuid("CONTACTID");
                if (id == Guid.Empty) return null;
                ContactList list = Framework.Contacts.GetContactsByID(null, new[] { id });
                return list.Count > 0 ? list[0] : null;
            }
        }

        public override bool Equals(object obj)
        {
            User other = obj as User;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode() { return ID.GetHashCode(); }

        public override string ToString() { return DisplayName; }
    }

    /// <summary>Reaches the users of the database.</summary>
    public partial class UserManager
    {
        internal const string EntityName = "User";
        internal readonly ActFramework Framework;

        internal UserManager(ActFramework framework) { Framework = framework; }

        internal IEnumerable<User> All()
        {
            return Framework.Store.RecordsOf(EntityName).Select(r => new User(Framework, r)).ToList();
        }

        /// <summary>Every user.</summary>
        public User[] Users { get { return All().ToArray(); } }

        /// <summary>The users whose record is not marked inactive.</summary>
        public int ActiveUserCount { get { return All().Count(u => !(u.Record.Get("ISACTIVE") is bool) || (bool)u.Record.Get("ISACTIVE")); } }

        /// <summary>The user with this id; null when there is none.</summary>
        public User GetUser(Guid id)
        {
            Record r = Framework.Store.Find(EntityName, id);
            return r == null ? null : new User(Framework, r);
        }

        /// <summary>The user with this logon name; null when there is none.</summary>
        public User GetUser(string logOnName)
        {
            if (string.IsNullOrEmpty(logOnName)) return null;
            return All().FirstOrDefault(u => string.Equals(u.UserLogOn, logOnName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Act.Framework.Roles
{
    /// <summary>A user's role, named by the ROLE value of the user's record.</summary>
    public partial class Role
    {
        internal Role(string name) { Name = name ?? ""; }

        public string Name { get; private set; }

        /// <summary>1 Administrator, 2 Manager, 3 Standard, 0 any other role.</summary>
        public int RoleID
        {
            get
            {
                int i = Array.FindIndex(new[] { "Administrator", "Manager", "Standard" }, n => string.Equals(n, Name, StringComparison.OrdinalIgnoreCase));
                return i + 1;
            }
        }

        public static bool operator ==(Role a, Role b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            return string.Equals(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator !=(Role a, Role b) { return !(a == b); }

        public override bool Equals(object obj) { return this == (obj as Role); }
        public override int GetHashCode() { return Name.ToUpperInvariant().GetHashCode(); }
        public override string ToString() { return Name; }
    }

    /// <summary>The roles a user can have.</summary>
    public partial class RoleManager
    {
        public Role Role_Administrator { get { return new Role("Administrator"); } }
        public Role Role_Manager { get { return new Role("Manager"); } }
        public Role Role_Standard { get { return new Role("Standard"); } }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Users.UserManager users;
        private Roles.RoleManager roles;

        public Users.UserManager Users { get { return users ?? (users = new Users.UserManager(this)); } }

        public Roles.RoleManager Roles { get { return roles ?? (roles = new Roles.RoleManager()); } }

        /// <summary>The user logged on.</summary>
        public Users.User CurrentUser
        {
            get
            {
                Database.Record r = Store.Find("User", currentUserId);
                return r == null ? null : new Users.User(this, r);
            }
        }
    }
}
