using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// Represents the context of filtering.
    /// </summary>
    public interface IFilteringContext
    {
        /// <summary>
        /// Gets the tagged by users.
        /// </summary>
        uint[] TaggedByUsers { get; }

        /// <summary>
        /// Gets the user team iid.
        /// </summary>
        uint UserTeamIid { get; }

        /// <summary>
        /// Gets the grouping.
        /// </summary>
        ExpressionGrouping Grouping { get; }

        /// <summary>
        /// Gets a value indicating whether additional stats requested or not.
        /// </summary>
        bool WithAdditionalStats { get; }
    }
}
