// Stand-in for the Act! SDK: the framework's root types (record types, filter criteria of fetches, logon and lock
// kinds). Filter criteria really filter the stored records. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Act.Framework.Database;

namespace Act.Framework
{
    /// <summary>The kinds of record (Optional1/2: the two optional address record kinds).</summary>
    public enum RecordType
    {
        Contact, Company, Group, Opportunity, OpportunityProduct, Optional1, Optional2,
    }

    /// <summary>Anything that is a record of the database (contacts, companies, groups, opportunities...).</summary>
    public partial interface IEntity
    {
        Guid ID { get; }
    }

    /// <summary>A condition on one field that a fetch keeps records by.</summary>
    public partial interface IFilterCriteria
    {
    }

    /// <summary>How the stand-in tests a filter on a stored record.</summary>
    internal interface IRecordFilter
    {
        bool Matches(Record record);
    }

    /// <summary>Keeps records whose field compares to a value.</summary>
    public partial class ComparisonFilterCriteria : IFilterCriteria, IRecordFilter
    {
        public enum Operation { Equal, Like }

        public ComparisonFilterCriteria(FieldDescriptor field, Operation operation, object value)
        {
            Field = field;
            Op = operation;
            Value = value;
        }

        public FieldDescriptor Field { get; private set; }
        public Operation Op { get; private set; }
        public object Value { get; private set; }

        bool IRecordFilter.Matches(Record record)
        {
            object stored = record.Get(Field.ColumnName);
            switch (Op)
            {
                case Operation.Like:
                    return ValueTest.Like(Convert.ToString(stored, CultureInfo.InvariantCulture) ?? "", Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "");
                default:
                    return ValueTest.Compare(stored, Value, Field.ACTFieldType) == 0;
            }
        }
    }

    /// <summary>Keeps records whose field holds one of the values.</summary>
    public partial class InFilterCriteria : IFilterCriteria, IRecordFilter
    {
        public InFilterCriteria(FieldDescriptor field, IEnumerable values)
        {
            Field = field;
            Values = values == null ? new object[0] : values.Cast<object>().ToArray();
        }

        public FieldDescriptor Field { get; private set; }
        public object[] Values { get; private set; }

        bool IRecordFilter.Matches(Record record)
        {
            object stored = record.Get(Field.ColumnName);
            return Values.Any(v => ValueTest.Compare(stored, v, Field.ACTFieldType) == 0);
        }
    }

    /// <summary>Keeps records whose date field lies between two moments (both included).</summary>
    public partial class DateFilterCriteria : IFilterCriteria, IRecordFilter
    {
        public DateFilterCriteria(FieldDescriptor field, DateTime from, DateTime to)
        {
            Field = field;
            From = from;
            To = to;
        }

        public FieldDescriptor Field { get; private set; }
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }

        bool IRecordFilter.Matches(Record record)
        {
            DateTime? d = record.GetDate(Field.ColumnName);
            return d.HasValue && d.Value >= From && d.Value <= To;
        }
    }

    /// <summary>Applies filter criteria to stored records.</summary>
    internal static partial class Filters
    {
        public static IEnumerable<Record> Apply(IEnumerable<Record> records, IEnumerable<IFilterCriteria> filters)
        {
            if (filters == null) return records;
            List<IRecordFilter> tests = filters.OfType<IRecordFilter>().ToList();
            return records.Where(r => tests.All(t => t.Matches(r)));
        }
    }

    /// <summary>How stored values compare with the values a caller gives (text, numbers, dates, flags).</summary>
    internal static partial class ValueTest
    {
        /// <summary>Compares a stored value with a given one as the field's type says; text without case.</summary>
        public static int Compare(object stored, object given, FieldDataType type)
        {
            if (given is Enum) given = Convert.ToInt32(given, CultureInfo.InvariantCulture);
            if (IsEmpty(stored) && IsEmpty(given)) return 0;
            if (IsEmpty(stored)) return -1;
            if (IsEmpty(given)) return 1;
            if (stored is Guid || given is Guid)
                return string.Compare(stored.ToString(), given.ToString(), StringComparison.OrdinalIgnoreCase);
            if (stored is DateTime || ActStoreValues.IsDate(type))
            {
                DateTime? a = AsDate(stored), b = AsDate(given);
                if (a.HasValue && b.HasValue) return a.Value.CompareTo(b.Value);
            }
            if (stored is bool || given is bool || ActStoreValues.IsFlag(type))
            {
                bool a = (bool)ActStoreValues.Coerce(stored, FieldDataType.Boolean), b = (bool)ActStoreValues.Coerce(given, FieldDataType.Boolean);
                return a.CompareTo(b);
            }
            decimal x, y;
            if (AsNumber(stored, out x) && AsNumber(given, out y) && (ActStoreValues.IsNumber(type) || !(stored is string) || !(given is string)))
                return x.CompareTo(y);
            return string.Compare(Text(stored), Text(given), StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsEmpty(object v)
        {
            return v == null || v is DBNull || (v is string && ((string)v).Length == 0);
        }

        public static string Text(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("s", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture) ?? "";
        }

        public static DateTime? AsDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            string s = v as string;
            if (string.IsNullOrWhiteSpace(s)) return null;
            DateTime d;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return null;
        }

        public static bool AsNumber(object v, out decimal n)
        {
            n = 0;
            if (v == null || v is bool || v is DateTime) return false;
            if (v is string) return decimal.TryParse((string)v, NumberStyles.Any, CultureInfo.InvariantCulture, out n);
            try { n = Convert.ToDecimal(v, CultureInfo.InvariantCulture); return true; } catch { return false; }
        }

        /// <summary>SQL-like match: % and * stand for any text, _ and ? for one character; without wildcards, a contains test.</summary>
        public static bool Like(string text, string pattern)
        {
            if (pattern.IndexOfAny(new[] { '%', '*', '_', '?' }) < 0) return text.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
            string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("\\*", ".*").Replace("_", ".").Replace("\\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(text, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
        }
    }

    /// <summary>How a logon is recorded.</summary>
    public enum LogonTrack { None }

    /// <summary>Why the database is locked.</summary>
    public enum DatabaseLockReason { Exclusive, CustomField }

    public partial class ActFramework
    {
        /// <summary>The logon with every option (a plug-in reaches it by reflection): the stand-in honours the user,
        /// password, host and database; the server address, the flags and the tracking kind change nothing here.</summary>
        internal void LogOn(string userName, string password, string server, string host, string databaseName,
            bool option1, bool option2, bool option3, bool option4, bool option5, LogonTrack track)
        {
            LogOnTo(ResolveDatabaseFile(databaseName), host, userName, password);
        }
    }
}
