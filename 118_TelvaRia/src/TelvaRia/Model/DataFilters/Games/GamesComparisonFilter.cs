/*
 * Builds one comparison facet for each game's stats record, replacing the whole facet list and
 * then refreshing the filter's state. The constructor sets up defaults and facet numbering before
 * any facets exist.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Model.DataFilters.Games
{
    public class GamesComparisonFilter : GamesFilterBase<GamesComparisonFilter>
    {
        public GamesComparisonFilter()
        {
            InitDefault();
            InitializeFacetsNumeration();
        }

        public override string Name { get { return "Games Comparison"; } }

        public override void CreateFacets(IEnumerable<BasketballGameStats> gamesStats, bool preserveSelection = false)
        {
            var facets = gamesStats.Select(item => new GamesComparisonFilterFacet(this, item, ValuePredicate));

            // Clearing before adding means facets from a previous call are dropped, so each call
            // leaves exactly one facet for each record passed in.
            _allFacets.Clear();

            _allFacets.AddRange(facets);

            RefreshState();
        }
    }
}
