/*
 * Drives a games filter that lists per-game facets for the selected team and keeps three tri-state
 * switches (away/home, wins/losses, conference/non-conference) in two-way sync with the model's
 * facet selection. Team filter changes pass through OnFilterStateChanged, which updates the
 * defensive sort direction and conference switch availability, then lets the base reload only when
 * the team selection really changed. The display option decides which column groups show and which
 * GamesDataType the facets service fetches; a user change reloads data, while
 * InitializeDisplayOptions applies it silently. Grid links build a report expression from the
 * current team filter and open the video editor. Two flags, _facetsSyncInProgress and
 * _ignoreDisplayOptionChange, break the feedback loops between these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Video;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Utilities;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using TelvaRia.Model.Services.DataGrid;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.StateProvider.Filters;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Core.ViewModels.Filters.Games;

public class GamesFilterViewModel : TeamSourcedFilterViewModelBase<GamesFilter>
{
    private readonly IScopeService _scopeService;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly IVideoEditorNavigator _videoEditorNavigator;
    private readonly IReportExpressionsFactory _reportExpressionsFactory;

    private IReadOnlyCollection<GamesViewOption> _displayOptions;
    private GamesViewOption _selectedDisplayOption;
    private bool _isCompetitionColumnVisible;
    private bool _areStatsColumnsVisible;
    private bool _arePlayTypeColumnsVisible;
    private bool _areShotTypeColumnsVisible;
    private bool? _awaySelected;
    private bool? _loosesSelected;
    private bool? _nonConferenceSelected;
    private bool _isConferenceSwitchAvailable;
    private string _gamesSummary;
    private bool _defensive;

    /// <summary>
    /// Binding paths of the miss and turnover statistics, handed to
    /// BuildWrappedWithCustomSortingForGamesFilter as the inversed columns; building them with
    /// nameof keeps the paths in step if the properties are renamed.
    /// </summary>
    private readonly IReadOnlyCollection<string> _inversedColumnsSet = new[]
    {
        $"{nameof(Model)}.{nameof(BasketballGameStats.DefaultStats)}.{nameof(DefaultGameStats.ShotMiss)}",
        $"{nameof(Model)}.{nameof(BasketballGameStats.DefaultStats)}.{nameof(DefaultGameStats.Shot2Miss)}",
        $"{nameof(Model)}.{nameof(BasketballGameStats.DefaultStats)}.{nameof(DefaultGameStats.Shot3Miss)}",
        $"{nameof(Model)}.{nameof(BasketballGameStats.DefaultStats)}.{nameof(DefaultGameStats.FtMiss)}",
        $"{nameof(Model)}.{nameof(BasketballGameStats.DefaultStats)}.{nameof(DefaultGameStats.Turnover)}",
    };

    /// <summary>
    /// Last team selection seen by OnFilterStateChanged, used to skip reloads when a new filter
    /// maps to the same selection; it is null until the first filter change arrives.
    /// </summary>
    private ITeamSelection _previousTeamSelection;
    /// <summary>
    /// League of the last accepted team filter; UpdateConferenceSwitchAvailability reads it, so it
    /// must be assigned before that call.
    /// </summary>
    private EntityId _selectedLeagueId;

    /// <summary>
    /// Set while either sync direction is running, so the opposite subscription's Where drops the
    /// change notifications the sync itself causes instead of bouncing them back.
    /// </summary>
    private bool _facetsSyncInProgress;

    /// <summary>
    /// True while InitializeDisplayOptions rewrites the option list, so the SelectedDisplayOption
    /// subscription does not trigger a reload for a programmatic selection.
    /// </summary>
    private bool _ignoreDisplayOptionChange;

    public GamesFilterViewModel(
        IScopeService scopeService,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        ITagReportsStateProvider tagReportsStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IVideoEditorNavigator videoEditorNavigator,
        IReportExpressionsFactory reportExpressionsFactory,
        IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory
    ) : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService("GamesFilter"))
    {
        _scopeService = scopeService;
        _tagReportsStateProvider = tagReportsStateProvider;
        _videoEditorNavigator = videoEditorNavigator;
        _reportExpressionsFactory = reportExpressionsFactory;

        GoToLinkCommand = ReactiveCommand.Create<GameRowLinkCommandParameter>(GoToLink);

        // Builds GameFacetsView and the initial display options before any subscription is made;
        // OnFilterStateChanged dereferences GameFacetsView, so this must run in the constructor.
        InitializeCollections(dataCollectionViewBuilderFactory);
        AreStatsColumnsVisible = true;

        // game type facets selection => subgroups selection sync
        this.WhenAnyValue(
                vm => vm.AwaySelected,
                vm => vm.LoosesSelected,
                vm => vm.NonConferenceSelected
            )
            .Where(_ => !_facetsSyncInProgress)
            .SafeSubscribe(_ => SyncSubGroupsToFacetsSelection(AwaySelected, LoosesSelected, NonConferenceSelected))
            .DisposeWith(this);
        // subgroups selection => game type facets selection sync
        Model.Selected.Changed.SafeSubscribe(_ => UpdateSelectionInfo()).DisposeWith(this);
        // Kept apart from the summary subscription above so the summary still refreshes during a
        // sync, while only this path back to the switches is gated by _facetsSyncInProgress.
        Model.Selected.Changed
            .Where(_ => !_facetsSyncInProgress)
            .SafeSubscribe(_ => SyncFacetsSelectionToSubGroups())
            .DisposeWith(this);

        // Null filter arguments are skipped; each non-null team filter only updates competition
        // column visibility here, with data loading handled through OnFilterStateChanged.
        appliedFilterStateProvider.ApplyTeamFilter.AsObservable(this)
            .Where(filterArgs => filterArgs != null)
            .SafeSubscribe(filterArgs => OnTeamFilterChanged(filterArgs.Filter))
            .DisposeWith(this);

        // WithLatestFrom emits nothing until the composite filter has produced a value, so option
        // changes before any filter exists are dropped; the reload then runs asynchronously
        // through OnSelectedDisplayOptionChanged.
        this.WhenAnyValue(vm => vm.SelectedDisplayOption)
            .WithLatestFrom(_tagReportsStateProvider.CompositeFilter.AsObservable(true), (_, cf) => cf)
            .Where(cf => cf != null && !_ignoreDisplayOptionChange)
            .SafeSubscribeAsync(_ => OnSelectedDisplayOptionChanged())
            .DisposeWith(this);
    }

    public IReadOnlyCollection<GamesViewOption> DisplayOptions
    {
        get => _displayOptions;
        private set => this.RaiseAndSetIfChanged(ref _displayOptions, value);
    }

    public GamesViewOption SelectedDisplayOption
    {
        get => _selectedDisplayOption;
        set => this.RaiseAndSetIfChanged(ref _selectedDisplayOption, value);
    }

    public bool IsCompetitionColumnVisible
    {
        get => _isCompetitionColumnVisible;
        private set => this.RaiseAndSetIfChanged(ref _isCompetitionColumnVisible, value);
    }

    public bool AreStatsColumnsVisible
    {
        get => _areStatsColumnsVisible;
        private set => this.RaiseAndSetIfChanged(ref _areStatsColumnsVisible, value);
    }

    public bool ArePlayTypeColumnsVisible
    {
        get => _arePlayTypeColumnsVisible;
        private set => this.RaiseAndSetIfChanged(ref _arePlayTypeColumnsVisible, value);
    }

    public bool AreShotTypeColumnsVisible
    {
        get => _areShotTypeColumnsVisible;
        private set => this.RaiseAndSetIfChanged(ref _areShotTypeColumnsVisible, value);
    }

    public bool? AwaySelected
    {
        get => _awaySelected;
        set => this.RaiseAndSetIfChanged(ref _awaySelected, value);
    }

    public bool? LoosesSelected
    {
        get => _loosesSelected;
        set => this.RaiseAndSetIfChanged(ref _loosesSelected, value);
    }

    public bool? NonConferenceSelected
    {
        get => _nonConferenceSelected;
        set => this.RaiseAndSetIfChanged(ref _nonConferenceSelected, value);
    }

    public bool IsConferenceSwitchAvailable
    {
        get => _isConferenceSwitchAvailable;
        private set => this.RaiseAndSetIfChanged(ref _isConferenceSwitchAvailable, value);
    }

    public string GamesSummary
    {
        get => _gamesSummary;
        private set => this.RaiseAndSetIfChanged(ref _gamesSummary, value);
    }

    public ICommand GoToLinkCommand { get; }
    public IDataCollectionViewWrapperCustomSorting GameFacetsView { get; private set; }

    public bool Defensive
    {
        get => _defensive;
        private set => this.RaiseAndSetIfChanged(ref _defensive, value);
    }

    /// <summary>
    /// Casts the base facets service on each access; if the "GamesFilter" service does not
    /// implement IGamesFacetsService, this throws InvalidCastException.
    /// </summary>
    private IGamesFacetsService GamesFacetsService => (IGamesFacetsService)FilterFacetsService;

    /// <summary>
    /// Rebuilds the option list before the base navigation logic runs, so HasFiltrationAccess is
    /// re-checked on every navigation and not only at construction.
    /// </summary>
    public override Task OnNavigatedTo(ICompositeFilter compositeFilter)
    {
        InitializeDisplayOptions();

        return base.OnNavigatedTo(compositeFilter);
    }

    /// <summary>
    /// Defensive and the default sort direction are refreshed on every call, even when the
    /// selection is unchanged. For example, repeating the same team and season returns early with
    /// no reload, while a new league records the league, updates the conference switch and then
    /// defers to the base.
    /// </summary>
    protected override async Task OnFilterStateChanged(TeamFilter filter)
    {
        var teamSelection = filter.ToTeamSelection();
        Defensive = teamSelection.Defensive;
        GameFacetsView.IsAscendingDefault = Defensive;

        if (filter.ToTeamSelection().IsEqualTo(_previousTeamSelection))
        {
            _previousTeamSelection = teamSelection;
            return;
        }

        _previousTeamSelection = teamSelection;

        _selectedLeagueId = filter.LeagueId;

        UpdateConferenceSwitchAvailability();

        await base.OnFilterStateChanged(filter);
    }

    /// <summary>
    /// Adds to the base parameterless check the requirement that a team filter exists and has
    /// non-default team and season ids; a filter with only a team chosen does not load.
    /// </summary>
    protected override bool CanLoadData(TeamFilter teamFilter)
    {
        return base.CanLoadData()
            && teamFilter != null
            && teamFilter.TeamId != default(EntityId)
            && teamFilter.SeasonId != default(EntityId);
    }

    private void OnTeamFilterChanged(TeamFilter teamFilter)
    {
        // The competition column is shown only for the two league Iid values listed; every other
        // league hides it.
        IsCompetitionColumnVisible = teamFilter.LeagueId.Iid is 28 or 70;
    }

    protected override bool IsSourceFilterValid(TeamFilter teamFilter)
    {
        // A null filter gives a null Id through the null-conditional access and so fails
        // validation, as does a team id whose Id is null.
        return base.IsSourceFilterValid(teamFilter) && teamFilter?.TeamId.Id != null;
    }

    /// <summary>
    /// Reads the model's selected game types as flags and maps each pair onto one switch; the
    /// disposable resets the flag when the method exits, even if it throws.
    /// </summary>
    private void SyncFacetsSelectionToSubGroups()
    {
        using var _ = Disposable.Create(() => _facetsSyncInProgress = false);
        _facetsSyncInProgress = true;

        var gameTypes = Model.GetSelectedGameTypes();
        var away = gameTypes.HasFlag(GameType.Away);
        var home = gameTypes.HasFlag(GameType.Home);
        var wins = gameTypes.HasFlag(GameType.Wins);
        var looses = gameTypes.HasFlag(GameType.Loses);
        var conference = gameTypes.HasFlag(GameType.Conference);
        var nonConference = gameTypes.HasFlag(GameType.NonConference);

        // Each switch is tri-state, true for the side SelectFacetsByCategory takes it for. For
        // example, Home selected gives false, Away selected gives true, and neither gives null.
        // Home is tested first, so when both are selected the result is false.
        AwaySelected = home ? false : away ? true : null;
        // Same rule as the away switch: Wins wins over Loses, and neither selected leaves the
        // switch null.
        LoosesSelected = wins ? false : looses ? true : null;
        // When the league has no conference split, the non-conference switch is left untouched and
        // keeps its previous value.
        if (IsConferenceSwitchAvailable)
            NonConferenceSelected = conference ? false : nonConference ? true : null;
    }

    /// <summary>
    /// Pushes the three switch values into the model; the selection changes the model raises
    /// meanwhile are filtered out by the flag, so SyncFacetsSelectionToSubGroups does not rewrite
    /// the switches. The non-conference value is passed even when that switch is unavailable.
    /// </summary>
    private void SyncSubGroupsToFacetsSelection(bool? awaySelected, bool? loosesSelected, bool? nonConferenceSelected)
    {
        using var _ = Disposable.Create(() => _facetsSyncInProgress = false);
        _facetsSyncInProgress = true;

        Model.SelectFacetsByCategory(awaySelected, loosesSelected, nonConferenceSelected);
    }

    private void UpdateConferenceSwitchAvailability()
    {
        // Converts the league id to uint for the HasConferenceNonConferenceGames extension, which
        // decides whether the conference switch is shown.
        var hasSwitch = ((uint)_selectedLeagueId).HasConferenceNonConferenceGames();
        IsConferenceSwitchAvailable = hasSwitch;
    }

    private void UpdateSelectionInfo()
    {
        // Recomputed on every selection change, including changes made during a sync.
        GamesSummary = Model.GetGamesSummary();
    }

    private void GoToLink(GameRowLinkCommandParameter commandParam)
    {
        // PBPS statistic columns get the PBPS expression string and all others the events string,
        // both taken from the same report descriptor.
        bool isPbpsStatistic = commandParam.Column.IsPbpsStatistic();
        string expression = BuildVideoPlayerExpression(isPbpsStatistic, commandParam.ColumnType);

        _videoEditorNavigator.GoToVideoEditor(expression, commandParam.ReportDescriptor, commandParam.Column);
    }

    private string BuildVideoPlayerExpression(bool isPbpsStatistic, TagReportColumnType gameColumnType)
    {
        // Takes the team filter from the current composite filter at click time, not from the last
        // filter this view model loaded.
        var teamFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault()
            .GetChildFilter<TeamFilter>();

        ReportExpressionDescriptor reportExpression = GetReportExpression(teamFilter, gameColumnType);

        return isPbpsStatistic
            ? reportExpression.PbpsExpressionString
            : reportExpression.EventsExpressionString;
    }

    private ReportExpressionDescriptor GetReportExpression(TeamFilter teamFilter, TagReportColumnType gameColumnType)
    {
        // Play type, shot type and shot distance columns get dedicated expressions; any other
        // column type falls back to the general game stats expression, all scoped by league,
        // season, competition and team.
        return gameColumnType switch
        {
            TagReportColumnType.PlayType => _reportExpressionsFactory.GetExpressionForGameStatsByPlayTypes(
                teamFilter.LeagueId,
                teamFilter.SeasonId,
                teamFilter.CompetitionId,
                teamFilter.TeamId),
            TagReportColumnType.ShotType => _reportExpressionsFactory.GetExpressionForGameStatsByShotTypes(
                teamFilter.LeagueId,
                teamFilter.SeasonId,
                teamFilter.CompetitionId,
                teamFilter.TeamId),
            TagReportColumnType.ShotDistance => _reportExpressionsFactory.GetExpressionForGameStatsByShotDistances(
                teamFilter.LeagueId,
                teamFilter.SeasonId,
                teamFilter.CompetitionId,
                teamFilter.TeamId),
            _ => _reportExpressionsFactory.GetExpressionForGameStats(
                teamFilter.LeagueId,
                teamFilter.SeasonId,
                teamFilter.CompetitionId,
                teamFilter.TeamId),
        };
    }

    private void InitializeCollections(IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory)
    {
        InitializeDisplayOptions();

        // Adapts Model.VisibleFacets into a read-only reactive list typed for the grid builder, so
        // visibility changes in the model reach the view.
        var facetsView = new ReadOnlyReactiveAdapterList<NumberedFilterFacet<BasketballGameStats>, IFilterFacet<HeatMapShot>>(Model.VisibleFacets);

        var builder = dataCollectionViewBuilderFactory.GetBuilder();
        // Sorts by facet Number ascending by default; OnFilterStateChanged later sets
        // IsAscendingDefault from Defensive.
        GameFacetsView = builder
            .WithSorting(nameof(NumberedFilterFacet<BasketballGameStats>.Number), descending: false)
            .BuildWrappedWithCustomSortingForGamesFilter(facetsView, _inversedColumnsSet);
    }

    private void InitializeDisplayOptions()
    {
        // Remembers the current option so a rebuilt list keeps it when still offered. For example,
        // a user on PlayTypes who no longer has filtration access falls back to the first entry,
        // Totals.
        GamesViewOption currentViewOption = SelectedDisplayOption;

        var options = new List<GamesViewOption>
        {
            GamesViewOption.Totals,
            GamesViewOption.Margin
        };

        if (_scopeService.HasFiltrationAccess())
        {
            options.Add(GamesViewOption.PlayTypes);
            options.Add(GamesViewOption.ShotTypes);
        }

        // The finally block clears the suppression flag even if applying the option throws, so
        // later user changes still trigger reloads.
        try
        {
            _ignoreDisplayOptionChange = true;

            DisplayOptions = options.ToArray();
            SelectedDisplayOption = DisplayOptions.Contains(currentViewOption)
                ? currentViewOption
                : DisplayOptions.FirstOrDefault();

            // Applies column visibility and data type directly, because the reload path is
            // suppressed while the flag is set.
            OnSelectedDisplayOptionChangedNoReload();
        }
        finally
        {
            _ignoreDisplayOptionChange = false;
        }
    }

    /// <summary>
    /// Totals and Margin both take the default branch, showing stats columns and requesting the
    /// default data type; exactly one column group is visible after any branch.
    /// </summary>
    private void OnSelectedDisplayOptionChangedNoReload()
    {
        switch (SelectedDisplayOption)
        {
            case GamesViewOption.PlayTypes:
                AreStatsColumnsVisible = false;
                ArePlayTypeColumnsVisible = true;
                AreShotTypeColumnsVisible = false;
                GamesFacetsService.GamesDataType = GamesDataType.PlayTypes;
                break;
            case GamesViewOption.ShotTypes:
                AreStatsColumnsVisible = false;
                ArePlayTypeColumnsVisible = false;
                AreShotTypeColumnsVisible = true;
                GamesFacetsService.GamesDataType = GamesDataType.ShotTypes;
                break;
            default:
                AreStatsColumnsVisible = true;
                ArePlayTypeColumnsVisible = false;
                AreShotTypeColumnsVisible = false;
                GamesFacetsService.GamesDataType = GamesDataType.Default;
                break;
        }
    }

    /// <summary>
    /// Used for user-driven changes: applies the option, then reloads with the current team filter
    /// while the view shows a busy state, which ends when the load finishes or throws.
    /// </summary>
    private async Task OnSelectedDisplayOptionChanged()
    {
        OnSelectedDisplayOptionChangedNoReload();

        var teamFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault()
            .GetChildFilter<TeamFilter>();

        using (MakeBusy("Loading..."))
        {
            await LoadData(teamFilter);
        }
    }
}
