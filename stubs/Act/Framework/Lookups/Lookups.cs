// Stand-in for the Act! SDK: look-ups (criteria on fields that select contacts, companies, groups, opportunities).
// A look-up really filters the stored records. Called members only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Shared.Collections;

namespace Act.Framework.Lookups
{
    /// <summary>How a criterion compares a field with its value.</summary>
    public enum OperatorEnum
    {
        Equals = 3, IsNot = 4, GreaterThan = 5, LessThan = 6, StartsWith = 7, Contains = 8, IsLike = 9,
        GreaterThanOrEqual = 10, LessThanOrEqual = 11, IsAfter = 12, Exists = 13, ContainsData = 14, AnyText = 15, AnyValue = 100,
    }

    /// <summary>How a criterion joins the next one (the last one's operator is not used).</summary>
    public enum LogicalOperator { None = 0, And = 1, Or = 2, BeginGroup = 3 }

    /// <summary>Special values of a look-up on one field: each selects the records whose field holds a value.</summary>
    public enum ValueEnum { NotNull = 1, Anything = 2, Max = 3, ContainsData = 4, Holiday = 5, AnyValue = 100 }

    /// <summary>A field that criteria test.</summary>
    public partial class CriteriaColumn
    {
        internal CriteriaColumn(FieldDescriptor field) { Field = field; }
        internal FieldDescriptor Field { get; private set; }
        public string Name { get { return Field.Name; } }
        public string DisplayName { get { return Field.DisplayName; } }
    }

    /// <summary>One condition of a look-up: opening brackets, field, operator, value, closing brackets, and the join to the next.</summary>
    public partial class Criteria
    {
        public Criteria(LogicalOperator logicalOperator, byte leftParentheses, byte rightParentheses, CriteriaColumn column, OperatorEnum op, object value)
        {
            LogicalOperator = logicalOperator;
            LeftParentheses = leftParentheses;
            RightParentheses = rightParentheses;
            Column = column;
            Operator = op;
            Value = value;
        }

        public LogicalOperator LogicalOperator { get; set; }
        public byte LeftParentheses { get; set; }
        public byte RightParentheses { get; set; }
        public CriteriaColumn Column { get; set; }
        public OperatorEnum Operator { get; set; }
        public object Value { get; set; }

        internal bool Matches(Record r)
        {
            FieldDescriptor f = Column.Field;
            object stored = r.Get(f.ColumnName);
            if (Value is ValueEnum) return !ValueTest.IsEmpty(stored);
            return Test(stored, Operator, Value, f.ACTFieldType);
        }

        internal static bool Test(object stored, OperatorEnum op, object value, FieldDataType type)
        {
            string text = ValueTest.Text(stored), given = Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
            switch (op)
            {
                case OperatorEnum.Equals: return DateOrValueEquals(stored, value, type);
                case OperatorEnum.IsNot: return !DateOrValueEquals(stored, value, type);
                case OperatorEnum.GreaterThan:
                case OperatorEnum.IsAfter: return !ValueTest.IsEmpty(stored) && ValueTest.Compare(stored, value, type) > 0;
                case OperatorEnum.GreaterThanOrEqual: return !ValueTest.IsEmpty(stored) && ValueTest.Compare(stored, value, type) >= 0;
                case OperatorEnum.LessThan: return !ValueTest.IsEmpty(stored) && ValueTest.Compare(stored, value, type) < 0;
                case OperatorEnum.LessThanOrEqual: return !ValueTest.IsEmpty(stored) && ValueTest.Compare(stored, value, type) <= 0;
                case OperatorEnum.StartsWith: return text.StartsWith(given, StringComparison.OrdinalIgnoreCase);
                case OperatorEnum.Contains: return text.IndexOf(given, StringComparison.OrdinalIgnoreCase) >= 0;
                case OperatorEnum.IsLike: return ValueTest.Like(text, given);
                default: return !ValueTest.IsEmpty(stored);
            }
        }

