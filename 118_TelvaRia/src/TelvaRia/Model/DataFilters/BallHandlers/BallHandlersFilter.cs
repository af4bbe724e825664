using TelvaRia.Model.Games;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.BallHandlers;

/************************************************************************
 * DataFilterKey defines alias name which used when this facet group has to be 
 * serialized/deserialized to/from json. Empty key values are not allowed.
 * Dublicated values are not allowed. These values should be defined as 
 * immutable constants.
 ************************************************************************/

/// <summary>
/// Ball handler filter.
/// </summary>
[PCLAFilter]
[DataFilterKey("BallHandlersFilter")]
public class BallHandlersFilter : TeamDependentFilter<BallHandlersFilter, Player>
{
    /// <summary>
    /// Constructs ball handler filter.
    /// </summary>
    public BallHandlersFilter()
        : base(CreateModelComparer())
    {
        // With no players yet, facets are created later through CreateFacets.
        InitDefault(null, null);
    }

    /// <summary>
    /// See <see cref="IFilter.Name"/>
    /// </summary>
    public override string Name => "Ball Handler";

    /************************************************************************ 
     * See IFilter
     ************************************************************************/
    public override bool IsServerFilter => true;

    /// <summary>
    /// See <see cref="IFilter.LeaderboardsDisabled"/>
    /// </summary>
    public override bool LeaderboardsDisabled => true;

    /// <summary>
    /// Overrides default facets creation and extends it with prepass and postpass flag properties.
    /// </summary>
    public override void CreateFacets(IEnumerable<Player> players, bool preserveSelection = false)
    {
        // Each player gets a BallHandlerFilterFacet so it can hold the pass flags; the base facet
        // type cannot.
        var facets = players.Select(player => new BallHandlerFilterFacet(this, player, ValuePredicate))
                            .ToList();

        // Replaces every facet; with preserveSelection, selections and flags of matching players
        // carry over.
        if (preserveSelection)
            CopyFacetPropertiesByKey(facets, player => player.Id);

        _allFacets.Clear();
        _allFacets.AddRange(facets);
        RefreshState();
    }

    public override ISelectionState? GetFilterSelectionState(DataFiltersSelectionState filtersState)
    {
        return filtersState.BallHandlers;
    }

    /************************************************************************
     * See IDataFilter
     ************************************************************************/
    protected override void LoadSelection(DataFiltersSelectionState filtersState)
    {
        // State is read without a null check, so BallHandlers must be present in the stored state.
        var state = filtersState.BallHandlers;

        // ToDictionary throws if a player id appears twice in the saved state.
        var playersStateDict = state.SelectedPlayers.ToDictionary(p => p.PlayerId, p => (p.PrePass, p.PostPass));
        var intersectedFaccets = AllFacets.OfType<BallHandlerFilterFacet>()
                                          .Where(f => playersStateDict.ContainsKey(f.Model.Id));

        foreach (var facet in intersectedFaccets)
        {
            var (pre, post) = playersStateDict[facet.Model.Id];
            
            // Only true flags are applied; setting one selects the facet through its option rules,
            // and false flags leave the current value alone.
            if (pre)
            {
                facet.PrePass = true;
            }
            
            if (post)
            {
                facet.PostPass = true;
            }
        }
    }

    /************************************************************************
    * See IDataFilter
    ************************************************************************/
    protected override void TrueSaveSelectionState(DataFiltersSelectionState filtersState)
    {
        // Only selected facets are saved; since a selected facet always has an option on, each
        // entry has at least one flag set.
        var selectedPlayers = AllFacets.OfType<BallHandlerFilterFacet>()
                                       .Where(f => f.IsSelected)
                                       .ToList()
                                       .Select(facet => new BallHandlerSelection
                                                        {
                                                            PlayerId = facet.Model.Id,
                                                            PrePass  = facet.PrePass,
                                                            PostPass = facet.PostPass
                                                        })
                                       .ToArray();

        // The team is saved with the players, so a restore can tell which roster they belong to.
        var state = new BallHandlersFilterSelectionState
                    {
                        Team            = TeamFilterSelectionState.Create(TeamContext),
                        SelectedPlayers = selectedPlayers
                    };

        filtersState.BallHandlers = state;
    }

    /// <summary>
    /// See <see cref="FilterFacetGroup{TFiltrationData}.GetState"/>
    /// </summary>
    public override IFilterFacetGroupState<HeatMapShot> GetState() =>
        new BallHandlersFilterState(this);

    /// <summary>
    /// Handles copying of facet properties to its clone. 
    /// Subclasses who adds more properties to a facet class have to handle this.
    /// </summary>
    /// <param name="sourceFacet">facet instance from which properties should be copied.</param>
    /// <param name="targetFacet">facet instance on which properties should be copied.</param>
    protected override void CopyFacetProperties(
        ISelectableModel<Player> sourceFacet, ISelectableModel<Player> targetFacet)
    {
        // The base copy runs first, so its selection change and the post-pass default are
        // overwritten by the source flags.
        base.CopyFacetProperties(sourceFacet, targetFacet);
        var srcFacet  = (BallHandlerFilterFacet)sourceFacet;
        var destFacet = (BallHandlerFilterFacet)targetFacet;
        destFacet.PrePass  = srcFacet.PrePass;
        destFacet.PostPass = srcFacet.PostPass;
    }

    /************************************************************************
     * Creates default comparer for models.
     * @return comparer instance
     ************************************************************************/
    private static IComparer<Player> CreateModelComparer()
    {
        // Players are sorted by last name only.
        return new EntityComparer<Player>(player => player.LastName);
    }
}
