// Stand-in for the Act! SDK: the framework object, logged on to one XML database file. Called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Act.Framework.Database;

namespace Act.Framework
{
    /// <summary>Thrown when a call needs a logged-on framework.</summary>
    public partial class NotLoggedOnException : Exception
    {
        public NotLoggedOnException() : base("The framework is not logged on to a database.") { }
    }

    /// <summary>The entry point to a database: log on, then reach each kind of record through its manager.</summary>
    public partial class ActFramework
    {
        internal ActStore store;

        /// <summary>The database that is logged on to; throws when none is.</summary>
        internal ActStore Store
        {
            get
            {
                if (store == null) throw new NotLoggedOnException();
                return store;
            }
        }

        public bool IsLoggedOn { get { return store != null; } }

        /// <summary>The name of the database logged on to.</summary>
        public string CurrentDatabase { get { return Store.Name; } }

        /// <summary>The host named at logon (this machine when none was).</summary>
        public string CurrentHost { get { return string.IsNullOrEmpty(Store.Host) ? Environment.MachineName : Store.Host; } }

        /// <summary>Logs on to the database file <paramref name="databaseFile"/> (a .pad file in Act!; here the XML file).</summary>
        public void LogOn(string databaseFile, string userName, string password)
        {
            LogOnTo(ResolveDatabaseFile(databaseFile), null, userName, password);
        }

        /// <summary>Logs on to the database named <paramref name="databaseName"/> on <paramref name="host"/>.</summary>
        public void LogOn(string userName, string password, string host, string databaseName)
        {
            LogOnTo(ResolveDatabaseFile(databaseName), host, userName, password);
        }

        public void LogOff()
        {
            store = null;
            currentUserId = Guid.Empty;
        }

        /// <summary>A database is named by its file, or by a file "name.xml" in the current folder or ACT_DATABASE_FOLDER.</summary>
        internal static string ResolveDatabaseFile(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("No database was named.");
            if (File.Exists(name)) return name;
            List<string> folders = new List<string> { Environment.CurrentDirectory };
            string folder = Environment.GetEnvironmentVariable("ACT_DATABASE_FOLDER");
            if (!string.IsNullOrEmpty(folder)) folders.Insert(0, folder);
            foreach (string f in folders)
            {
                string candidate = Path.Combine(f, name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? name : name + ".xml");
                if (File.Exists(candidate)) return candidate;
            }
            throw new FileNotFoundException("The database " + name + " cannot be found.", name);
        }

        internal void LogOnTo(string file, string host, string userName, string password)
        {
            ActStore s = ActStore.Load(file);
            if (!string.IsNullOrEmpty(host)) s.Host = host;
            Record user = s.RecordsOf("User").FirstOrDefault(u =>
                string.Equals(u.GetString("LOGON"), userName ?? "", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(u.GetString("NAME"), userName ?? "", StringComparison.OrdinalIgnoreCase));
            if (user == null) throw new UnauthorizedAccessException("There is no user " + userName + " in " + s.Name + ".");
            if (user.GetString("PASSWORD") != (password ?? "")) throw new UnauthorizedAccessException("The password for " + userName + " is wrong.");
            store = s;
            currentUserId = user.ID;
        }

        internal Guid currentUserId;

        /// <summary>Finds a field of an entity by "TABLE.COLUMN", column, display name, or "Entity.display name".</summary>
        internal FieldDescriptor FindField(string entity, string name)
        {
            FieldDefinition d = FindDefinition(entity, name);
            return d == null ? null : Descriptor(d);
        }

        /// <summary>A field by name; the name type says which of its names is given (an internal name is "_" and the
        /// column, e.g. "_CreateDate"; any when unspecified).</summary>
        internal FieldDefinition FindDefinition(string entity, string name, MutableEntities.FieldNameType nameType)
        {
            FieldDefinition d = null;
            List<FieldDefinition> all = Store.FieldsOf(entity).ToList();
            switch (nameType)
            {
                case MutableEntities.FieldNameType.Display:
                case MutableEntities.FieldNameType.DisplayName:
                case MutableEntities.FieldNameType.UserDescription:
                case MutableEntities.FieldNameType.Alias:
                    d = all.FirstOrDefault(f => nameType == MutableEntities.FieldNameType.Alias && string.Equals(f.Alias, name, StringComparison.OrdinalIgnoreCase))
                        ?? all.FirstOrDefault(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase));
                    break;
                case MutableEntities.FieldNameType.Column:
                case MutableEntities.FieldNameType.COLUMN_NAME:
                case MutableEntities.FieldNameType.ColumnName:
                case MutableEntities.FieldNameType.SqlColumnName:
                case MutableEntities.FieldNameType.PhysicalName:
                    d = all.FirstOrDefault(f => string.Equals(f.Column, name, StringComparison.OrdinalIgnoreCase));
                    break;
                case MutableEntities.FieldNameType.InternalField:
                    d = all.FirstOrDefault(f => string.Equals("_" + f.Column, name, StringComparison.OrdinalIgnoreCase));
                    break;
            }
            return d ?? FindDefinition(entity, name);
        }

