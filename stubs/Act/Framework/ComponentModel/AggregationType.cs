// Stand-in for the Act! SDK: how records of related records are gathered (only the record itself here). Called members only.
namespace Act.Framework.ComponentModel
{
    /// <summary>Which records a fetch for a record gathers: the record itself (primary entity).</summary>
    public enum AggregationType { PrimaryEntity }
}
