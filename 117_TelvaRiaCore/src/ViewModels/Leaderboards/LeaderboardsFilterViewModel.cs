/*
 * Backs a leaderboard filter panel made of cascading selection lists: choosing a league triggers
 * reloads of seasons, divisions, competitions and conferences, and league, season, division,
 * competition and conference together drive the team list. Fixed lists for possession options and
 * report type are filled from enum values at construction. Load seeds the selections from a team
 * filter and a report line state, and GetState packs the current selections into a
 * LeaderboardsFilterState. Update asks the state provider to refresh, while Save to PDF pushes a
 * signal through SaveToPdfRequested. Whether either command is enabled is derived from a hash of
 * the selections, the refresh-in-progress flag and every cascading list's loading flag.
 */
using Pelberia.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData.Binding;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Utilities;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Pelberia.Common.Collections;

namespace TelvaRia.Core.ViewModels.Leaderboards;

public class LeaderboardsFilterViewModel : RoutableViewModelBase
{
    private readonly IDataProvider _dataProvider;
    private readonly ILeaderboardsStateProvider _leaderboardsStateProvider;
    /// <summary>
    /// Created lazily by SaveToPdfRequested; until that property is read, SaveToPdfCommand's
    /// null-conditional call drops the signal.
    /// </summary>
    private ISubject<Unit> _saveToPdfRequested;

    private int _minPossessionsCount;
    /// <summary>
    /// Holds the most recent non-null season, so SetSeason can pick a season with the same id or
    /// year after a league change reloads the seasons.
    /// </summary>
    private Season _lastNonEmptySeason;

    public ILoadableCollectionEx<Season> Seasons { get; } =
        new LoadableCollectionEx<Season>().WithSetAfterLoad();

    public ILoadableCollectionEx<League> Leagues { get; } =
        new LoadableCollectionEx<League>().WithSetAfterLoad();

    public ILoadableCollectionEx<Division> Divisions { get; } =
        new LoadableCollectionEx<Division>().WithSetAfterLoad();

    public ILoadableCollectionEx<Team> Teams { get; } =
        new LoadableCollectionEx<Team>().WithSetAfterLoad();

    public ILoadableCollectionEx<Competition> Competitions { get; } =
        new LoadableCollectionEx<Competition>().WithSetAfterLoad();

    public ILoadableCollectionEx<Conference> Conferences { get; } =
        new LoadableCollectionEx<Conference>().WithSetAfterLoad();

    /// <summary>
    /// Unlike the cascading lists above, these three are not chained with WithSetAfterLoad and get
    /// their default selection directly in their Initialize methods.
    /// </summary>
    public ILoadableCollectionEx<NamedModel<PossessionOptions>> MinPossessions { get; } =
        new LoadableCollectionEx<NamedModel<PossessionOptions>>();
    
    public ILoadableCollectionEx<NamedModel<PossessionOptions>> Display { get; } =
        new LoadableCollectionEx<NamedModel<PossessionOptions>>();
    
    public ILoadableCollectionEx<NamedModel<ReportType>> ReportType { get; } =
        new LoadableCollectionEx<NamedModel<ReportType>>();

    public LeaderboardsFilterViewModel(
        IDataProvider dataProvider,
        ILeaderboardsStateProvider leaderboardsStateProvider,
        IFiltersViewModelFactory filtersViewModelFactory)
    {
        _dataProvider = dataProvider;
        _leaderboardsStateProvider = leaderboardsStateProvider;

        // Wires every loader and load trigger; the enum lists and MinPossessionsCount also receive
        // their defaults here.
        InitializeLoadableCollections();

        FiltrationSummary = filtersViewModelFactory.GetFiltrationSummaryViewModel();

        // lockUnchangedQuery is false here, so saving is enabled when either the idle-and-loaded
        // condition or enoughData holds, not both.
        SaveToPdfCommand = ReactiveUI.ReactiveCommand.Create(
            () => _saveToPdfRequested?.OnNext(Unit.Default),
            CanExecuteUpdate(lockUnchangedQuery: false));

        UpdateCommand = ReactiveUI.ReactiveCommand.Create(
            Update,
            CanExecuteUpdate());

        // Null selections, such as those seen while seasons reload, are skipped so the previous
        // season survives for SetSeason.
        Seasons.SelectedChanged
            .Where(season => season != null)
            .Subscribe(season => _lastNonEmptySeason = season)
            .DisposeWith(this);
    }

