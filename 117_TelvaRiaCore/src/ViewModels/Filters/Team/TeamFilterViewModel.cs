/*
 * Drives a team filter built from five dependent lists (leagues, seasons, divisions, competitions
 * and teams) and keeps their selections in step with the filter model. Leagues load on navigation
 * or after login. A league selection then triggers seasons, divisions and competitions to load.
 * Teams load once none of those is loading and both a league and a season are selected. Each
 * list's Loaded handler picks a default or, while RestoringFromModel is set, the item whose id the
 * model holds. Selections flow into the model through subscriptions that restore mutes, and
 * applying or loading a selection broadcasts the current choices through the applied-filter state
 * provider.
 */
using ReactiveUI;
using Serilog;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Utilities;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using TelvaRia.Model.Utilities;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Services;
using TeamModel = TelvaRia.Model.Games.Team;

namespace TelvaRia.Core.ViewModels.Filters.Team;

public class TeamFilterViewModel :
	FilterViewModelBase<TeamFilter>,
	ITeamFilterSelectionProvider
{
	private readonly IDataProvider _dataProvider;
	private readonly IAppliedFilterStateProvider _appliedFilterStateProvider;
	private readonly IAuthenticationService _authenticationService;
	private readonly IScopeService _scopeService;
	private readonly IApplicationStateProvider _appStateProvider;
	private readonly IMessageBoxService _messageBoxService;
	/// <summary>
	/// Backs Defensive; GetFilterSelection reports its inverse as Offensive.
	/// </summary>
	private bool _defensive;
	/// <summary>
	/// While true, the Set* methods select the model's ids instead of defaults, and the
	/// view-model-to-model subscriptions skip their writes, so a restore cannot overwrite the model
	/// it is reading.
	/// </summary>
	private bool _restoringFromModel;
	/// <summary>
	/// Kept so that InitializeTeamsCollection, which LoadSelection calls again, disposes the
	/// previous Loaded handler instead of adding a second SetTeam handler.
	/// </summary>
	private IDisposable? _teamsLoadedSubscription;

	public ILoadableCollectionEx<Season> Seasons { get; } =
		CreateLoadableCollection<Season>();

	public ILoadableCollectionEx<League> Leagues { get; } =
		CreateLoadableCollection<League>();

	public ILoadableCollectionEx<Division> Divisions { get; } =
		CreateLoadableCollection<Division>();

	public ILoadableCollectionEx<TeamModel> Teams { get; } =
		CreateLoadableCollection<TeamModel>();

	public ILoadableCollectionEx<Competition> Competitions { get; } =
		CreateLoadableCollection<Competition>();

	public TeamFilterViewModel(
		IDataProvider dataProvider,
		IAppliedFilterStateProvider appliedFilterStateProvider,
		IFiltersRoutingStateProvider filtersRoutingStateProvider,
		IDataFiltersFactory dataFiltersFactory,
		IAuthenticationService authenticationService,
		IScopeService scopeService,
		IApplicationStateProvider appStateProvider,
		IMessageBoxService messageBoxService)
		: base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory)
	{
		_dataProvider = dataProvider;
		_appliedFilterStateProvider = appliedFilterStateProvider;
		_authenticationService = authenticationService;
		_scopeService = scopeService;
		_appStateProvider = appStateProvider;
		_messageBoxService = messageBoxService;

		// Loaders and Loaded handlers are attached before any binding subscribes, so a later
		// login-triggered load finds them in place.
		InitializeLoadableCollections();
		Defensive = false;

		ConfigureModelToViewModelBinding();

		// Every login clears the selections and, when access allows, reloads leagues through
		// OnModelReset.
		authenticationService
			.LoggedIn
			.AsObservable()
			.SafeSubscribeAsync(_ => OnModelReset())
			.DisposeWith(this);

		// Null selections, such as those from ResetSelection, are filtered out, so the remembered
		// season survives a league change and SetSeason can match it in the reloaded list.
		Seasons
			.SelectedChanged
			.Where(season => season != null)
			.Subscribe(season => LastNonEmptySeason = season)
			.DisposeWith(this);
	}

	public bool Defensive
	{
		get => _defensive;
		set => this.RaiseAndSetIfChanged(ref _defensive, value);
	}

	/// <summary>
	/// Commits the model edit, hides the filter and broadcasts the new selection, then refreshes
	/// ShortSummary, which reads Teams.Selected.
	/// </summary>
	protected override void ApplyFilter()
	{
		base.Model.EndEdit();

		HideFilter();

		BroadcastTeamFilterChange();

		this.RaisePropertyChanged(nameof(ShortSummary));
	}

	private bool RestoringFromModel
	{
		get => _restoringFromModel;

		set => this.RaiseAndSetIfChanged(ref _restoringFromModel, value);
	}

	public Season? LastNonEmptySeason { get; private set; }

	/// <summary>
	/// Null when no team is selected.
	/// </summary>
	public override string? ShortSummary =>
		Teams.Selected?.Name;

	public override async Task LoadFilterSelection(DataFiltersSelectionState filtersState)
	{
		await LoadSelection(filtersState);

		this.RaisePropertyChanged(nameof(ShortSummary));
	}

	public override void ClearFilter()
	{
		base.ClearFilter();

		BroadcastTeamFilterChange();
	}

	/// <summary>
	/// Returns null while the model is empty; otherwise returns a snapshot of the five selections.
	/// </summary>
	public TeamFilterSelection? GetFilterSelection()
	{
		if (base.Model.IsEmpty)
		{
			return null;
		}

		return new TeamFilterSelection
		{
			League = Leagues.Selected,
			Season = Seasons.Selected,
			Team = Teams.Selected,
			Division = Divisions.Selected,
			Competition = Competitions.Selected,
			Offensive = !Defensive
		};
	}

	/// <summary>
	/// Starts an edit only when all five collections hold items; if any is empty the call does
	/// nothing. EnableDetectingModelChanges calls the base method directly and skips this check.
	/// </summary>
	protected override void ModelBeginEdit()
	{
		if (Leagues.IsEmpty ||
			Seasons.IsEmpty ||
			Divisions.IsEmpty ||
			Teams.IsEmpty ||
			Competitions.IsEmpty)
		{
			return;
		}

		base.ModelBeginEdit();
	}

	/// <summary>
	/// When leagues are empty, loading them is enough and the method returns, because the other
	/// lists load from the league selection through LoadWhen. Otherwise each list that is still
	/// empty and not already loading is loaded in turn.
	/// </summary>
	public override async Task OnNavigatedTo(ICompositeFilter compositeFilter)
	{
		await base.OnNavigatedTo(compositeFilter);

		if (Leagues.IsEmpty && !Leagues.IsLoading)
		{
			await Leagues.Load();
			return;
		}

		if (Seasons.IsEmpty && !Seasons.IsLoading)
		{
			await Seasons.Load();
		}

		if (Divisions.IsEmpty && !Divisions.IsLoading)
		{
			await Divisions.Load();
		}

		if (Teams.IsEmpty && !Teams.IsLoading)
		{
			await Teams.Load();
		}

		if (Competitions.IsEmpty && !Competitions.IsLoading)
		{
			await Competitions.Load();
		}
	}

	/// <summary>
	/// Does nothing without saved team state. Otherwise it clears the selections and rewires the
	/// teams loader. It then awaits the league-level requests for the saved league and copies the
	/// saved ids into the model, with missing optional ids becoming EntityId.Empty. Next it
	/// restores the collections from the model, and it broadcasts only if a team ended up selected.
	/// </summary>
	protected override async Task LoadSelection(DataFiltersSelectionState filtersState)
	{
		TeamFilterSelectionState? teamState = filtersState.Team;
		if (teamState == null)
		{
			return;
		}

		ResetSelection();

		InitializeTeamsCollection();

		// The league-level requests for the saved league run in parallel and finish before the
		// model is set and the restore begins.
		await PrecacheTeamSelectionRequests(filtersState.Team);

		Model.LeagueId = teamState.LeagueId;
		Model.SeasonId = teamState.SeasonId;
		Model.CompetitionId = teamState.CompetitionId ?? EntityId.Empty;
		Model.DivisionId = teamState.DivisionId ?? EntityId.Empty;
		Model.ConferenceId = teamState.ConferenceId ?? EntityId.Empty;
		Model.TeamId = teamState.TeamId;
		Model.TeamDivisionId = teamState.TeamDivisionId ?? EntityId.Empty;
		Model.Defensive = teamState.Defensive;

		await RestoreFromModel();

		await base.LoadSelection(filtersState);

		if (!Teams.HasSelection)
		{
			return;
		}

		BroadcastTeamFilterChange();
	}

	/// <summary>
	/// For each new model, subscribes to its whole-update and reset events; DisposeWithModel ties
	/// those subscriptions to that model.
	/// </summary>
	protected override void OnModelChanged()
	{
		base.OnModelChanged();

		ConfigureViewModelToModelBinding();
	}

	private Task PrecacheTeamSelectionRequests(TeamFilterSelectionState teamState)
	{
		return Task.WhenAll(
			_dataProvider.GetLeaguesWithRetry(),
			_dataProvider.GetSeasonsWithRetrial(teamState.LeagueId),
			_dataProvider.GetCompetitionsWithRetry(teamState.LeagueId),
			_dataProvider.GetCompetitionsWithRetry(teamState.LeagueId),
			_dataProvider.GetDivisionsWithRetry(teamState.LeagueId));
	}

	/// <summary>
	/// During restore, selects the model's league, or null when the list lacks it. Otherwise an
	/// existing selection is kept while the model has no league id; in every other case the league
	/// whose id is 1 is chosen, or null when none has that id.
	/// </summary>
	private void SetLeague()
	{
		if (RestoringFromModel)
		{
			Leagues.Selected = Leagues.FirstOrDefault(v => v.Id == Model.LeagueId);
			return;
		}

		if (Leagues.Selected != null &&
			Model.LeagueId.IsEmpty)
		{
			return;
		}

		Leagues.Selected = Leagues.FirstOrDefault(v => (int)v.Id == 1);
	}

	/// <summary>
	/// Outside restore, keeps an existing selection while the model has no season id. Otherwise it
	/// prefers the season matching LastNonEmptySeason by id or by Year, so switching leagues keeps
	/// a season of the same year. With no remembered season it takes the first item, which is the
	/// latest year because seasons are sorted by descending Year.
	/// </summary>
	private void SetSeason()
	{
		if (RestoringFromModel)
		{
			Seasons.Selected = Seasons.FirstOrDefault(v => v.Id == Model.SeasonId);
			return;
		}

		if (Seasons.Selected != null &&
			Model.SeasonId.IsEmpty)
		{
			return;
		}

		EntityId? defaultSeasonId = LastNonEmptySeason != null
			? Seasons
				.FirstOrFirstOrDefault(
					s =>
						s.Id == LastNonEmptySeason.Id ||
						s.Year == LastNonEmptySeason.Year)
				?.Id
			: Seasons.FirstOrDefault()?.Id;

		// Looks the id up in Seasons again; a null id selects nothing.
		Seasons.Selected = Seasons.FirstOrDefault(v => v.Id == defaultSeasonId);
	}

	/// <summary>
	/// Outside restore, keeps a selected division with a non-empty id while the model has no
	/// division id; otherwise selects Division.All.
	/// </summary>
	private void SetDivision()
	{
		if (RestoringFromModel)
		{
			Divisions.Selected = Divisions.FirstOrDefault(v => v.Id == Model.DivisionId);
			return;
		}

		if (Divisions.Selected != null &&
			!Divisions.Selected.Id.IsEmpty &&
			Model.DivisionId.IsEmpty)
		{
			return;
		}

		Divisions.Selected = Divisions.FirstOrDefault(division => division == Division.All);
	}

	/// <summary>
	/// Outside restore, does nothing when a competition is already selected and the model has none,
	/// or when no league is selected. For NBA leagues it picks the competition named "Regular
	/// Season", falling back to Competition.All. Other leagues get Competition.All.
	/// </summary>
	private void SetCompetition()
	{
		if (RestoringFromModel)
		{
			Competitions.Selected = Competitions.FirstOrDefault(v => v.Id == Model.CompetitionId);
			return;
		}

		if ((Competitions.Selected != null && Model.CompetitionId.IsEmpty) ||
			Leagues.Selected == null)
		{
			return;
		}

		EntityId? defaultCompetitionId = Competitions.FirstOrDefault(c => c.Name == "Regular Season")?.Id;
		Competition? competitionToSelect = Leagues.Selected!.IsNba()
			? Competitions
				.FirstOrDefault(c => c.Id == defaultCompetitionId) ?? Competitions.FirstOrDefault(c => c == Competition.All)
			: Competitions.FirstOrDefault(c => c == Competition.All);

		Competitions.Selected = Competitions.FirstOrDefault(v => v.Id == competitionToSelect!.Id);
	}

	/// <summary>
	/// Only a restore sets a team; after an ordinary load, the team selection is left to the
	/// collection's preserve-after-load setting.
	/// </summary>
	private void SetTeam()
	{
		if (RestoringFromModel)
		{
			Teams.Selected = Teams.FirstOrDefault(v => v.Id == Model.TeamId);
		}
	}

	#region Loading

	private void InitializeLoadableCollections()
	{
		InitializeLeaguesCollection();
		InitializeSeasonsCollection();
		InitializeDivisionsCollection();
		InitializeCompetitionsCollection();
		InitializeTeamsCollection();
		InitializeErrorLogging();
	}

	/// <summary>
	/// Merges load exceptions from all five collections and lets the first through in each 1000 ms
	/// window, pairing it with the current view. Errors that arrive while an earlier message box is
	/// open are dropped. The captured flag is cleared by the disposable when the handler ends, even
	/// if it throws.
	/// </summary>
	private void InitializeErrorLogging()
	{
		bool isMessageBoxOpened = false;
		Leagues
			.ExceptionsWithTypeName()
			.Merge(Seasons.ExceptionsWithTypeName())
			.Merge(Divisions.ExceptionsWithTypeName())
			.Merge(Teams.ExceptionsWithTypeName())
			.Merge(Competitions.ExceptionsWithTypeName())
			.ThrottleFirst(TimeSpan.FromMilliseconds(1000))
			.WithLatestFrom(
				_appStateProvider.CurrentView.AsObservable(this, false), 
				(exceptionItem, view) => (exceptionItem, view))
			.Where(_ => !isMessageBoxOpened)
			.SubscribeSequentialAsync(async item =>
			{
				isMessageBoxOpened = true;
				using var messageBoxOpenedScope = Disposable.Create(() =>
					isMessageBoxOpened = false);

				await LogRetrialExhaustionErrorAndNotify(item.exceptionItem.exception, item.view, item.exceptionItem.typeName);
			});
	}

	/// <summary>
	/// Loads only while logged in; each completed load picks a selection through SetLeague.
	/// </summary>
	private void InitializeLeaguesCollection()
	{
		Leagues.InitLoad(
			cancelToken => _dataProvider.GetLeaguesWithRetry(cancelToken),
			condition: () => _authenticationService.IsLoggedIn);

		Leagues.Loaded.SafeSubscribe(_ => SetLeague());
	}

	/// <summary>
	/// With no league selected, the loader returns an empty list without calling the provider, and
	/// the condition still allows that load, so a cleared league empties the seasons. Seasons
	/// reload on every change of the league selection.
	/// </summary>
	private void InitializeSeasonsCollection()
	{
		Seasons.InitLoad(
			cancelToken =>
				GetCollectionData(
					Leagues.Selected,
					() => _dataProvider.GetSeasonsWithRetrial(Leagues.Selected!.Id, cancelToken)),
			condition: ConditionToLoadForLeagueDependentCollection,
			orderBy: items => items.OrderByDescending(s => s.Year),
			afterCollectionClear: null,
			onItemsAdded: () => Seasons.Any()
				? Leagues.Selected
				: null);

		Seasons.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));

		Seasons.Loaded.SafeSubscribe(_ => SetSeason());
	}

	private void InitializeDivisionsCollection()
	{
		// OrderBy puts Division.All first, because false sorts before true, and ThenBy sorts the
		// rest by name.
		Divisions.InitLoad(
			cancelToken =>
				GetCollectionData(
					Leagues.Selected,
					() => GetDivisionsWithAllItem(Leagues.Selected!.Id, cancelToken)),
			condition: ConditionToLoadForLeagueDependentCollection,
			orderBy: items => items
				.OrderBy(d => d != Division.All)
				.ThenBy(d => d.Name),
			afterCollectionClear: null,
			onItemsAdded: () => Divisions.Any()
				? Leagues.Selected
				: null);

		Divisions.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));

		Divisions.Loaded.SafeSubscribe(_ => SetDivision());
	}

	private void InitializeCompetitionsCollection()
	{
		Competitions.InitLoad(
			cancelToken =>
				GetCollectionData(
					Leagues.Selected,
					() => GetCompetitionsWithAllItem(Leagues.Selected!.Id, cancelToken)),
			condition: ConditionToLoadForLeagueDependentCollection,
			orderBy: items => items
				.OrderBy(c => c != Competition.All)
				.ThenBy(c => c.Name),
			afterCollectionClear: null,
			onItemsAdded: () => Competitions.Any()
				? Leagues.Selected
				: null);

		Competitions.LoadWhen(this.WhenAnyValue(vm => vm.Leagues.Selected));

		Competitions.Loaded.SafeSubscribe(_ => SetCompetition());
	}

	/// <summary>
	/// The loader returns an empty list without a league or season; a missing division or
	/// competition is passed as a default id.
	/// </summary>
	private void InitializeTeamsCollection()
	{
		Teams.InitLoad(
			cancelToken => Leagues.Selected == null || Seasons.Selected == null
				? Task.FromResult(Enumerable.Empty<TeamModel>())
				: _dataProvider.GetTeamsStatsWithRetrial(
					Leagues.Selected!.Id,
					Divisions.Selected?.Id ?? default,
					Competitions.Selected?.Id ?? default,
					Seasons.Selected?.Id ?? default,
					cancelToken),
			condition: () => _authenticationService.IsLoggedIn && Leagues.Selected != null,
			orderBy: items => items
				.OrderBy(t => t != TeamModel.All)
				.ThenBy(t => t.Name));

		// The loading flags and the four selections are combined, and events without a league and
		// season are dropped. After throttling, the live state is checked again, so teams load
		// only once no collection is mid-load. Without that check, for example, a league change
		// could fetch teams with the previous league's season while seasons are still reloading.
		Teams.LoadWhen(
			Observable
				.CombineLatest(
					Seasons.WhenAnyValue(vm => vm.IsLoading),
					Leagues.WhenAnyValue(vm => vm.IsLoading),
					Divisions.WhenAnyValue(vm => vm.IsLoading),
					Competitions.WhenAnyValue(vm => vm.IsLoading),
					(v1, v2, v3, v4) => v1 || v2 || v3 || v4)
				.CombineLatest(
					Observable.CombineLatest(
						Leagues.WhenAnyValue(vm => vm.Selected),
						Seasons.WhenAnyValue(vm => vm.Selected),
						Divisions.WhenAnyValue(vm => vm.Selected),
						Competitions.WhenAnyValue(vm => vm.Selected),
						(league, season, division, competition) => (league, season, division, competition)),
					(loading, input) => (loading, input))
				.Where(v => v.input is { season: not null, league: not null })
				.ThrottleOnUISmall()
				.Where(v => !(Seasons.IsLoading || Leagues.IsLoading || Divisions.IsLoading || Competitions.IsLoading) &&
				            Seasons.Selected != null && Leagues.Selected != null));

		// Replaces any earlier Loaded handler, so SetTeam runs once per load.
		_teamsLoadedSubscription?.Dispose();
		_teamsLoadedSubscription = Teams.Loaded.SafeSubscribe(_ => SetTeam());
	}

	/// <summary>
	/// True when logged in or when no league is selected; in the second case the loaders return
	/// empty lists without calling the provider.
	/// </summary>
	private bool ConditionToLoadForLeagueDependentCollection() =>
		_authenticationService.IsLoggedIn || Leagues.Selected == null;

	#endregion

	#region Configuration

	private void ConfigureModelToViewModelBinding()
	{
		// Each binding writes the selected item's id into the model unless a restore is running.
		this.WhenAnyValue(vm => vm.Leagues.Selected)
			.Where(v => !RestoringFromModel)
			.Subscribe(_ => Model.LeagueId = Leagues.Selected.GetIdOrDefault())
			.DisposeWith(this);

		this.WhenAnyValue(vm => vm.Seasons.Selected)
			.Where(v => !RestoringFromModel)
			.Subscribe(_ => Model.SeasonId = Seasons.Selected.GetIdOrDefault())
			.DisposeWith(this);

		this.WhenAnyValue(vm => vm.Competitions.Selected)
			.Where(v => !RestoringFromModel)
			.Subscribe(_ => Model.CompetitionId = Competitions.Selected.GetIdOrDefault())
			.DisposeWith(this);

		this.WhenAnyValue(vm => vm.Divisions.Selected)
			.Where(v => !RestoringFromModel)
			.Subscribe(_ => Model.DivisionId = Divisions.Selected.GetIdOrDefault())
			.DisposeWith(this);

		this.WhenAnyValue(vm => vm.Teams.Selected)
			.Where(v => !RestoringFromModel)
			.SafeSubscribe(
				t =>
				{
					// A team selection starts a model edit, if a team is selected, before the ids
					// are written. The team's division id is written as well, or Empty when the
					// team has no division.
					EnableDetectingModelChanges();

					Model.TeamId = Teams.Selected.GetIdOrDefault();
					Model.TeamDivisionId = Teams.Selected?.Division?.GetIdOrDefault() ?? EntityId.Empty;
				})
			.DisposeWith(this);

		this.WhenAnyValue(vm => vm.Defensive)
			.Where(v => !RestoringFromModel)
			.Subscribe(_ => Model.Defensive = Defensive)
			.DisposeWith(this);
	}

	private void EnableDetectingModelChanges()
	{
		if (Teams.Selected != null)
		{
			base.ModelBeginEdit();
		}
	}

	private void ConfigureViewModelToModelBinding()
	{
		Model
			.WholeModelUpdated
			.SafeSubscribeAsync(_ => RestoreFromModel())
			.DisposeWithModel(this);

		Model
			.ModelReset
			.SafeSubscribeAsync(_ => OnModelReset())
			.DisposeWithModel(this);
	}

	#endregion

	#region Model and collections interaction

	/// <summary>
	/// Sets the restore flag, clears the selections, loads leagues and waits until every dependent
	/// collection is ready. Each Loaded handler meanwhile selects the id the model holds. A watcher
	/// on collection errors throws InvalidOperationException, and the double await unwraps
	/// whichever task finishes first, so one failed collection fails the whole restore. Defensive
	/// is copied last.
	/// </summary>
	private async Task RestoreFromModel()
	{
		var cts = new CancellationTokenSource();
		Task? anyFilterUnableToLoadErrorTask = null;

		try
		{
			RestoringFromModel = true;

			ResetSelection();

			anyFilterUnableToLoadErrorTask = Task.WhenAny(
					Leagues.CollectionErroredAsync(),
					Seasons.CollectionErroredAsync(),
					Divisions.CollectionErroredAsync(),
					Competitions.CollectionErroredAsync(),
					Teams.CollectionErroredAsync())
				.ContinueWith(
					_ => throw new InvalidOperationException("Unable to populate filters during restore."),
					cts.Token);

			await await Task.WhenAny(
				Task.WhenAll(
					Leagues.Load(),
					Seasons.CollectionReadyAsync(),
					Divisions.CollectionReadyAsync(),
					Competitions.CollectionReadyAsync(),
					Teams.CollectionReadyAsync()),
				anyFilterUnableToLoadErrorTask);

			Defensive = Model.Defensive;
		}
		finally
		{
			// RestoringFromModel is reset even when the restore fails, before the awaited error
			// watcher rethrows its error, otherwise the model bindings would stay muted. The watcher
			// is cancelled, so a collection error that arrives after the restore ends cannot throw
			// from the continuation.
			RestoringFromModel = false;
			await (anyFilterUnableToLoadErrorTask?.SilentCancel(cts) ?? Task.CompletedTask);
		}
	}

	/// <summary>
	/// Forgets the remembered season and clears the selections. Leagues reload only when logged in
	/// with basketball access, and the dependent lists then follow through LoadWhen.
	/// </summary>
	private async Task OnModelReset()
	{
		LastNonEmptySeason = null;

		ResetSelection();

		if (_authenticationService.IsLoggedIn &&
		    _scopeService.HasAnyBasketballAccess())
		{
			await Leagues.Load();
		}
	}

	private async Task<IEnumerable<Division>> GetDivisionsWithAllItem(EntityId leagueId, CancellationToken cancelToken = default)
	{
		IEnumerable<Division> items =
			await _dataProvider.GetDivisionsWithRetry(leagueId, cancelToken);

		// Division.All is prepended here; the collection's ordering also puts it first.
		return items.Prepend(Division.All);
	}

	private async Task<IEnumerable<Competition>> GetCompetitionsWithAllItem(EntityId leagueId, CancellationToken cancelToken = default)
	{
		IEnumerable<Competition> items =
			(await _dataProvider.GetCompetitionsWithRetry(leagueId, cancelToken))
			.Prepend(Competition.All);

		// For NBA league ids, RegularPlusPlayoffs is added too; the final position comes from the
		// Competitions ordering, which puts All first and sorts the rest by name.
		if (leagueId.IsNbaId())
		{
			return items.Prepend(Competition.RegularPlusPlayoffs);
		}

		return items;
	}

	/// <summary>
	/// Returns an empty list without invoking apiCall when input is null.
	/// </summary>
	private Task<IEnumerable<TItem>> GetCollectionData<TItem, GInput>(GInput? input, Func<Task<IEnumerable<TItem>>> apiCall)
		where GInput : Entity
	{
		if (input == null)
		{
			return Task.FromResult(Enumerable.Empty<TItem>());
		}

		return apiCall.Invoke();
	}

	private void BroadcastTeamFilterChange()
	{
		// Carries the model together with the live selections and Defensive.
		var teamFilterArgs = new TeamFilterArgs(
			Model,
			Leagues.Selected,
			Seasons.Selected,
			Divisions.Selected,
			Competitions.Selected,
			Teams.Selected,
			Defensive);

		_appliedFilterStateProvider.ApplyTeamFilter.Send(teamFilterArgs);
	}

	/// <summary>
	/// Clears all five selections and Defensive; outside a restore, these changes also reach the
	/// model through the bindings.
	/// </summary>
	private void ResetSelection()
	{
		Leagues.Selected = default;
		Seasons.Selected = default;
		Divisions.Selected = default;
		Competitions.Selected = default;
		Teams.Selected = default;
		Defensive = false;
	}

	#endregion

	#region Common

	private static ILoadableCollectionEx<T> CreateLoadableCollection<T>()
	{
		// A selection the new items no longer hold is removed after each load.
		var loadableCollection = new LoadableCollectionEx<T>
		{
			PreserveSelectionType = PreserveSelectionType.SetAfterLoad
		};

		// Load failures reach the collections' exception streams, which InitializeErrorLogging
		// merges, instead of being thrown from Load.
		loadableCollection.ThrowExceptionsOnLoad = false;

		return loadableCollection;
	}
	
	private async Task LogRetrialExhaustionErrorAndNotify(Exception ex, string view, string typeName)
	{
		// Retry exhaustion is logged with its attempt count; other exceptions are logged with the
		// type name only.
		if (ex is AttemptsExhaustedException attemptsExhaustedException)
		{
			Log.Error(
				attemptsExhaustedException,
				"Errors occurred, while populating loadable collection of type {typeName}, number of retrials: {attemptsExhaustedException.AttemptsCount}",
				typeName,
				attemptsExhaustedException.AttemptsCount);
		}
		else
		{
			Log.Error(
				ex,
				"Errors occurred, while populating loadable collection of type {typeName}",
				typeName);
		}

		// A message box appears only outside a restore, while the filter is active, and when the
		// current view is one of the two named views.
		if (!RestoringFromModel &&
			IsActive &&
			(view == "Multigame" || view == "AdvancedTaggingMain"))
		{
			await _messageBoxService.ShowMessage("Error", $"Error occurred, while attempting to populate {typeName} filter.");
		}
	}

	#endregion

}
