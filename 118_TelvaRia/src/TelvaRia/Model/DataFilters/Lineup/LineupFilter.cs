/*
 * Team-dependent lineup filter with one facet per player, sorted by last name, and a fixed Offense
 * flag chosen by each subclass. CreateFacets rebuilds the facet list, optionally carrying over
 * selection and court flags by player id. Persistence goes through two abstract members, so each
 * subclass decides which slot of DataFiltersSelectionState it reads and writes. A saved selection
 * holds the id of each selected player and its OnCourt flag; loading turns that back into OnCourt
 * or OffCourt on the matching facets.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Games;
using TelvaRia.Model.Utils;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Lineup
{
    public abstract class LineupFilter<TFilter> : TeamDependentFilter<TFilter, TelvaRia.Model.Games.Player>, ILineupFilter where TFilter : DataFilterValueFacetGroup<TFilter, TelvaRia.Model.Games.Player>, ITeamDependentDataFilter, new()
    {      
        /// <summary>
        /// Returns the slot holding this filter's lineup; both LoadSelection and
        /// GetFilterSelectionState read through it.
        /// </summary>
        public abstract LineupFilterSelectionState GetLineupFilterSelectionState(DataFiltersSelectionState filtersState);
        /// <summary>
        /// Writes the lineup state into the same slot that GetLineupFilterSelectionState reads, so
        /// a save can be loaded again.
        /// </summary>
        protected abstract void SetSelectionState(DataFiltersSelectionState filtersState, LineupFilterSelectionState lineupState);

        /// <summary>
        /// Offense is set once here; each LineupFilterFacet copies it from its parent when it is
        /// constructed.
        /// </summary>
        protected LineupFilter(bool offense) : base(GetModelComparer())
        {
            InitDefault();
            Offense = offense;
        }    
                
        public bool Offense { get; }                

        public override bool IsServerFilter => false;

        public override bool LeaderboardsDisabled => true;

        public override void CreateFacets(IEnumerable<TelvaRia.Model.Games.Player> players, bool preserveSelection = false)
        {
            // ToList creates the facets once. Without it, the lazy Select would run again in
            // AddRange and add new instances instead of the ones that received the copied
            // properties.
            var facets = players.Select(player => new LineupFilterFacet(this, player, ValuePredicate)).ToList();            

            // Replaces every facet; with preserveSelection, selections and court flags of matching
            // players carry over.
            if (preserveSelection)
                CopyFacetPropertiesByKey(facets, player => player.Id);

            _allFacets.Clear();
            _allFacets.AddRange(facets);
            RefreshState();
        }

        public override IFilterFacetGroupState<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> GetState()
        {
            return new LineupFilterState(this);
        }

        /// <summary>
        /// Both facets are cast to LineupFilterFacet, so any other facet type throws. OnCourt is
        /// assigned before OffCourt, and the facet's subscriptions still leave it consistent. For
        /// an off-court source, clearing OnCourt may briefly deselect the target, and then setting
        /// OffCourt to true clears OnCourt and selects it again.
        /// </summary>
        protected override void CopyFacetProperties(ISelectableModel<TelvaRia.Model.Games.Player> sourceFacet, ISelectableModel<TelvaRia.Model.Games.Player> targetFacet)
        {
            base.CopyFacetProperties(sourceFacet, targetFacet);

            var sourceLineupFacet = (LineupFilterFacet)sourceFacet;
            var targetLineupFacet = (LineupFilterFacet)targetFacet;

            targetLineupFacet.OnCourt = sourceLineupFacet.OnCourt;
            targetLineupFacet.OffCourt = sourceLineupFacet.OffCourt;
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return GetLineupFilterSelectionState(filtersState);
        }

        protected override void LoadSelection(DataFiltersSelectionState filtersState)
        {
            var lineupState = GetLineupFilterSelectionState(filtersState);

            // ToDictionary throws if the stored selection lists the same PlayerId twice.
            var playersStateDict = 
                lineupState.SelectedPlayers.ToDictionary(p => p.PlayerId, p => p.OnCourt);

            // Only facets whose player appears in the stored state are changed; the other facets
            // keep their current flags.
            var modifiedSelectedFacets =
                AllFacets.OfType<LineupFilterFacet>()
                    .Where(f => playersStateDict.ContainsKey(f.Model.Id));

            foreach (var facet in modifiedSelectedFacets)
            {
                // Setting either flag to true also selects the facet and clears the opposite flag
                // through the facet's subscriptions. A stored false therefore becomes off court,
                // not unselected.
                if (playersStateDict[facet.Model.Id])
                {
                    facet.OnCourt = true;
                }
                else
                {
                    facet.OffCourt = true;
                }                
            }
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState filtersState)
        {
            // Only selected facets are saved. Off court is written as OnCourt = false, which
            // LoadSelection maps back to OffCourt.
            var selectedPlayers =
                AllFacets.OfType<LineupFilterFacet>()
                    .ToList()
                    .Where(f => f.IsSelected)
                    .Select(facet => new PlayerSelection { PlayerId = facet.Model.Id, OnCourt = facet.OnCourt})
                    .ToArray();

            // The current TeamContext is stored next to the players.
            var lineupState = new LineupFilterSelectionState
            {
                Team = TeamFilterSelectionState.Create(TeamContext),
                SelectedPlayers = selectedPlayers
            };

            SetSelectionState(filtersState, lineupState);
        }        
                
        /// <summary>
        /// Facets are ordered by last name.
        /// </summary>
        private static EntityComparer<TelvaRia.Model.Games.Player> GetModelComparer()
        {
            return new EntityComparer<TelvaRia.Model.Games.Player>(
                player => player.LastName);
        }
    }
}