    public ICommand UpdateCommand { get; }
    public ICommand SaveToPdfCommand { get; }

    /// <summary>
    /// ScheduledSubject delivers OnNext calls to subscribers through the main thread scheduler.
    /// </summary>
    public IObservable<Unit> SaveToPdfRequested => _saveToPdfRequested ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

    public int MinPossessionsCount
    {
        get => _minPossessionsCount;
        set => this.RaiseAndSetIfChanged(ref _minPossessionsCount, value);
    }

    public IFiltrationSummaryViewModel FiltrationSummary { get; }

    /// <summary>
    /// The composite filter must contain a TeamFilter, and the team it names is fetched only for
    /// its division and conference ids.
    /// </summary>
    public async Task Load(ReportLineState state, ICompositeFilter compositeFilter)
    {
        var teamFilter = compositeFilter.GetChildFilter<TeamFilter>();

        var team = await _dataProvider.GetTeam(teamFilter.TeamId);
        // For an NBA league both ids are empty, so PromptSelections leaves division and conference
        // to the defaults chosen after loading. For a non-NBA team with a null Conference,
        // conferenceId also ends up empty.
        var isNba = teamFilter.LeagueId.IsNbaId();
        string divisionId = isNba ? string.Empty : (string)team.Division.Id;
        var conferenceId = !isNba ? team.Conference?.Id.Id ?? string.Empty : string.Empty;

        // Leagues must load and be selected before seasons, divisions, competitions and
        // conferences can load, because those are driven by Leagues.Selected. Seasons.Selected is
        // set once seasons for the selected league have finished loading.
        await Leagues.Load();
        Leagues.Selected = Leagues.FirstOrDefault(p => p.Id == teamFilter.LeagueId);
        
        await Task.WhenAll(
            Seasons.WaitOnLoadAsync(ensureSelected: true),
            Conferences.WaitOnLoadAsync(ensureSelected: true),
            Divisions.WaitOnLoadAsync(ensureSelected: true),
            Competitions.WaitOnLoadAsync(ensureSelected: true));
        // If the filter's season is not in the loaded list, the selection SetSeason made after
        // loading is kept.
        Seasons.Selected = Seasons.FirstOrDefault(p => p.Id == teamFilter.SeasonId) ?? Seasons.Selected;
 
        PromptSelections(state.ReportRow, teamFilter, divisionId, conferenceId, state.ViewOption);
        // ensureSelected is requested only when Teams already has items, so an empty team list is
        // not waited on for a selection.
        await Teams.WaitOnLoadAsync(ensureSelected: !Teams.IsEmpty);
    }

    /// <summary>
    /// Missing selections become default ids, and missing enum choices fall back to
    /// PerGamePossessions for both possession fields and TeamOffensive for the report type. The
    /// team is passed as an object and may be null.
    /// </summary>
    public LeaderboardsFilterState GetState()
    {
        return new LeaderboardsFilterState(
            Seasons.Selected?.Id ?? default,
            Leagues.Selected?.Id ?? default,
            Divisions.Selected?.Id ?? default,
            Teams.Selected,
            Competitions.Selected?.Id ?? default,
            Conferences.Selected?.Id ?? default,
            MinPossessionsCount,
            MinPossessions.Selected?.Model ?? PossessionOptions.PerGamePossessions,
            Display.Selected?.Model ?? PossessionOptions.PerGamePossessions,
            ReportType.Selected?.Model ?? Model.Reporting.ReportType.TeamOffensive);
    }

