using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The root filter of a baseball screen: the main player, the games and the seasons, the other
/// players filters and the rest of the child filters, all combined with AND.
/// </summary>
public class DataFilter : CompositeDataFilter
{
    private DataFilterMode _mode;
    private DataSourceType _dataSourceType;
    private bool _isLoadingReportWithDataFilter;
    private readonly List<MultiplePlayersFilter> _multiplePlayersFilters = new();

    public DataFilter() : base(false)
    {
        MainPlayerFilter = new PlayerFilter(this);
        GamesFilter = new GamesFilter(this);
        PlayerSeasonsFilter = new PlayerSeasonsFilter(this);
        AddGroups(MainPlayerFilter, GamesFilter, PlayerSeasonsFilter);
        Pitches = new FilterableCollection<IMultiGameAtBatEvent>(Array.Empty<IMultiGameAtBatEvent>(), this);
    }

    /// <summary>The events the filter works on, and those of them it lets through.</summary>
    public IFilterableCollection<IMultiGameAtBatEvent> Pitches { get; }

    /// <summary>True while a saved report is being loaded with this filter.</summary>
    public bool IsLoadingReportWithDataFilter
    {
        get => _isLoadingReportWithDataFilter;
        set => this.RaiseAndSetIfChanged(ref _isLoadingReportWithDataFilter, value);
    }

    public DataFilterMode Mode
    {
        get => _mode;
        set => this.RaiseAndSetIfChanged(ref _mode, value);
    }

    public DataSourceType DataSourceType
    {
        get => _dataSourceType;
        set => this.RaiseAndSetIfChanged(ref _dataSourceType, value);
    }

    public PlayerFilter MainPlayerFilter { get; }

    public GamesFilter GamesFilter { get; }

    public PlayerSeasonsFilter PlayerSeasonsFilter { get; }

    public IReadOnlyList<MultiplePlayersFilter> MultiplePlayersFilters => _multiplePlayersFilters;

    /// <summary>Adds a players filter under the next key and makes it one of the child filters.</summary>
    public MultiplePlayersFilter AddMultiplePlayersFilter()
    {
        var filter = new MultiplePlayersFilter(this, _multiplePlayersFilters.Count);
        _multiplePlayersFilters.Add(filter);
        AddGroups(filter);
        return filter;
    }

    public IEnumerable<EntityId> SelectedPitcherIds => GetSelectedIds(PlayerFilterType.Pitcher);

    public IEnumerable<EntityId> SelectedBatterIds => GetSelectedIds(PlayerFilterType.Batter);

    public IEnumerable<EntityId> SelectedFielderIds => GetSelectedIds(PlayerFilterType.Fielder);

    public IEnumerable<EntityId> SelectedBaserunnerIds => GetSelectedIds(PlayerFilterType.Baserunner);

    public IEnumerable<EntityId> SelectedCatcherIds => GetSelectedIds(PlayerFilterType.Catcher);

    /// <summary>
    /// The players of one type the filter narrows to: the main player when he is of that type,
    /// and the players chosen in the players filters of that type.
    /// </summary>
    private IEnumerable<EntityId> GetSelectedIds(PlayerFilterType playerType)
    {
        var ids = _multiplePlayersFilters
            .Where(f => f.PlayerType == playerType && !f.IsEmpty)
            .SelectMany(f => f.Selected)
            .Select(ps => ps.Player);
        if (MainPlayerFilter.PlayerType == playerType && !MainPlayerFilter.PlayerId.IsEmpty)
            ids = ids.Prepend(MainPlayerFilter.PlayerId);
        return ids.Distinct().ToArray();
    }
}
