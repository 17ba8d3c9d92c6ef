// Stand-in for the Act! SDK: how lists of filter criteria (of activities, histories, notes) are tested against the
// stored records (each criterion tests itself through Act.Framework.IRecordFilter). Internal.
using System.Collections;
using Act.Framework.Database;

namespace Act.Framework.Activities
{
    internal static class RecordFilters
    {
        /// <summary>Whether the record meets every criterion.</summary>
        public static bool MatchesAll(IEnumerable criteria, Record r)
        {
            if (criteria == null) return true;
            foreach (object c in criteria)
            {
                if (c != null && !Matches(c, r)) return false;
            }
            return true;
        }

        public static bool Matches(object criterion, Record r)
        {
            IRecordFilter f = criterion as IRecordFilter;
            return f == null || f.Matches(r);
        }
    }
}
