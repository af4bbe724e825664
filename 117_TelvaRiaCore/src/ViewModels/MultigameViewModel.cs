/*
 * Loads multi-game shot data for a chosen team and season, hands it to the heat map view model and
 * keeps the quick view, client filters and a team site link in step with it. The constructor wires
 * the "Multigame" filtering broker. Refresh and team-filter messages lead to TryLoad, filter and
 * composite-filter changes lead to ApplyFilter, and a reset clears both child view models. TryLoad
 * cancels any earlier load through the shared cancellation source and then awaits Load. Load fills
 * MGViewModel, waits for multigame to be active, and then applies filters and sets Status. Init
 * must run before a load, because Load passes on the host that Init stores.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using LightInject;
using ReactiveUI;
using Serilog;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Messaging;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Telemetry;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Data.Extensions;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.HeatMap;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.HeatMap;
using TelvaRia.Model.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;

namespace TelvaRia.Core.ViewModels;

[CacheableViewModel(IsCached = true, AllowDispose = false)]
public class MultigameViewModel : FilterMainViewModelBase
{
    #region Commands

    public IReactiveCommand LoadCommand { get; }

    public IReactiveCommand OpenTeamSiteMgscUrlCommand { get; }

    #endregion

    #region Private vars

    private readonly IAppliedFilterStateProvider _applied;
    private readonly IApplicationStateProvider _applicationStateProvider;
    private readonly IGlobalProgressStateProvider _globalProgressStateProvider;
    private IFilterFacetsServiceFactory _facetsServiceFactory;
    private readonly IMultiGameShotsLoader _loader;
    private readonly ILinksNavigator _linksNavigator;
    /// <summary>
    /// Holds the source for the load in progress; each new load cancels and replaces it, so only
    /// the latest request keeps running.
    /// </summary>
    private CancellationTokenSource? _loadCancelTokenSrc;

    #endregion

    #region Injections

    [Inject] public IMessageBoxService? MessageBoxService { get; set; }

    [Inject] public IHeatMapSettingsProvider? HeatMapSettingsProvider { get; set; }

    #endregion

    #region Public methods

    public MultigameViewModel(
        IAppliedFilterStateProvider applied,
        IApplicationStateProvider applicationStateProvider,
        ITagReportsStateProvider tagReportsStateProvider,
        IFilterFacetsServiceFactory facetsService,
        IComponentAwareMessageBrokerFactory messageBrokerFactory,
        IMultiGameShotsLoader shotsLoader,
        IFiltersViewModelFactory filtersViewModelFactory,
        IGlobalProgressStateProvider globalProgressStateProvider,
        IMultigameViewModelsFactory multigameViewModelsFactory,
        ILinksNavigator linksNavigator) : base(tagReportsStateProvider)
    {
        _applied = applied;
        _applicationStateProvider = applicationStateProvider;
        _facetsServiceFactory = facetsService;
        _loader = shotsLoader;
        _globalProgressStateProvider = globalProgressStateProvider;
        _linksNavigator = linksNavigator;

        // The broker is disposed together with this view model.
        var broker = messageBrokerFactory.GetFilteringMessageBroker("Multigame");
        broker.DisposeWith(this);

        // The command can run only while the applied team filter carries a Filter whose IsValid is
        // true; a null filter gives false.
        LoadCommand = ReactiveCommand.Create(() => TryLoad(GetTeamFilter()),
            applied.ApplyTeamFilter.AsObservable(this, true).Select(v => v?.Filter?.IsValid ?? false));

        MGViewModel = multigameViewModelsFactory.GetMGViewModel();
        QVViewModel = multigameViewModelsFactory.GetQVViewModel();

        FiltrationSummary = filtersViewModelFactory.GetFiltrationSummaryViewModel();
        FiltrationSummary.DisposeWith(this);

        // Refresh messages turn into the team filter applied at that moment and merge with direct
        // ApplyTeamFilter messages. The StartWith nulls are dropped by the Where, so only real
        // filters reach TryLoad after throttling.
        broker.RefreshData
            .Select(_ => applied.ApplyTeamFilter.GetCurrentTeamFilter())
            .StartWith((TeamFilter?)null)
            .Merge(
                broker.ApplyTeamFilter
                    .Select(t => t)
                    .StartWith((TeamFilter?)null))
            .Where(teamFilter => teamFilter is not null)
            .ThrottleOnUISmall()
            .SafeSubscribeAsync(tf => TryLoad(tf))
            .DisposeWith(this);

        // CombineLatest emits once CompositeFilterChanged has produced a value. Because
        // ApplyFilter is seeded with null, a composite change alone is enough to trigger
        // ApplyFilter.
        broker.ApplyFilter
            .StartWith((IDataFilter?)null)
            .CombineLatest(broker.CompositeFilterChanged, delegate(IDataFilter? _, ICompositeFilter _) { return Unit.Default; })
            .ThrottleOnUISmall()
            .SafeSubscribe(_ => ApplyFilter())
            .DisposeWith(this);

        applied.ResetAllFilters
            .AsObservable(this, false)
            .SafeSubscribe(_ => OnResetAllFilters())
            .DisposeWith(this);

        OpenTeamSiteMgscUrlCommand = ReactiveCommand.Create(OpenTeamSiteMgscUrl);
    }

    private async Task TryLoad(TeamFilter? tf)
    {
        try
        {
            // Both ids must be non-empty. For a null filter, tf?.TeamId.IsEmpty is null, "is
            // false" fails, and nothing loads.
            if (tf?.TeamId.IsEmpty is false
                && tf?.SeasonId.IsEmpty is false)
            {
                // The earlier Load then sees cancellation, and its own TryLoad resets the filters
                // through the catch below.
                _loadCancelTokenSrc?.Cancel();
                _loadCancelTokenSrc?.Dispose();
                _loadCancelTokenSrc = new CancellationTokenSource();
                await Load(tf, _loadCancelTokenSrc.Token);
            }
        }
        catch (OperationCanceledException)
        {
            OnResetAllFilters();
        }
        catch (AggregateException ex) when (ex.InnerExceptions.OfType<TaskCanceledException>().Any())
        {
            OnResetAllFilters();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Unable to load shot chart data for team {teamId}.", tf?.TeamId.Id);
            OnResetAllFilters();
            await MessageBoxService.ShowMessage("Error", "Unable to load shot chart data.", MessageButtons.OK);
        }
    }

    private void ApplyFilter()
    {
        var clientFilter = MGViewModel.HeatMapZones
            .FirstOrDefault()
            ?.FiltersZone;

        // With no heat map zones there is nothing to filter, so the zones, the quick view and the
        // link are all left as they were.
        if (clientFilter is null)
        {
            return;
        }

        // Filters are cleared first and then rebuilt, so repeated calls do not pile up duplicates.
        clientFilter.ClearFilters(false);

        var clientFilters = GetOfflineActiveClientFilters();
        if (clientFilters.Any())
        {
            foreach (var filter in clientFilters)
            {
                // The predicate inverts IsFiltered, so the zone keeps the shots that the filter
                // does not exclude.
                clientFilter.AddFilter(s => !filter.FilterPredicate.IsFiltered(s), filter.Name, false);
            }
        }

        MGViewModel.UpdateFilters(MGViewModel.HeatMapZones);
        UpdateQVViewModel();

        // Telemetry runs on the thread pool and is not awaited, so it does not hold up the filter
        // update.
        Task.Run(() =>
        {
            var filtersUsed = GetCompositeFilter().GetActiveAndCurrentlyAvailableFilters();
            var settings = HeatMapSettingsProvider.GetSettings();
            OpenTelemetryClient.Instance.Meter.TrackMgscFilterApplied(filtersUsed, settings);
        });

        // The link is rebuilt after each filter pass, so it follows the current team and selected
        // players.
        _teamSiteMgscLinkUrl = CreateTeamSiteMgscLinkUrl(GetTeamFilter(), GetPlayersFilter());
    }

    private void UpdateQVViewModel()
    {
        var playersContext = GetTeamFilter();

        // "?.IsEmpty != false" is true for a null filter as well as for an empty one, so both skip
        // the update.
        if (!IsQuickViewVisible ||
            playersContext?.IsEmpty != false)
        {
            return;
        }

        QVViewModel.UpdateFilters(MGViewModel.HeatMapZones, GetCompositeFilter(),
            filter => InitializeFilterIfNeeded(filter));
    }

    /// <summary>
    /// Only filters with no facets get populated. Team-dependent filters get the team context
    /// before population, and API errors map to the generic, timeout or invalid-data message.
    /// </summary>
    private async Task InitializeFilterIfNeeded(IDataFilter filter)
    {
        if (!filter.HasNoFacets())
        {
            return;
        }

        await MessageBoxService.ExecuteAndHandleApiErrors(async () =>
        {
            var teamSelection = new TeamSelectionAdapter(GetTeamFilter());

            if (filter is ITeamDependentDataFilter teamDependentDataFilter)
            {
                teamDependentDataFilter.TeamContext = teamSelection;
            }

            await _facetsServiceFactory.GetFilterFacetsService(filter).PopulateFilter(filter, teamSelection);
        }, "An error occurred, could not populate filter.", "An error occurred, could not populate filter. Connection has timed out.", "An error occurred, could not populate filter. Invalid data.");
    }

    #endregion

    #region View methods

    public void Init(IMGHeatMapHost host)
    {
        _host = host;

        // Quick view counts as visible exactly when the host shows QuickView. Turning it on
        // triggers UpdateQVViewModel through the subscription below.
        _host.WhenAnyValue(h => h.HeatMapShowType)
            .Subscribe(t => IsQuickViewVisible = t == HeatMapShowType.QuickView);

        this.WhenAnyValue(_ => _.IsQuickViewVisible)
            .SafeSubscribe(a => UpdateQVViewModel());
    }

    #endregion

    #region Methods

    public bool IsQuickViewVisible
    {
        get => _isQuickViewVisible;
        set => this.RaiseAndSetIfChanged(ref _isQuickViewVisible, value);
    }

    private async Task Load(TeamFilter t, CancellationToken cancellationToken)
    {
        // iOffense is the inverse of the filter's Defensive flag.
        var sett = new MultiGameShotsLoaderInputSettings
        {
            iPlayersTeamID = t.TeamId.Iid,
            iSeasonTagID = t.SeasonId.Iid,
            iLeagueID = t.LeagueId.Iid,
            iGameSubTypeID = t.CompetitionId.Iid,
            iOffense = !t.Defensive,
        };

        // A load that has run for 65 seconds shows "01:05 Loading..." followed by a line break and
        // the loader's description.
        static string DescriptionFormatter(string description, TimeSpan timeTaken) => $"{timeTaken:mm\\:ss} Loading...\r\n{description}";

        var statusSubject = new LoadingStatusSubject(DescriptionFormatter);

        var loadGlobalFlag = _globalProgressStateProvider.IsFetchingMultigameData;
        MultiGameShotsLoaderResult result;

        // The progress flag and the status subscription last only for the loader call and the
        // initialization; both are disposed even if either one throws.
        using (var operationToken = loadGlobalFlag.SetProgress("Loading ..."))
        using (statusSubject.SafeSubscribe(v => loadGlobalFlag.UpdateProgress(operationToken, v)))
        {
            result = await _loader.Load(s =>
            {
                statusSubject.OnNext(s);
            }, sett, cancellationToken);

            // A null result resets the filters and returns without broadcasting shots or setting
            // Status.
            if (result is null)
            {
                OnResetAllFilters();
                return;
            }

            statusSubject.OnNext("Initializing ...");
            await Task.Delay(50);

            var teamDivisionId = t.TeamDivisionId.Iid;
            // The court background layer is chosen from league, season, team division and
            // competition.
            var layerType = HeatMapShotFactory.GetCourtBackgroundLayerType(sett.iLeagueID, sett.iSeasonTagID, teamDivisionId, t.CompetitionId.Iid);
            await MGViewModel.Initialize(
                sett.iSeasonTagID,
                sett.iGameSubTypeID,
                sett.iLeagueID,
                sett.iPlayersTeamID,
                sett.iOffense,
                layerType,
                result.Games,
                result.Players,
                result.CourtZoneStats,
                result.ReportEvents,
                _host);
        }

        // Loaded shots are broadcast before the wait for activation.
        _applied.MultigameShotsLoaded.Send(MGViewModel.HeatMapInfo.Shots.ToArray());

        // When multigame is not active, filtering and Status wait until the task built from the
        // filtered activation observable completes.
        if (!_applicationStateProvider.IsMultigameActive())
        {
            await _applicationStateProvider.IsMultigameActiveObservable().Where(isActive => isActive).ToTask();
        }

        ApplyFilter();
        // Turnovers, shooting fouls and shots with no player are excluded. On offense only shots
        // by the team's players count, on defense only those by other teams. With team 7 on
        // offense, a shot by a team-7 player counts; with iOffense false it does not.
        var shotsCounter = result.Games.Sum(g => g.lstShots.Where(s => !s.bTurnover && !s.bShootingFoul && s.Player != null && (sett.iOffense ? s.Player.iTeamId == sett.iPlayersTeamID : s.Player.iTeamId != sett.iPlayersTeamID)).Count());
        Status = $"Loaded {result.Games.Count()} Games, {shotsCounter} Shots";
    }

    private void OnResetAllFilters()
    {
        // Clears the heat map, refreshes its zone filters from the emptied zones, and resets the
        // quick view against the current composite filter.
        MGViewModel.Reset();
        MGViewModel.UpdateFilters(MGViewModel.HeatMapZones);
        QVViewModel.ResetFilters(GetCompositeFilter());
    }

    #endregion

    #region View models

    public IMGViewModel MGViewModel { get; }
    public IQVViewModel QVViewModel { get; }

    #endregion

    #region Proprties

    public string Status
    {
        // While busy the getter returns an empty string; the stored value appears again once the
        // busy state ends.
        get => IsBusy ? "" : _status!;

        set
        {
            this.RaiseAndSetIfChanged(ref _status, value);

            // While busy, the value is also pushed into the busy content.
            if (IsBusy)
            {
                ChangeBusyContent(value);
                _status = value;
            }
        }
    }

    public IFiltrationSummaryViewModel FiltrationSummary { get; }

    #endregion

    #region Explicit fields

    private string? _status;

    private IMGHeatMapHost _host;

    #endregion

    #region Team Site MGSC

    /// <summary>
    /// Base link, used on its own whenever no team is selected.
    /// </summary>
    private static readonly string _teamSiteMgscLinkBaseUrl = "https://apps.teamsite.example/basketball/multigame-shot-chart/";

    /// <summary>
    /// Holds the base link until the first ApplyFilter builds a team-specific one.
    /// </summary>
    private string _teamSiteMgscLinkUrl = _teamSiteMgscLinkBaseUrl;
    private bool _isQuickViewVisible;

    private void OpenTeamSiteMgscUrl()
    {
        _linksNavigator.OpenLink(_teamSiteMgscLinkUrl);
        OpenTelemetryClient.Instance.Meter.TrackMgscTeamSiteLinkClicked();
    }

    internal static string CreateTeamSiteMgscLinkUrl(TeamFilter? teamFilter, PlayersFilter? playersFilter)
    {
        // A null filter or an empty team id both give the bare base link.
        if (teamFilter?.TeamId.IsEmpty is not false)
        {
            return _teamSiteMgscLinkBaseUrl;
        }

        var competitionDefKey = teamFilter.CompetitionId.GetCompetitionDefinitionKey(teamFilter.LeagueId);

        var url = $"{_teamSiteMgscLinkBaseUrl}" +
                    $"?leagueId={teamFilter.LeagueId.Id}" +
                    $"&seasonId={teamFilter.SeasonId.Id}" +
                    $"&competitionKey={competitionDefKey}" +
                    $"&teamId={teamFilter.TeamId.Id}";

        if (playersFilter is not null && playersFilter.Selected.Any())
        {
            // Adds one playerIds parameter per selected player; ids 3 and 9 give
            // "&playerIds=3&playerIds=9".
            url += string.Join("", playersFilter.Selected.Select(p => "&playerIds=" + p.Id.Id));
        }

        if (teamFilter.Defensive)
        {
            // The isDefense parameter is appended only for defensive filters; offense adds
            // nothing.
            url += "&isDefense=1";
        }

        return url;
    }

    #endregion
}