    /// <summary>
    /// Division and conference are overridden only for non-empty ids, but Competitions.Selected is
    /// always assigned and becomes null when the filter's competition is absent. Display.First
    /// throws unless displayOption matches one of the listed PossessionOptions values.
    /// </summary>
    private void PromptSelections(IReportRow reportRow, TeamFilter teamFilter, string divisionId, string conferenceId, PossessionOptions displayOption)
    {
        if (!string.IsNullOrEmpty(divisionId))
        {
            Divisions.Selected = Divisions.FirstOrDefault(p => p.Id == divisionId);
        }

        Competitions.Selected = Competitions.FirstOrDefault(p => p.Id == teamFilter.CompetitionId);

        if (!string.IsNullOrEmpty(conferenceId))
        {
            Conferences.Selected = Conferences.FirstOrDefault(p => p.Id == conferenceId);
        }
        
        var defaultReportType = GetReportType(reportRow, teamFilter);
        ReportType.Selected = ReportType.FirstOrDefault(p => p.Model == defaultReportType);
        
        Display.Selected = Display.First(o => o.Model == displayOption);
    }

    /// <summary>
    /// A row with several players and a defensive filter maps to PlayerDefensive. A single-player
    /// row with a non-defensive filter maps to TeamOffensive.
    /// </summary>
    private static Model.Reporting.ReportType GetReportType(IReportRow reportRow, TeamFilter teamFilter)
    {
        return reportRow.HasMultiplePlayers
            ? teamFilter.Defensive ? Model.Reporting.ReportType.PlayerDefensive : Model.Reporting.ReportType.PlayerOffensive
            : teamFilter.Defensive ? Model.Reporting.ReportType.TeamDefensive : Model.Reporting.ReportType.TeamOffensive;
    }

    /// <summary>
    /// Runs after every seasons load and keeps any existing selection.
    /// </summary>
    private void SetSeason()
    {
        if (Seasons.Selected != null)
        {
            return;
        }

        // With no remembered season, the first item is used; because seasons are ordered by Year
        // descending, that is the newest one. With a remembered season, a match on id or on Year
        // is looked for, so switching leagues can keep a season of the same year.
        var defaultSeasonId = _lastNonEmptySeason == null
            ? Seasons.FirstOrDefault()?.Id
            : Seasons.FirstOrFirstOrDefault(s => s.Id == _lastNonEmptySeason.Id || s.Year == _lastNonEmptySeason.Year)?.Id;

        Seasons.Selected = Seasons.FirstOrDefault(v => v.Id == defaultSeasonId);
    }

    /// <summary>
    /// Runs after every competitions load. It does nothing if a competition is already chosen or no
    /// league is selected.
    /// </summary>
    private void SetCompetition()
    {
        if (Competitions.Selected != null || Leagues.Selected == null)
        {
            return;
        }

        var defaultCompetitionId = Competitions
            .FirstOrDefault(c => c.Name == "Regular Season")?.Id;

        // NBA leagues prefer the competition named "Regular Season" and fall back to All; other
        // leagues always take All. competitionToSelect is dereferenced below, so Competition.All
        // must be in the list, which GetCompetitionsWithAllItem ensures by prepending it.
        var competitionToSelect = Leagues.Selected.IsNba()
            ? Competitions.FirstOrDefault(c => c.Id == defaultCompetitionId)
                ?? Competitions.FirstOrDefault(c => c == Competition.All)
            : Competitions.FirstOrDefault(c => c == Competition.All);

        Competitions.Selected = Competitions.FirstOrDefault(c => c.Id == competitionToSelect.Id);
    }


    private void InitializeLoadableCollections()
    {
        InitializeLeaguesCollection();
        InitializeSeasonsCollection();
        InitializeDivisionsCollection();
        InitializeCompetitionsCollection();
        InitializeTeamsCollection();
        InitializeConferencesCollection();
        InitializeMinPossessions();
        InitializeDisplay();
        InitializeReportType();
    }

