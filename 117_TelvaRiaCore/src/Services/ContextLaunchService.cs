/*
 * Opens the advanced tagging or multigame component from a launch context and restores the data
 * filters that context describes. OpenModuleAndSetContext is the entry point: it routes by target
 * component, selects that component in the navigation bar and, for advanced tagging, may first
 * pick a reports set and a minimum possessions count. When a team Iid is given, team, games,
 * players, period and shot result selection states are built from data provider lookups and launch
 * parameters. They are then handed to the tools-and-filters view model while the tag reports state
 * provider flags a load in progress.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace TelvaRia.Core.Services;

public class ContextLaunchService: IContextLaunchService {
	/// <summary>
	/// Keys of the optional additional parameters read from the launch context.
	/// </summary>
	private const string VIEW_PARAM_NAME = "view";
	private const string GAME_PARAM_NAME = "game";
	private const string PLAYERS_PARAM_NAME = "players";
	private const string PERIODS_PARAM_NAME = "periods";
	private const string SHOT_RESULTS_PARAM_NAME = "shotResults";
	private const string MIN_POSSESSIONS_COUNT_PARAM_NAME = "minpossessionscount";
	
	private readonly IDataProvider _dataProvider;
	private readonly IGlobalProgressStateProvider _globalProgressStateProvider;
	private readonly INavigationBarViewModel _navigationBarViewModel;
	private readonly IToolsAndFiltersViewModel _toolsAndFiltersViewModel;
	private readonly IAdvancedTaggingMainViewModel _advancedTaggingMainViewModel;
	private readonly ITagReportsStateProvider _tagReportsStateProvider;
	private readonly IMessageBoxService _messageBoxService;
	private readonly IGlobalProgressStateHolder _globalProgressStateHolder;

	public ContextLaunchService(
		IDataProvider dataProvider,
		IGlobalProgressStateProvider globalProgressStateProvider,
		INavigationBarViewModel navigationBarViewModel,
		IToolsAndFiltersViewModel toolsAndFiltersViewModel,
		IAdvancedTaggingMainViewModel advancedTaggingMainViewModel,
		ITagReportsStateProvider tagReportsStateProvider,
		IMessageBoxService messageBoxService,
		IGlobalProgressStateHolder globalProgressStateHolder) {
		_dataProvider = dataProvider;
		_globalProgressStateProvider = globalProgressStateProvider;
		_navigationBarViewModel = navigationBarViewModel;
		_toolsAndFiltersViewModel = toolsAndFiltersViewModel;
		_advancedTaggingMainViewModel = advancedTaggingMainViewModel;
		_tagReportsStateProvider = tagReportsStateProvider;
		_messageBoxService = messageBoxService;
		_globalProgressStateHolder = globalProgressStateHolder;
	}

	public async Task OpenModuleAndSetContext(LaunchContext launchContext, System.Threading.CancellationToken cancellationToken = default) {
		// A request that arrives while a global progress state is active is dropped, not queued.
		if (_globalProgressStateHolder.IsInProgress) return;
		// Target components other than these two fall through and nothing happens.
		switch (launchContext.TargetComponent) {
			case AppComponent.AdvancedTagging:
				await OpenPclaAndSetContext(launchContext, cancellationToken);
				break;
			case AppComponent.Multigame:
				await OpenMultigameAndSetContext(launchContext, cancellationToken);
				break;
		}
	}

	private async Task OpenPclaAndSetContext(LaunchContext launchContext, System.Threading.CancellationToken cancellationToken) {
		// An unavailable component ends the launch silently, with no message and no change of
		// selection.
		if(!_navigationBarViewModel.AdvancedTaggingComponent.IsAvailable) return;
		ClearAppComponentsSelection();
		_navigationBarViewModel.AdvancedTaggingComponent.IsSelected = true;
		// The view is applied before the minimum possessions count because SetMinPossessionsCount
		// writes to whichever reports set is selected at that moment.
		if (launchContext.HasAdditionalParameter(VIEW_PARAM_NAME)) 
			await SetPclaReportsSet(launchContext.GetAdditionalParameter<string>(VIEW_PARAM_NAME));
		if (launchContext.HasAdditionalParameter(MIN_POSSESSIONS_COUNT_PARAM_NAME)) 
			SetMinPossessionsCount(launchContext.GetAdditionalParameter<uint?>(MIN_POSSESSIONS_COUNT_PARAM_NAME));
		// A TeamIid of 0 means the launch carries no filtering context, so the module only opens.
		if (launchContext.TeamIid != 0)
			await SetFilteringContext(launchContext, cancellationToken);
	}

	private async Task OpenMultigameAndSetContext(LaunchContext launchContext, System.Threading.CancellationToken cancellationToken) {
		if(!_navigationBarViewModel.MultigameComponent.IsAvailable) return;
		ClearAppComponentsSelection();
		_navigationBarViewModel.MultigameComponent.IsSelected = true;
		if (launchContext.TeamIid != 0)
			await SetFilteringContext(launchContext, cancellationToken);
	}

	private void ClearAppComponentsSelection() {
		_navigationBarViewModel.AdvancedTaggingComponent.IsSelected = false;
		_navigationBarViewModel.MultigameComponent.IsSelected = false;
	}

	private async Task SetPclaReportsSet(string? reportsSetKey) {
		// Keys are matched case-insensitively, so "Offense" selects a set keyed "offense".
		var reportsSet = _advancedTaggingMainViewModel.TagReports.ReportsSets.FirstOrDefault(s => string.Compare(s.Key, reportsSetKey, true) == 0);
		// A key with no matching set is reported as an access denial and leaves the current
		// selection unchanged.
		if (reportsSet == null) {
			await _messageBoxService.ShowMessage("Access denied", "User doesn't have access to requested part of the application.", MessageButtons.OK);
			return;
		}

		// The assignment is skipped when the set is already selected.
		if (_advancedTaggingMainViewModel.TagReports.SelectedReportsSet != reportsSet)
			_advancedTaggingMainViewModel.TagReports.SelectedReportsSet = reportsSet;
	}

	private void SetMinPossessionsCount(uint? minPossessionsCount) {
		// The null check on the count is what lets the nullable cast below succeed, since casting
		// a null uint? throws.
		if (_advancedTaggingMainViewModel.TagReports.SelectedReportsSet == null || minPossessionsCount == null) return;
		_advancedTaggingMainViewModel.TagReports.SelectedReportsSet.OfflineFilter.MinPossessionsCount = (int)minPossessionsCount;
	}

	private async Task SetFilteringContext(LaunchContext launchContext, System.Threading.CancellationToken cancellationToken) {
		// The progress indicator stays set until this method returns, covering every lookup and
		// the filter load; disposal clears it on failure as well.
		using var progress = _globalProgressStateProvider.IsRestoringReports.SetProgress("Loading...");
		// A null team state leaves the games, players and periods parts unset, since their
		// builders need the team.
		var teamSelectionState = await GetTeamSelectionState(launchContext, cancellationToken);
		// The lookups run one after another; only the shot results part ignores the team.
		var gamesSelectionState = teamSelectionState == null ? null : await GetGamesSelectionState(teamSelectionState, launchContext, cancellationToken);
		var playersSelectionState = teamSelectionState == null ? null : await GetPlayersSelectionState(teamSelectionState, launchContext, cancellationToken);
		var periodTimeSelectionState = teamSelectionState == null ? null : GetPeriodsTimeSelectionState(teamSelectionState, launchContext);
		// Shot results need no team, so they can be set even when the team lookup fails.
		var shotResultsSelectionState = GetShotResultsSelectionState(launchContext);
		// Any part left null stays unset in the restored filters.
		var selectionState = new DataFiltersSelectionState {
			Team = teamSelectionState,
			Games = gamesSelectionState,
			Players = playersSelectionState,
			PeriodTime = periodTimeSelectionState,
			ShotResults = shotResultsSelectionState
		};
		await ApplyFilters(selectionState);
	}

	private async Task ApplyFilters(DataFiltersSelectionState selectionState) {
		try {
			// Consumers see the load flag as true for the whole LoadFilters call.
			_tagReportsStateProvider.AppStateLoadInProgress.Send(true);
			await _toolsAndFiltersViewModel.LoadFilters(selectionState);
			var compositeFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
			// The flag is cleared before the composite filter is re-sent, so that filter is
			// published while the flag reads false; the finally block clears it again if
			// LoadFilters throws.
			_tagReportsStateProvider.AppStateLoadInProgress.Send(false);
			_tagReportsStateProvider.CompositeFilter.Send(compositeFilter);
		} finally {
			_tagReportsStateProvider.AppStateLoadInProgress.Send(false);
		}
	}
	
	private async Task<TeamFilterSelectionState?> GetTeamSelectionState(LaunchContext launchContext, System.Threading.CancellationToken cancellationToken = default) {
		var leagues = await _dataProvider.GetLeagues(cancellationToken);
		// Leagues, seasons and teams are all matched by Iid; the first match wins.
		var league = leagues.FirstOrDefault(l => l.Id.Iid == launchContext.LeagueIid);
		if (league == null) return null;
		// Seasons and teams both depend only on the league, so the two requests are started
		// together.
		var seasonsTask = _dataProvider.GetSeasons(league.Id, cancellationToken);
		var teamsTask = _dataProvider.GetTeams(league.Id, false, cancellationToken);
		await Task.WhenAll(seasonsTask, teamsTask);
		// Result does not block here because WhenAll has already completed both tasks.
		var season = seasonsTask.Result.FirstOrDefault(s => s.Id.Iid == launchContext.SeasonIid);
		var team = teamsTask.Result.FirstOrDefault(t => t.Id.Iid == launchContext.TeamIid);
		// A missing season or team drops the whole team part, which in turn suppresses games,
		// players and periods.
		if (season == null || team == null) return null;
		return new TeamFilterSelectionState {
			SeasonId = season.Id, LeagueId = league.Id, TeamId = team.Id, Defensive = launchContext.Defense
		};
	}
	
	private async Task<GamesFilterSelectionState?> GetGamesSelectionState(TeamFilterSelectionState teamSelection, LaunchContext launchContext, System.Threading.CancellationToken cancellationToken = default) {
		// Only one game Iid is accepted.
		var gameParam = launchContext.GetAdditionalParameter<uint?>(GAME_PARAM_NAME);
		if (gameParam == null) return null;
		// A null CompetitionId is passed as the default value of its type.
		var games = await _dataProvider.GetGames(teamSelection.SeasonId, teamSelection.TeamId, teamSelection.CompetitionId ?? default, cancellationToken);
		var selectedGamesIds = games.Where(g => g.Id.Iid == gameParam.Value).Select((Game g) => g.Id).ToArray();
		// Example: if game=42 is absent from the team's season games, no games filter is set.
		if (!selectedGamesIds.Any()) return null;
		return new GamesFilterSelectionState {
			Team = teamSelection.Clone(), GamesIds =  selectedGamesIds
		};
	}
	
	private async Task<PlayersBasedFilterSelectionState?> GetPlayersSelectionState(TeamFilterSelectionState teamSelection, LaunchContext launchContext, System.Threading.CancellationToken cancellationToken = default) {
		var playersParam = launchContext.GetAdditionalParameter<uint[]?>(PLAYERS_PARAM_NAME);
		if (playersParam == null) return null;
		// The Defensive flag is passed negated.
		var players = await _dataProvider.GetPlayersWithStats(teamSelection.LeagueId, teamSelection.SeasonId, teamSelection.CompetitionId ?? default, teamSelection.TeamId, !teamSelection.Defensive, cancellationToken);
		// Only requested Iids that exist among the team's players survive; players=[5,9] with only
		// player 5 present gives [5], in the data provider's order.
		var playersIids = players.Where(g => playersParam.Contains(g.Id.Iid)).Select(g => g.Id.Iid).ToArray();
		if (!playersIids.Any()) return null;
		return new PlayersBasedFilterSelectionState {
			Team = teamSelection.Clone(), SelectedPlayersIids = playersIids
		};
	}
	
	private PeriodTimeFilterSelectionState? GetPeriodsTimeSelectionState(TeamFilterSelectionState teamSelection, LaunchContext launchContext) {
		var param = launchContext.GetStringAdditionalParameter(PERIODS_PARAM_NAME);
		if (param == null) return null;
		// The periods parameter is a comma-separated list; entries that FromUrlString returns as
		// null are dropped, and when every entry is dropped no period filter is set.
		var periodDefinitions = param.Split(',').Select(s => PeriodTimeDefinitionState.FromUrlString(s)).Where(s => s != null).ToArray();
		if (!periodDefinitions.Any()) return null;
		return new PeriodTimeFilterSelectionState {
			PeriodTimeDefinitions = periodDefinitions, Team = teamSelection.Clone()
		};
	}

	private ShotResultsFilterSelectionState? GetShotResultsSelectionState(LaunchContext launchContext) {
		// Unlike the other parts, a present but empty array still produces a state, with no shot
		// results.
		var parameter = launchContext.GetAdditionalParameter<int[]?>(SHOT_RESULTS_PARAM_NAME);
		if (parameter == null) return null;
		return new ShotResultsFilterSelectionState {
			FiltrationShotResults = parameter.Select(r => (FiltrationShotResult)r).ToArray()
		};
	}
}