        /// <summary>Equality; a date given without a time of day matches the whole day.</summary>
        private static bool DateOrValueEquals(object stored, object value, FieldDataType type)
        {
            if (stored is DateTime || ActStoreValues.IsDate(type))
            {
                DateTime? a = ValueTest.AsDate(stored), b = ValueTest.AsDate(value);
                if (a.HasValue && b.HasValue && b.Value.TimeOfDay == TimeSpan.Zero) return a.Value.Date == b.Value.Date;
            }
            return ValueTest.Compare(stored, value, type) == 0;
        }

        /// <summary>Evaluates criteria on a record: brackets first, then AND before OR.</summary>
        internal static bool Evaluate(IList<Criteria> criteria, Record r)
        {
            if (criteria.Count == 0) return true;
            // Tokens: "(" and ")" for brackets, "&" and "|" for the joins, true/false for each criterion.
            List<object> tokens = new List<object>();
            for (int i = 0; i < criteria.Count; i++)
            {
                Criteria c = criteria[i];
                for (int k = 0; k < c.LeftParentheses; k++) tokens.Add("(");
                tokens.Add(c.Matches(r));
                for (int k = 0; k < c.RightParentheses; k++) tokens.Add(")");
                if (i < criteria.Count - 1) tokens.Add(c.LogicalOperator == LogicalOperator.Or ? "|" : "&");
            }
            int pos = 0;
            return Or(tokens, ref pos);
        }

        private static bool Or(List<object> t, ref int pos)
        {
            bool result = And(t, ref pos);
            while (pos < t.Count && "|".Equals(t[pos])) { pos++; bool next = And(t, ref pos); result = result || next; }
            return result;
        }

        private static bool And(List<object> t, ref int pos)
        {
            bool result = Term(t, ref pos);
            while (pos < t.Count && "&".Equals(t[pos])) { pos++; bool next = Term(t, ref pos); result = result && next; }
            return result;
        }

        private static bool Term(List<object> t, ref int pos)
        {
            if (pos >= t.Count) return true;
            if ("(".Equals(t[pos]))
            {
                pos++;
                bool inner = Or(t, ref pos);
                if (pos < t.Count && ")".Equals(t[pos])) pos++;
                return inner;
            }
            bool value = t[pos] is bool && (bool)t[pos];
            pos++;
            while (pos < t.Count && ")".Equals(t[pos]) && !HasOpen(t, pos)) pos++; // unmatched closing brackets are ignored
            return value;
        }

        private static bool HasOpen(List<object> t, int pos)
        {
            int depth = 0;
            for (int i = 0; i < pos; i++) { if ("(".Equals(t[i])) depth++; else if (")".Equals(t[i])) depth--; }
            return depth > 0;
        }
    }

    /// <summary>The result of a look-up: the records that matched, fetched in an order.</summary>
    public abstract partial class LookupBase
    {
        internal readonly ActFramework Framework;
        internal readonly List<Record> Records;

        internal LookupBase(ActFramework framework, IEnumerable<Record> records)
        {
            Framework = framework;
            Records = records.ToList();
        }

        public int Count { get { return Records.Count; } }
    }

    public partial class ContactLookup : LookupBase
    {
        internal ContactLookup(ActFramework f, IEnumerable<Record> r) : base(f, r) { }
        public ContactList GetContacts(SortCriteria[] sort) { return new ContactList(Framework.Contacts.Fetch(Records, sort)); }
    }

    public partial class CompanyLookup : LookupBase
    {
        internal CompanyLookup(ActFramework f, IEnumerable<Record> r) : base(f, r) { }
        public CompanyList GetCompanies() { return GetCompanies(null); }
        public CompanyList GetCompanies(SortCriteria[] sort) { return new CompanyList(Framework.Companies.Fetch(Records, sort)); }
    }

    public partial class GroupLookup : LookupBase
    {
        internal GroupLookup(ActFramework f, IEnumerable<Record> r) : base(f, r) { }
        public GroupList GetGroups(SortCriteria[] sort) { return new GroupList(Framework.Groups.Fetch(Records, sort)); }
    }

    public partial class OpportunityLookup : LookupBase
    {
        internal OpportunityLookup(ActFramework f, IEnumerable<Record> r) : base(f, r) { }
        public OpportunityList GetOpportunities(SortCriteria[] sort) { return new OpportunityList(Framework.Opportunities.Fetch(Records, sort)); }
    }