        internal FieldDefinition FindDefinition(string entity, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string n = name.Trim();
            List<FieldDefinition> fields = Store.FieldsOf(entity).ToList();
            Func<FieldDefinition, bool>[] tests =
            {
                f => string.Equals(f.Name, n, StringComparison.OrdinalIgnoreCase),
                f => string.Equals(f.DisplayName, n, StringComparison.OrdinalIgnoreCase),
                f => string.Equals(f.Column, n, StringComparison.OrdinalIgnoreCase),
                f => string.Equals(f.Entity + "." + f.DisplayName, n, StringComparison.OrdinalIgnoreCase),
                f => string.Equals(f.Entity + "." + f.Column, n, StringComparison.OrdinalIgnoreCase),
                f => string.Equals(f.DisplayName.Replace(" ", ""), n.Replace(" ", ""), StringComparison.OrdinalIgnoreCase),
            };
            foreach (Func<FieldDefinition, bool> test in tests)
            {
                FieldDefinition found = fields.FirstOrDefault(test);
                if (found != null) return found;
            }
            return null;
        }

        private readonly Dictionary<FieldDefinition, FieldDescriptor> descriptors = new Dictionary<FieldDefinition, FieldDescriptor>();

        /// <summary>The one descriptor object of a field, of the class its entity uses.</summary>
        internal FieldDescriptor Descriptor(FieldDefinition d)
        {
            FieldDescriptor fd;
            if (!descriptors.TryGetValue(d, out fd))
            {
                fd = EntityKinds.CreateDescriptor(d);
                fd.Framework = this;
                descriptors[d] = fd;
            }
            return fd;
        }

        internal IEnumerable<FieldDescriptor> Descriptors(string entity)
        {
            return Store.FieldsOf(entity).Select(Descriptor).ToList();
        }
    }

    /// <summary>Which descriptor class each kind of record uses; each manager registers its own.</summary>
    internal static partial class EntityKinds
    {
        internal static readonly Dictionary<string, Func<FieldDefinition, FieldDescriptor>> Factories =
            new Dictionary<string, Func<FieldDefinition, FieldDescriptor>>(StringComparer.OrdinalIgnoreCase)
            {
                { "Contact", d => new Contacts.ContactFieldDescriptor(d) },
                { "SecondaryContact", d => new Contacts.ContactFieldDescriptor(d) },
                { "Company", d => new Companies.CompanyFieldDescriptor(d) },
                { "Group", d => new Groups.GroupFieldDescriptor(d) },
                { "Opportunity", d => new Opportunities.OpportunityFieldDescriptor(d) },
                { "OpportunityProduct", d => new CustomEntities.CustomEntityFieldDescriptor(d) },
                { "Product", d => new Products.ProductFieldDescriptor(d) },
                { "Activity", d => new Activities.ActivityFieldDescriptor(d) },
                { "History", d => new Histories.HistoryFieldDescriptor(d) },
                { "Note", d => new Notes.NoteFieldDescriptor(d) },
            };

        internal static FieldDescriptor CreateDescriptor(FieldDefinition d)
        {
            Func<FieldDefinition, FieldDescriptor> make;
            if (Factories.TryGetValue(d.Entity, out make)) return make(d);
            return new CustomEntities.CustomEntityFieldDescriptor(d); // custom entities by their own name
        }
    }
}
