// Stand-in for the Act! SDK: several filter criteria joined by "and" or "or" (written by h2 for the history and
// activity filters; root type of Act.Framework). Called members only.
using System.Collections;
using System.Linq;
using Act.Framework.Database;

namespace Act.Framework
{
    /// <summary>Keeps records that meet all (or any) of its criteria.</summary>
    public partial class FilterClause : IFilterCriteria, IRecordFilter
    {
        public enum LogicalConnector { OR }

        private readonly object[] criteria;
        private readonly LogicalConnector connector;

        public FilterClause(IFilterCriteria[] criteria, LogicalConnector connector) : this((IEnumerable)criteria, connector) { }

        internal FilterClause(IEnumerable criteria, LogicalConnector connector)
        {
            this.criteria = criteria == null ? new object[0] : criteria.Cast<object>().Where(c => c != null).ToArray();
            this.connector = connector;
        }

        bool IRecordFilter.Matches(Record record)
        {
            if (criteria.Length == 0) return true;
            return criteria.OfType<IRecordFilter>().Any(c => c.Matches(record));
        }
    }
}