    /// <summary>Runs look-ups over the records of the database.</summary>
    public partial class LookupManager
    {
        private readonly ActFramework framework;
        internal LookupManager(ActFramework framework) { this.framework = framework; }

        public CriteriaColumn GetCriteriaColumn(FieldDescriptor field)
        {
            if (field == null) throw new ArgumentNullException("field");
            return new CriteriaColumn(field);
        }

        /// <summary>The criteria column of the field in the table and column given.</summary>
        public CriteriaColumn GetCriteriaColumn(string tableName, string columnName, bool isRealName)
        {
            FieldDefinition d = framework.Store.Fields.FirstOrDefault(f => string.Equals(f.Table, tableName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(f.Column, columnName, StringComparison.OrdinalIgnoreCase));
            if (d == null) throw new ArgumentException("There is no field " + tableName + "." + columnName + ".");
            return new CriteriaColumn(framework.Descriptor(d));
        }

        private List<Record> Select(string entity, Criteria[] criteria)
        {
            List<Criteria> list = (criteria ?? new Criteria[0]).Where(c => c != null).ToList();
            return framework.Store.RecordsOf(entity).Where(r => Criteria.Evaluate(list, r)).ToList();
        }

        private static Criteria[] One(object value, OperatorEnum op, FieldDescriptor field)
        {
            return new[] { new Criteria(LogicalOperator.None, 0, 0, new CriteriaColumn(field), op, value) };
        }

        /// <summary>Contacts; without <paramref name="includeUsers"/>, the users' own contact records are left out.</summary>
        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool includePrivate, bool includeUsers)
        {
            List<Record> found = Select(ContactManager.EntityName, criteria);
            if (!includeUsers)
            {
                HashSet<Guid> myRecords = new HashSet<Guid>(framework.Store.RecordsOf("User").Select(u => u.GetGuid("CONTACTID")));
                found.RemoveAll(r => myRecords.Contains(r.ID));
            }
            return new ContactLookup(framework, found);
        }

        public ContactLookup LookupContactsReplace(object value, OperatorEnum op, FieldDescriptor field, bool includePrivate, bool includeUsers)
        {
            return LookupContactsReplace(One(value, op, field), includePrivate, includeUsers);
        }

        public ContactLookup LookupContactsReplace(ValueEnum value, OperatorEnum op, FieldDescriptor field, bool includePrivate, bool includeUsers)
        {
            return LookupContactsReplace(One(value, op, field), includePrivate, includeUsers);
        }

        public CompanyLookup LookupCompaniesReplace(Criteria[] criteria) { return new CompanyLookup(framework, Select(CompanyManager.EntityName, criteria)); }
        public CompanyLookup LookupCompaniesReplace(object value, OperatorEnum op, FieldDescriptor field) { return LookupCompaniesReplace(One(value, op, field)); }
        public CompanyLookup LookupCompaniesReplace(ValueEnum value, OperatorEnum op, FieldDescriptor field) { return LookupCompaniesReplace(One(value, op, field)); }

        public GroupLookup LookupGroupsReplace(Criteria[] criteria) { return new GroupLookup(framework, Select(GroupManager.EntityName, criteria)); }
        public GroupLookup LookupGroupsReplace(object value, OperatorEnum op, FieldDescriptor field) { return LookupGroupsReplace(One(value, op, field)); }
        public GroupLookup LookupGroupsReplace(ValueEnum value, OperatorEnum op, FieldDescriptor field) { return LookupGroupsReplace(One(value, op, field)); }

        public OpportunityLookup LookupOpportunitiesReplace(Criteria[] criteria) { return new OpportunityLookup(framework, Select(OpportunityManager.EntityName, criteria)); }
        public OpportunityLookup LookupOpportunitiesReplace(object value, OperatorEnum op, FieldDescriptor field) { return LookupOpportunitiesReplace(One(value, op, field)); }
        public OpportunityLookup LookupOpportunitiesReplace(ValueEnum value, OperatorEnum op, FieldDescriptor field) { return LookupOpportunitiesReplace(One(value, op, field)); }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Lookups.LookupManager lookups;
        public Lookups.LookupManager Lookups { get { return lookups ?? (lookups = new Lookups.LookupManager(this)); } }
    }
}