    private void InitializeReportType()
    {
        // The loader returns an already completed task, and the First call below throws unless
        // PlayerOffensive is among the items once Load returns.
        ReportType.InitLoad(_ => Task.FromResult(EnumHelper.GetValues<ReportType>().Select(type => 
            new NamedModel<ReportType>(type, type.GetName()))));
        
        ReportType.Load();
        ReportType.Selected = ReportType.First(s => s.Model == Model.Reporting.ReportType.PlayerOffensive); 
    }
    
    private void InitializeMinPossessions()
    {
        // The defaults are a count of 10 measured in TotalPossessions.
        MinPossessionsCount = 10;
        MinPossessions.InitLoad(_ => Task.FromResult(EnumHelper.GetValues<PossessionOptions>()
            .Select(possessionEnum => new NamedModel<PossessionOptions>(possessionEnum, possessionEnum.GetName()))));
        MinPossessions.Load();
        MinPossessions.Selected = MinPossessions.First(s => s.Model == PossessionOptions.TotalPossessions);
    }

    private void InitializeDisplay()
    {
        Display.InitLoad(_ => Task.FromResult(EnumHelper.GetValues<PossessionOptions>()
            .Select(possessionEnum => new NamedModel<PossessionOptions>(possessionEnum, possessionEnum.GetName()))));
        Display.Load();
        Display.Selected = Display.First(s => s.Model == PossessionOptions.TotalPossessions);
    }

