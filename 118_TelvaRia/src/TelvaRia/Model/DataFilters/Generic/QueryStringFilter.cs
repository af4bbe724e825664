/*
 * Holds a filter string and a leaderboards-disabled flag, both fixed at construction and read-only
 * afterwards; Summary is always an empty string.
 */
namespace TelvaRia.Model.DataFilters.Generic
{
    public class QueryStringFilter : IQueryStringFilter
    {
        /// <summary>
        /// Chains to the two-argument constructor with false, so leaderboards stay enabled.
        /// </summary>
        public QueryStringFilter(string filterString) : this(filterString, false)
        {
        }
        public QueryStringFilter(string filterString, bool leaderboardsDisabled)
        {
            FilterString = filterString;
            LeaderboardsDisabled = leaderboardsDisabled;
        }

        public string FilterString { get; }

        public string Summary => string.Empty;
        public bool LeaderboardsDisabled { get; }
    }
}
