// Stand-in for the Act! SDK: several filter criteria joined by "or" (the only join the plug-ins name), for the history
// and activity filters. Called members only.
using System.Collections;
using System.Linq;
using Act.Framework.Database;

namespace Act.Framework
{
    /// <summary>Keeps records that meet any of its criteria.</summary>
    public partial class FilterClause : IFilterCriteria, IRecordFilter
    {
        public enum LogicalConnector { OR }

        private readonly object[] criteria;

        public FilterClause(IFilterCriteria[] criteria, LogicalConnector connector) : this((IEnumerable)criteria, connector) { }

        internal FilterClause(IEnumerable criteria, LogicalConnector connector)
        {
            this.criteria = criteria == null ? new object[0] : criteria.Cast<object>().Where(c => c != null).ToArray();
        }

        bool IRecordFilter.Matches(Record record)
        {
            if (criteria.Length == 0) return true;
            return criteria.OfType<IRecordFilter>().Any(c => c.Matches(record));
        }
    }
}