    private void InitializeConferencesCollection()
    {
        // Loading is allowed only while a league is selected. The sort puts All first because
        // false orders before true, then sorts the rest by name.
        Conferences.InitLoad(
            cancelToken => GetConferencesWithAllItem(Leagues.Selected.Id, cancelToken),
            () => Leagues.Selected != null,
            items => items
                .OrderBy(c => c != Conference.All)
                .ThenBy(c => c.Name),
            latestInput: () => Leagues.Selected);

        Conferences.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));
        
        Conferences.Loaded
            .Subscribe(_ => Conferences.PromptCollection(Conference.All));
    }

    private void InitializeLeaguesCollection()
    {
        Leagues.InitLoad(cancelToken => _dataProvider.GetLeagues(cancelToken));
    }

    private void InitializeSeasonsCollection()
    {
        // GetCollectionData returns an empty list for a null league without calling the provider,
        // which guards Leagues.Selected.Id on top of the canLoad predicate.
        Seasons.InitLoad(
            cancelToken => GetCollectionData(
                Leagues.Selected,
                () => _dataProvider.GetSeasons(Leagues.Selected.Id, cancelToken)),
            () => Leagues.Selected != null,
            items => items.OrderByDescending(s => s.Year),
            latestInput: () => Leagues.Selected);

        Seasons.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));

        Seasons.Loaded
            .SafeSubscribe(_ => SetSeason());
    }

    private void InitializeDivisionsCollection()
    {
        // The loader, the guard and the All-first ordering follow the conferences setup;
        // Division.All is prepended by GetDivisionsWithAllItem.
        Divisions.InitLoad(
            cancelToken => GetCollectionData(
                Leagues.Selected,
                () => GetDivisionsWithAllItem(Leagues.Selected.Id, cancelToken)),
            () => Leagues.Selected != null,
            items => items
                .OrderBy(d => d != Division.All)
                .ThenBy(d => d.Name),
            latestInput: () => Leagues.Selected);

        Divisions.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));

        Divisions.Loaded
            .SafeSubscribe(_ => Divisions.PromptCollection(Division.All));
    }

    private void InitializeCompetitionsCollection()
    {
        // For NBA leagues the loaded list also contains RegularPlusPlayoffs, but the sort still
        // puts All first and orders the rest by name.
        Competitions.InitLoad(
            cancelToken => GetCollectionData(
                Leagues.Selected,
                () => GetCompetitionsWithAllItem(Leagues.Selected.Id, cancelToken)),
            () => Leagues.Selected != null,
            items => items
                .OrderBy(c => c != Competition.All)
                .ThenBy(c => c.Name),
            latestInput: () => Leagues.Selected);

        Competitions.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));

        Competitions.Loaded
            .SafeSubscribe(_ => SetCompetition());
    }

    private void InitializeTeamsCollection()
    {
        // The loader returns an empty list when league or season is missing, and latestInput is
        // the tuple of all five upstream selections.
        Teams.InitLoad(
            cancelToken => Leagues.Selected == null || Seasons.Selected == null
                ? Task.FromResult(Enumerable.Empty<Team>())
                : GetTeamsWithAllItem(cancelToken),
            () => Leagues.Selected != null,
            items => items
                .OrderBy(t => t != Team.All)
                .ThenBy(t => t.Name),
            latestInput: () => new Tuple<League, Division, Competition, Season, Conference>(Leagues.Selected, Divisions.Selected, Competitions.Selected, Seasons.Selected, Conferences.Selected));
        
        // Reloads fire only when league (Item1) and season (Item4) are both non-null; division,
        // competition and conference may still be null and then become default ids in
        // GetTeamsWithAllItem.
        var latestInput = this.WhenAnyValue(
                vm => vm.Leagues.Selected,
                vm => vm.Divisions.Selected,
                vm => vm.Competitions.Selected,
                vm => vm.Seasons.Selected,
                vm => vm.Conferences.Selected)
            .ThrottleOnUIMiddle()
            .Where(values => values.Item1 != null && values.Item4 != null);

        Teams.LoadWhen(latestInput);

        Teams.Loaded
            .Subscribe(_ => Teams.PromptCollection(Team.All));
    }

    private async Task<IEnumerable<Division>> GetDivisionsWithAllItem(EntityId leagueId, CancellationToken cancelToken = default)
    {
        var teams = await _dataProvider.GetDivisions(leagueId, cancelToken);
        return teams.Prepend(Division.All);
    }

    /// <summary>
    /// For an NBA id the result begins RegularPlusPlayoffs, All, then the provider's competitions.
    /// The Competitions sort later reorders these items by the All-first and name rules.
    /// </summary>
    private async Task<IEnumerable<Competition>> GetCompetitionsWithAllItem(EntityId leagueId, CancellationToken cancelToken = default)
    {
        var competitions = (await _dataProvider.GetCompetitions(leagueId, cancelToken))
            .Prepend(Competition.All);

        return leagueId.IsNbaId()
            ? competitions.Prepend(Competition.RegularPlusPlayoffs)
            : competitions;
    }
    
    private async Task<IEnumerable<Conference>> GetConferencesWithAllItem(EntityId leagueId, CancellationToken cancelToken = default)
    {
        var conferences = await _dataProvider.GetConferences(leagueId, cancelToken);
        return conferences.Prepend(Conference.All);
    }

    /// <summary>
    /// Leagues.Selected must be non-null, which the Teams loader checks before calling this.
    /// </summary>
    private async Task<IEnumerable<Team>> GetTeamsWithAllItem(CancellationToken cancelToken = default)
    {
        var data = await _dataProvider.GetTeamsWithStats(Leagues.Selected.Id,
            Divisions.Selected?.Id ?? default,
            Competitions.Selected?.Id ?? default,
            Seasons.Selected?.Id ?? default,
            cancelToken);

        // Conference filtering happens on the client and only when the selected conference has a
        // non-empty id. Teams without a conference are kept in every case.
        if (!string.IsNullOrEmpty(Conferences.Selected == null ? null : (string)Conferences.Selected.Id))
        {
            data = data.Where(team => team.Conference == null || team.Conference.Id == Conferences.Selected?.Id).ToList();
        }

        return data.Prepend(Team.All);
    }
    
    /// <summary>
    /// Sending RefreshData also feeds enoughData in CanExecuteUpdate, and that is what disables
    /// Update for an unchanged query.
    /// </summary>
    private void Update()
    {
        _leaderboardsStateProvider.RefreshData.Send();
    }

    /// <summary>
    /// Each emitted selection is reduced to one HashCode.Combine value over seven selections, so
    /// changes are compared by hash. CombineWithPrevious pairs the previous value (Item1, null at
    /// first) with the current one (Item2).
    /// </summary>
    private IObservable<bool> CanExecuteUpdate(bool lockUnchangedQuery = true)
    {
        var selectionsChanged = this.WhenAnyValue(
                vm => vm.Leagues.Selected,
                vm => vm.Divisions.Selected,
                vm => vm.Competitions.Selected,
                vm => vm.Seasons.Selected,
                vm => vm.Conferences.Selected,
                vm => vm.Teams.Selected,
                vm => vm.ReportType.Selected,
                (league, division, competition, season, conference, team, reportType) => HashCode.Combine(league, division, competition, season, conference, team, reportType));

        var isRefreshing = _leaderboardsStateProvider.IsRefreshInProgress.AsObservable(this).StartWith(false);
        // WithLatestFrom drops selections until isRefreshing has a value, and StartWith(false)
        // supplies one immediately.
        var latestSelections = selectionsChanged.WithLatestFrom(isRefreshing, (selection, _) => selection); 

        // enoughData first emits only after RefreshData has fired and a selection hash exists. The
        // final CombineLatest waits for each of its three sources, so neither command is enabled
        // before that. Example: after a refresh with the flag true and hash H unchanged, the
        // result is false; changing a selection to hash H2 yields true.
        var enoughData = _leaderboardsStateProvider.RefreshData.AsObservable(this)
            .WithLatestFrom(isRefreshing, (_, refresh) => refresh)
            .CombineLatest(latestSelections, (refresh, selection) => new { refresh, selection})
            .CombineWithPrevious()
            .Select(p =>
            {
                // Once a refresh has run and the selection hash is unchanged from the previous
                // emission, Update stays disabled, so re-running the same query is not offered.
                if (p.Item2.refresh && p.Item1?.selection == p.Item2.selection)
                {
                    return false;
                }
                
                // A selection hash of 0 or an unchanged hash defers to the refresh flag. Any real
                // change to the selections enables Update regardless of refresh state; the
                // first pair has no previous one, which counts as a change.
                return p.Item1?.selection == 0 || p.Item1?.selection == p.Item2.selection
                    ? p.Item2.refresh
                    : true;
            });
        
        var notRefreshing = isRefreshing.Select(p => !p);
        
        // Only the six cascading lists are watched; ReportType, MinPossessions and Display are
        // not.
        var allowed = new[]
            {
                Seasons.WhenAnyValue(vm => vm.IsLoading),
                Leagues.WhenAnyValue(vm => vm.IsLoading),
                Divisions.WhenAnyValue(vm => vm.IsLoading),
                Teams.WhenAnyValue(vm => vm.IsLoading),
                Competitions.WhenAnyValue(vm => vm.IsLoading),
                Conferences.WhenAnyValue(vm => vm.IsLoading)
            }
            .CombineLatest()
            .Select(flags => !flags.Any(flag => flag));

        return Observable.CombineLatest(notRefreshing, allowed, enoughData)
            .Select(flags =>
            {
                // True only when no refresh is running and no cascading list is loading. The
                // result enables Update only if both this holds and enoughData is true; Save to
                // PDF runs no query, so either one enables it.
                var loading = flags.Take(2).All(flag => flag);

                return lockUnchangedQuery ? flags.Last() && loading : flags.Last() || loading;
            });
        
    }
    
    /// <summary>
    /// apiCall runs only when input is non-null, so lambdas that read Leagues.Selected.Id are never
    /// invoked without a league.
    /// </summary>
    private Task<IEnumerable<TItem>> GetCollectionData<TItem, TInput>(TInput input, Func<Task<IEnumerable<TItem>>> apiCall)
        where TInput : Entity
    {
        return input == null
            ? Task.FromResult(Enumerable.Empty<TItem>())
            : apiCall.Invoke();
    }
}
