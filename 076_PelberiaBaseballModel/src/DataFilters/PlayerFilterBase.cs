/*
 * A player filter keeps league, season, team and team-member ids on itself, while the chosen
 * player id lives on its single facet, which the constructor creates and adds to the facet list.
 * The facet subclass decides for each event whether it is filtered out; UpdateState counts the
 * events that pass, and Subscribe reports changes of IsSelected. A state object snapshots the
 * filter's ids and the facet's name and selection, then compares them with the live filter in
 * IsChanged or writes them back in RestoreState. SaveSelection and RestoreSelection copy the ids
 * to and from a persisted selection state.
 */
#nullable enable

using ReactiveUI;

using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// A filter of one facet that picks a player by league, season, team and player id; the facet
/// decides which events the player takes part in.
/// </summary>
public abstract class PlayerFilterBase<TFacet> : EditableFilterFacetGroup<IMultiGameAtBatEvent>, IResetable
    where TFacet : PlayerFilterFacetBase, new()
{
    private EntityId _leagueId;
    private EntityId _seasonId;
    private EntityId _teamId;
    private EntityId[] _teamPlayersIds = [];

    protected PlayerFilterBase()
    {
        Facet = new TFacet();
        // The facet list gets its entry here; CreateFacets adds nothing, so the filter never
        // builds facets from the data.
        _allFacets.Add(Facet);
    }

    /// <summary>The one facet of the filter.</summary>
    public TFacet Facet { get; }

    public abstract PlayerFilterType PlayerType { get; set; }

    public EntityId LeagueId { get => _leagueId; set => this.RaiseAndSetIfChanged(ref _leagueId, value); }

    public EntityId SeasonId { get => _seasonId; set => this.RaiseAndSetIfChanged(ref _seasonId, value); }

    public EntityId TeamId { get => _teamId; set => this.RaiseAndSetIfChanged(ref _teamId, value); }

    /// <summary>The chosen player, held by the facet.</summary>
    public EntityId PlayerId
    {
        get => Facet.PlayerId;
        set
        {
            // Returning early keeps the filter from raising PropertyChanged when the facet already
            // holds the value; the facet's own setter raises its notice.
            if (Facet.PlayerId == value)
                return;
            Facet.PlayerId = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>The members of the chosen team, when a team is chosen.</summary>
    public EntityId[] TeamPlayersIds { get => _teamPlayersIds; set => this.RaiseAndSetIfChanged(ref _teamPlayersIds, value ?? []); }

    /// <summary>
    /// The filter serves as its own predicate.
    /// </summary>
    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    /// <summary>Another player means other games: the server loads them.</summary>
    public virtual bool IsServerFilter => true;

    public virtual bool IsValid => true;

    public override IReadOnlyReactiveList<IFilterFacet<IMultiGameAtBatEvent>> VisibleFacets => _allFacets;

    /// <summary>The one facet is made with the filter and stays.</summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection)
    {
    }

    public abstract void SaveSelectionState(DataFilterSelectionState selectionState);

    public abstract void LoadFrom(IDataFilterSelectionSource source);

    public virtual void Reset()
    {
        LeagueId = EntityId.Empty;
        SeasonId = EntityId.Empty;
        TeamId = EntityId.Empty;
        PlayerId = EntityId.Empty;
        // Reset clears the ids but leaves the facet's IsSelected as it is.
        TeamPlayersIds = [];
    }

    protected virtual void SaveSelection(PlayerFilterSelectionStateBase state)
    {
        state.League = LeagueId;
        state.Season = SeasonId;
        state.Team = TeamId;
        state.Player = PlayerId;
        state.TeamPlayersIds = TeamPlayersIds;
    }

    protected virtual void RestoreSelection(PlayerFilterSelectionStateBase state)
    {
        LeagueId = state.League;
        SeasonId = state.Season;
        TeamId = state.Team;
        PlayerId = state.Player;
        // A saved state without team members loads as an empty array, just as the setter turns
        // null into one.
        TeamPlayersIds = state.TeamPlayersIds ?? [];
        // SaveSelection does not store the selection, so restoring always marks the facet
        // selected.
        Facet.IsSelected = true;
    }
}

/// <summary>
/// The facet of a player filter: the player's name and id; subclasses say which events the player
/// takes part in.
/// </summary>
public abstract class PlayerFilterFacetBase : ReactiveObject, IFilterFacet<IMultiGameAtBatEvent>
{
    private string? _name;
    private EntityId _playerId;
    private int _count;

    public string? Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

    /// <summary>
    /// Through the interface a missing name reads as an empty string, never null.
    /// </summary>
    string IFilterFacet<IMultiGameAtBatEvent>.Name => _name ?? string.Empty;

    public EntityId PlayerId { get => _playerId; set => this.RaiseAndSetIfChanged(ref _playerId, value); }

    public abstract bool IsSelected { get; set; }

    public int Count { get => _count; private set => this.RaiseAndSetIfChanged(ref _count, value); }

    public abstract bool IsFiltered(IMultiGameAtBatEvent atBatEvent);

    /// <summary>
    /// Count is the number of items the facet lets through; for example, 10 events with 3 filtered
    /// out give 7.
    /// </summary>
    public void UpdateState(IEnumerable<IMultiGameAtBatEvent> items) => Count = items.Count(i => !IsFiltered(i));

    /// <summary>
    /// The observer receives the new IsSelected value on each change of that property.
    /// </summary>
    public IDisposable Subscribe(IObserver<bool> observer)
        => this.ObservableForProperty(x => x.IsSelected, x => x).Subscribe(observer);
}

/// <summary>
/// The state of a player filter taken at BeginEdit: ids, team members and the facet's selection.
/// </summary>
public abstract class PlayerFilterStateBase<TFacet> : IFilterFacetGroupState<IMultiGameAtBatEvent>
    where TFacet : PlayerFilterFacetBase, new()
{
    private readonly EntityId _leagueId;
    private readonly EntityId _seasonId;
    private readonly EntityId _teamId;
    private readonly EntityId _playerId;
    private readonly EntityId[] _teamPlayersIds;
    private readonly string? _name;
    private readonly bool _isSelected;

    protected PlayerFilterStateBase(PlayerFilterBase<TFacet> filter)
    {
        _leagueId = filter.LeagueId;
        _seasonId = filter.SeasonId;
        _teamId = filter.TeamId;
        _playerId = filter.PlayerId;
        // The snapshot keeps the same array reference that the filter holds.
        _teamPlayersIds = filter.TeamPlayersIds;
        _name = filter.Facet.Name;
        _isSelected = filter.Facet.IsSelected;
    }

    public virtual bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group)
    {
        // The cast throws InvalidCastException when the group is not a player filter of the same
        // facet type.
        var filter = (PlayerFilterBase<TFacet>)group;
        // The facet name is not compared, so a renamed facet alone does not count as changed; team
        // members are compared in order, so [A, B] against [B, A] counts as changed.
        return _leagueId != filter.LeagueId
            || _seasonId != filter.SeasonId
            || _teamId != filter.TeamId
            || _playerId != filter.PlayerId
            || _isSelected != filter.Facet.IsSelected
            || !_teamPlayersIds.SequenceEqual(filter.TeamPlayersIds);
    }

    public virtual void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> group)
    {
        var filter = (PlayerFilterBase<TFacet>)group;
        // Each setter raises a change notice only for a value that differs from the current one.
        filter.LeagueId = _leagueId;
        filter.SeasonId = _seasonId;
        filter.TeamId = _teamId;
        filter.PlayerId = _playerId;
        filter.TeamPlayersIds = _teamPlayersIds;
        filter.Facet.Name = _name;
        filter.Facet.IsSelected = _isSelected;
    }
}
