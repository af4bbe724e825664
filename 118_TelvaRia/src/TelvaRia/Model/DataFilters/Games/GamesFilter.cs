/*
 * Game filter stored under the key "GamesFilter", built on the shared games filter base with
 * numbered facets; its group state is captured through GamesFilterState.
 */
using TelvaRia.Model.Games;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Games
{
    [DataFilterKey("GamesFilter")]
    public class GamesFilter : GamesFilterBase<GamesFilter>, ICBoxFilter
    {    
        public GamesFilter()
        {
            // The predicate gets a shot s and a game g and is true when the game's GameId differs
            // from the shot's iGameID.
            Init((s, g) => g.GameId != s.iGameID);
            InitializeFacetsNumeration();
        }

        public override string Name { get { return "Game"; } }

        public override IFilterFacetGroupState<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> GetState()
        {
            return new GamesFilterState(this);
        }
    }
}
