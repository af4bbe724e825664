using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Common.FilteringModel;
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// What the filter's events were loaded for (the load token), whether it is a new filter, and the
/// selections last applied, as the data filter screens and the multi-game charts use them.
/// </summary>
public partial class DataFilter : ILoadableDataFilter
{
    private bool _isNew;
    private bool _isLoading;
    private object? _loadedToken;

    /// <summary>
    /// A new filter of the given data source and mode, with the default event types selected, as a
    /// screen opens it before any player or game is chosen.
    /// </summary>
    public static DataFilter CreateNew(IDbConstantsService dbConstantsService, DataSourceType dataSourceType, DataFilterMode mode)
    {
        var filter = new DataFilter(dbConstantsService) { DataSourceType = dataSourceType, Mode = mode, IsNew = true };
        filter.EventTypesFilter.SetDefaultSelection(true);
        filter.MainPlayerFilter.Reset();
        return filter;
    }

    /// <summary>The games the events were loaded from.</summary>
    public ReactiveList<IMultiGameGame> AllGames { get; } = new();

    /// <summary>Which side menus of the filter's panel are expanded.</summary>
    public DataFilterMenuState MenuState { get; } = new();

    /// <summary>True while the filter's events are being loaded.</summary>
    public bool IsLoading
    {
        get => _isLoading;
        set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    /// <summary>
    /// Switches to the pickoff event types for the pickoff report, or back to the default ones.
    /// </summary>
    public void SwitchSelectedEventTypes(bool isPickoffReportSelected)
    {
        IsPickoffReportSelected = isPickoffReportSelected;
        if (isPickoffReportSelected)
            EventTypesFilter.SetSelected(new[] { AtBatEventType.PickOff }, true);
        else
            EventTypesFilter.SetDefaultSelection(true);
    }

    /// <summary>True for a filter whose players and games have not been chosen and applied yet.</summary>
    public bool IsNew
    {
        get => _isNew;
        set => this.RaiseAndSetIfChanged(ref _isNew, value);
    }

    /// <summary>Ends the edit of every filter: the filter is applied, so it is no longer new.</summary>
    public override void EndEdit()
    {
        base.EndEdit();
        IsNew = false;
    }

    /// <summary>The token of the server-side selections the events were loaded for; null until loaded.</summary>
    public object? LoadedToken
    {
        get => _loadedToken;
        set => this.RaiseAndSetIfChanged(ref _loadedToken, value);
    }

    /// <summary>The selections as last applied; null until the filter has been applied once.</summary>
    public DataFilterSelectionState? LastValidState { get; private set; }

    /// <summary>
    /// The server-side part of a filter: its mode, data source, main player and the summaries of
    /// its server filters. Two equal tokens need no new load.
    /// </summary>
    public object CreateLoadedToken(IDataFilter rootFilter)
    {
        var filter = rootFilter as DataFilter ?? this;
        var player = filter.MainPlayerFilter;
        return string.Join("|",
            new object[] { filter.Mode, filter.DataSourceType, player.PlayerType, player.LeagueId, player.SeasonId, player.TeamId, player.PlayerId }
                .Concat(filter.Filters.Where(f => f.IsServerFilter).Select(f => (object)f.ShortSummary)));
    }

    public object CreateLoadedToken() => CreateLoadedToken(this);

    /// <summary>Drops the loaded data of the loadable child filters and the load token.</summary>
    public void ClearLoadedData()
    {
        foreach (var filter in Filters.OfType<ILoadableFacet>())
            filter.ClearLoadedData();
        LoadedToken = null;
    }

    public DataFilterSelectionState GetSelectionState()
    {
        var state = new DataFilterSelectionState();
        SaveSelectionState(state);
        return state;
    }

    /// <summary>The current selections over the current games and events, to restore them later.</summary>
    public DataFilterSelectionSource CreateSelectionSource()
        => new(GetSelectionState(), GamesFilter.AllFacets.Cast<ISelectableModel<IMultiGameGame>>().Select(f => f.Model), Pitches.Source);

    /// <summary>Keeps the current selections as the last valid ones: when they are valid, or always when forced.</summary>
    public void UpdateLastValidState(bool force = false)
    {
        if (force || IsValid)
            LastValidState = GetSelectionState();
    }

    public void ClearLastValidState() => LastValidState = null;

    /// <summary>Clears the selections of every players filter.</summary>
    public void ResetMultiplePlayersFilter()
    {
        foreach (var filter in _multiplePlayersFilters)
            filter.Reset();
    }
}

/// <summary>The names of the expanded side menus of a filter's panel, kept with the filter.</summary>
public sealed class DataFilterMenuState
{
    public HashSet<string> ExpandedMenus { get; } = new();
}
