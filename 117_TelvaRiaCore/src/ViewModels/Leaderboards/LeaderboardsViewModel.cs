/*
 * Drives a leaderboard screen that ranks the rows of one report line across teams or players.
 * OnNavigatedTo builds a sorted, filtered view over a reactive row list, checks that the filter
 * and expression are compatible, loads the filter panel, then sends RefreshData. Each RefreshData
 * signal, paired with the latest composite filter, runs LoadData. LoadData fetches reports with
 * progress messages, drops teams outside the selected conference or division, and refills the row
 * list. View changes rebuild the title and rank numbers, and clicks on a row open team or player
 * reports or the video editor.
 */
using Pelberia;
using Pelberia.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Leaderboards;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.Video;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.Common;
using LanvaLix.Basketball;
using ReportExpressionDescriptor = TelvaRia.Model.Reporting.ReportExpressionDescriptor;

namespace TelvaRia.Core.ViewModels.Leaderboards
{
	[CacheableViewModel(IsCached = false, AllowDispose = true)]
	public class LeaderboardsViewModel : RoutableViewModelBase,
										 INavigationTargetAsync<(ReportLineState, ICompositeFilter)>,
										 IFullScreenRoutableViewModel
	{
		private readonly IAppNavigationStateProvider _navigationStateProvider;
		private readonly ILeaderboardsStateProvider _leaderboardsStateProvider;
		private readonly IDataFiltersFactory _dataFiltersFactory;
		private readonly ILeaderboardReportProviderFactory _reportProviderFactory;
		private readonly ILeaderboardsExpressionsFactory _expressionsFactory;
		private readonly ITeamsCache _teamsCache;
		private readonly ILeaderboardsRowsViewModelFactory _rowsFactory;
		private readonly IDataCollectionViewBuilderFactory _collectionViewBuilderFactory;
		private readonly IPerformanceCounterFactory _performanceCounterFactory;
		private readonly IReportsLinkNavigator _linksNavigator;
		private readonly IVideoEditorNavigator _videoEditorNavigator;
		private readonly ILeaderboardsCommandFactory _commandFactory;
		private readonly IMessageBoxService _messageBoxService;

		/// <summary>
		/// The single backing list behind VisibleRows; loads clear and refill its contents, and the
		/// list itself is never replaced.
		/// </summary>
		private readonly ReactiveList<LeaderboardsRowViewModel> _reportRowsSource;

		/// <summary>
		/// Columns sorted ascending rather than descending when opened. They are also handed to the
		/// view as inversed columns, which flips how AssignOrderNumbers counts ranks for them.
		/// </summary>
		private readonly HashSet<TagReportsColumn> _inversedColumnsSet = new()
		{
			TagReportsColumn.Turnover,
			TagReportsColumn.TurnoverPercentage,
			TagReportsColumn.ShotMiss,
			TagReportsColumn.Shot2Miss,
			TagReportsColumn.Shot3Miss,
			TagReportsColumn.FtMiss,
			TagReportsColumn.Stolen,
			TagReportsColumn.Blocked,
			TagReportsColumn.Foul
		};

		/// <summary>
		/// Replaced on each navigation; the previous subscription is disposed first so only the
		/// current view drives title and numbering.
		/// </summary>
		private IDisposable _dataCollectionSubscription;
		private IDataCollectionViewWrapperCustomSorting _visibleRows = null;
		private IReadOnlyCollection<string> _orderedColumnKeys;

		/// <summary>
		/// Shared by every load, and cancelled by CancelLoad and CloseLeaderboards. LoadData swaps
		/// in a fresh source after a cancellation, because a cancelled source stays cancelled and
		/// would abort every later linked token at once.
		/// </summary>
		private CancellationTokenSource _loadCancellationSource = new CancellationTokenSource();

		/// <summary>
		/// Snapshot of the filter panel taken at the start of each LoadData; GoToLink,
		/// GetTeamsFilter and UpdateTitle read this snapshot, not the live panel. It stays null
		/// until the first load.
		/// </summary>
		private LeaderboardsFilterState _appliedFiltersState;
		private string _title;
		private IReportRow _reportRow;
		private ILeaderboardReportProvider _reportProvider;
		private bool _isPlayerColumnVisible;
		private string _dataMessage;
		private bool _canCancel;
		private bool _isAdditionalStatsVisible;

		public LeaderboardsViewModel(IAppNavigationStateProvider navigationStateProvider,
									 ILeaderboardsStateProvider leaderboardsStateProvider,
									 ITagReportsStateProvider tagReportsStateProvider,
									 IFiltersViewModelFactory filtersViewModelFactory,
									 IDataFiltersFactory dataFiltersFactory,
									 ILeaderboardReportProviderFactory reportProviderFactory,
									 ILeaderboardsExpressionsFactory expressionsFactory,
									 ITeamsCache teamsCache,
									 ILeaderboardsRowsViewModelFactory rowsFactory,
									 IDataCollectionViewBuilderFactory collectionViewBuilderFactory,
									 IPerformanceCounterFactory performanceCounterFactory,
									 IReportsLinkNavigator linksNavigator,
									 IVideoEditorNavigator videoEditorNavigator,
									 ILeaderboardsCommandFactory commandFactory,
									 IMessageBoxService messageBoxService)
		{
			_navigationStateProvider = navigationStateProvider;
			_leaderboardsStateProvider = leaderboardsStateProvider;

			_dataFiltersFactory = dataFiltersFactory;
			_reportProviderFactory = reportProviderFactory;
			_expressionsFactory = expressionsFactory;
			_teamsCache = teamsCache;
			_rowsFactory = rowsFactory;
			_collectionViewBuilderFactory = collectionViewBuilderFactory;
			_performanceCounterFactory = performanceCounterFactory;
			_linksNavigator = linksNavigator;
			_videoEditorNavigator = videoEditorNavigator;
			_commandFactory = commandFactory;
			_messageBoxService = messageBoxService;

			LeaderboardsFilterViewModel = filtersViewModelFactory.GetLeaderboardsFilterViewModel();

			_reportRowsSource = new ReactiveList<LeaderboardsRowViewModel>();

			CloseCommand = ReactiveCommand.Create(CloseLeaderboards);
			CancelLoadCommand = ReactiveCommand.Create(CancelLoad);
			// The command just echoes its parameter so the click can be paired with the latest
			// composite filter; WithLatestFrom drops clicks that arrive before that filter
			// observable has produced a value.
			var goToLinkCommand = ReactiveCommand.Create<ReportLineLinkCommandParameter<LeaderboardsRowViewModel>, ReportLineLinkCommandParameter<LeaderboardsRowViewModel>>(parameter => parameter);
			goToLinkCommand
				.WithLatestFrom(tagReportsStateProvider.CompositeFilter.AsObservable(this, true),
					(parameter, compositeFilter) => (parameter, compositeFilter))
				.SafeSubscribe(args => GoToLink(args.parameter, args.compositeFilter))
				.DisposeWith(this);
			GoToLinkCommand = goToLinkCommand;

			// A change to the minimum possessions count, its selected option or the display
			// selection refreshes the view so the filter predicate from GetCollectionView is
			// re-evaluated. The Where guard skips this before the first navigation has built the
			// view.
			this.WhenAnyValue(vm => vm.LeaderboardsFilterViewModel.MinPossessionsCount,
							  vm => vm.LeaderboardsFilterViewModel.MinPossessions.Selected,
							  (v1, v2) => Unit.Default)
				.CombineLatest(this.WhenAnyValue(vm => vm.LeaderboardsFilterViewModel.Display.Selected), (v1, v2) => Unit.Default)
				.Where(_ => VisibleRows != null)
				.SafeSubscribe(_ => VisibleRows.Refresh())
				.DisposeWith(this);

			// Every RefreshData signal starts LoadData with the most recent composite filter and
			// the token supplied by SubscribeAsync.
			leaderboardsStateProvider.RefreshData.AsObservable(this, false)
				.WithLatestFrom(tagReportsStateProvider.CompositeFilter.AsObservable(this, true), (_, f) => f)
				.SubscribeAsync(LoadData)
				.DisposeWith(this);

			LeaderboardsFilterViewModel.SaveToPdfRequested.SubscribeSequentialAsync(_ => SaveToPdf())
				.DisposeWith(this);
		}

		/// <summary>
		/// Disposes the filter panel and the shared cancellation source before the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			LeaderboardsFilterViewModel?.Dispose();
			_loadCancellationSource?.Dispose();
			base.Dispose(disposing);
		}

		public LeaderboardsFilterViewModel LeaderboardsFilterViewModel { get; }

		public ICommand CancelLoadCommand { get; }
		public ICommand CloseCommand { get; }
		public ICommand GoToLinkCommand { get; }

		public string Title
		{
			get => _title;
			private set => this.RaiseAndSetIfChanged(ref _title, value);
		}

		public bool IsPlayerColumnVisible
		{
			get => _isPlayerColumnVisible;
			private set => this.RaiseAndSetIfChanged(ref _isPlayerColumnVisible, value);
		}

		public IDataCollectionViewWrapperCustomSorting VisibleRows
		{
			get => _visibleRows;
			private set => this.RaiseAndSetIfChanged(ref _visibleRows, value);
		}

		public IReadOnlyCollection<string> OrderedColumnKeys
		{
			get => _orderedColumnKeys;
			set => this.RaiseAndSetIfChanged(ref _orderedColumnKeys, value);
		}

		public string DataMessage
		{
			get => _dataMessage;
			private set => this.RaiseAndSetIfChanged(ref _dataMessage, value);
		}

		public bool IsCancelAvailable
		{
			get => _canCancel;
			private set => this.RaiseAndSetIfChanged(ref _canCancel, value);
		}

		public bool IsAdditionalStatsVisible
		{
			get => _isAdditionalStatsVisible;
			private set => this.RaiseAndSetIfChanged(ref _isAdditionalStatsVisible, value);
		}

		/// <summary>
		/// Order matters here. The report provider and view are built from the navigated row, with
		/// its column as the initial sort. The filter panel is loaded before RefreshData is sent,
		/// so the GetState call in LoadData sees the loaded panel. If validation fails, no refresh
		/// is sent and no data loads.
		/// </summary>
		public async Task OnNavigatedTo((ReportLineState, ICompositeFilter) parameter)
		{
			var filters = parameter.Item2;
			_reportRow = parameter.Item1.ReportRow;
			_reportProvider = _reportProviderFactory.GetReportProvider(_reportRow);

			VisibleRows = GetCollectionView(_reportRowsSource, parameter.Item1.Column);

			_dataCollectionSubscription?.Dispose();
			// StartWithDefault runs OnCollectionChanged once right away, before any change event.
			// The Where guard matters because AssignOrderNumbers calls First() on the sort
			// descriptions and would throw on an unsorted view.
			_dataCollectionSubscription = VisibleRows.CollectionChanged
				.StartWithDefault()
				.Where(_ => VisibleRows.GetSortDescriptions().Any())
				.SafeSubscribe(_ => OnCollectionChanged());

			_dataCollectionSubscription.DisposeWith(this);

			if (!ValidateFiltersAndExpression(filters))
			{
				DataMessage = "Either filters or expression contains data that is not compatible with leaderboards.";
				return;
			}

			DataMessage = null;
			IsAdditionalStatsVisible = false;

			await LeaderboardsFilterViewModel.Load(parameter.Item1, filters);

			_leaderboardsStateProvider.RefreshData.Send();
		}

		private async Task LoadData(ICompositeFilter compositeFilter, CancellationToken token)
		{
			// Links the shared source with the caller's token so either CancelLoad or the caller
			// can abort the fetch; with CancellationToken.None only the shared source is linked.
			using var loadCancellationSource = token == CancellationToken.None
				? CancellationTokenSource.CreateLinkedTokenSource(_loadCancellationSource.Token)
				: CancellationTokenSource.CreateLinkedTokenSource(_loadCancellationSource.Token, token);

			try
			{
				_appliedFiltersState = LeaderboardsFilterViewModel.GetState();
				// With no team ids there is nothing to request, so rows are cleared and a message
				// is shown before the in-progress flag is raised; the finally block still sends
				// false unless the caller token was cancelled.
				if (!GetFilterTeamIds().Any())
				{
					DataMessage = "No data to display";
					_reportRowsSource.Clear();
					return;
				}

				DataMessage = null;
				_leaderboardsStateProvider.IsRefreshInProgress.Send(true);

				var statusSubject = new LoadingStatusSubject();
				IsCancelAvailable = true;
				// Clears IsCancelAvailable when the method leaves this scope, on success and when
				// an exception is thrown.
				using var cancelButtonDisposable = Disposable.Create(() => IsCancelAvailable = false);

				// The busy indicator starts empty, and the status subject then feeds it every
				// progress message, beginning at 0%.
				using (MakeBusy(string.Empty))
				using (statusSubject.SafeSubscribe(msg => ChangeBusyContent(msg)))
				{
					statusSubject.OnNext(GetProgressMessage(0));

					// The whole report request is timed by a counter built from the applied
					// filter. Progress callbacks from the provider are formatted and pushed into
					// the busy indicator.
					var reports = await GetPerformanceCounter().ExecuteAndMeasure(() => _reportProvider.LoadLeaderboardReports(_appliedFiltersState.ReportType,
																															   GetTeamsFilter(),
																															   compositeFilter,
																															   IsAdditionalStatsVisible,
																															   percentage =>
																															   {
																																   statusSubject.OnNext(GetProgressMessage(percentage));
																															   },
																															   loadCancellationSource.Token));
					await AddReportsRows(reports);

					// Runs after the rows are added so the player column appears together with
					// player data.
					UpdateLayout(_appliedFiltersState.ReportType);
				}
			}
			catch (TimeoutException ex)
			{
				await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load leaderboard data. Connection times out.");
				return;
			}
			catch (HttpRequestException httpRequestException)
			{
				await _messageBoxService.LogErrorAndNotify(httpRequestException, "An error occurred. Unable to load leaderboard data.");
			}
			catch (OperationCanceledException)
			{
				// Only a cancellation reaches here; the disposed source is replaced so the next
				// load gets a live token.
				_loadCancellationSource.Dispose();
				_loadCancellationSource = new CancellationTokenSource();
			}
			finally
			{
				// The in-progress flag is cleared only when the caller's token was not cancelled;
				// a load stopped through CancelLoad still clears it.
				if (!token.IsCancellationRequested)
				{
					_leaderboardsStateProvider.IsRefreshInProgress.Send(false);
				}
			}
		}

		/// <summary>
		/// Builds a counter keyed by the numeric ids of the filter teams, the applied report type
		/// and a selection state derived from the same team filter the request uses.
		/// </summary>
		private ILeaderboardPerformanceCounter GetPerformanceCounter()
		{
			var teamFilter = TeamFilterSelectionState.Create(GetTeamsFilter());
			return _performanceCounterFactory.GetLeaderboardCounter(GetFilterTeamIds().Select(i => i.Iid).ToArray(),
																	_appliedFiltersState.ReportType,
																	teamFilter);
		}

		/// <summary>
		/// The "0" format rounds to a whole number: 42.6 gives "Loading 43% ...".
		/// </summary>
		private string GetProgressMessage(double percentage)
		{
			return $"Loading {percentage:0}% ...";
		}

		/// <summary>
		/// Every team lookup is awaited before the list is cleared. The new rows are then added in
		/// one AddRange, so the old rows stay visible while the filtering runs.
		/// </summary>
		private async Task AddReportsRows(IReadOnlyCollection<CustomReport> sourceReports)
		{
			await EnsureTeamsCached(sourceReports);
			var filteredRows = new List<(CustomReport report, string teamFullName)>();

			foreach (var report in sourceReports)
			{
				var team = await _teamsCache.GetTeam(report.team);

				if (!IsInSelectedConference(team) || !IsInSelectedDivision(team))
				{
					continue;
				}

				filteredRows.Add((report, team.FullName));
			}

			_reportRowsSource.Clear();

			var reportsRows = filteredRows
				.Select(row => _rowsFactory.GetRowViewModel(row.report, row.teamFullName))
				.ToList();

			_reportRowsSource.AddRange(reportsRows);
		}

		/// <summary>
		/// Takes the distinct league values of the reports, through GroupBy keys, and asks the
		/// cache to prepare them before the per-report GetTeam lookups.
		/// </summary>
		private async Task EnsureTeamsCached(IReadOnlyCollection<CustomReport> sourceReports)
		{
			var teamIds = sourceReports
				.GroupBy(r => r.league)
				.Select(g => g.Key)
				.ToList();

			await _teamsCache.EnsureTeamsCached(teamIds);
		}

		/// <summary>
		/// An empty selection, or a team with no conference, passes the filter. The team is kept
		/// only when a conference is selected and its id matches.
		/// </summary>
		private bool IsInSelectedConference(Team team)
		{
			var selectedConferenceId = _appliedFiltersState.Conference;

			if (selectedConferenceId.IsEmpty || team.Conference == null)
				return true;

			return team.Conference.Id == selectedConferenceId.Id;
		}

		/// <summary>
		/// Same rule as IsInSelectedConference, applied to divisions.
		/// </summary>
		private bool IsInSelectedDivision(Team team)
		{
			var selectedDivisionId = _appliedFiltersState.Division;

			if (selectedDivisionId.IsEmpty || team.Division == null)
				return true;

			return team.Division.Id == selectedDivisionId.Id;
		}

		/// <summary>
		/// Numbers the visible rows from 1 in view order. The order is reversed first when the view
		/// is sorted descending on an inversed column, or ascending on a normal one. Example: a
		/// normal column shown ascending as 5, 8, 12 is reversed, so 12 gets rank 1 and 5 gets rank
		/// 3. Turnover shown ascending is not reversed, so the lowest value gets rank 1.
		/// </summary>
		private void AssignOrderNumbers()
		{
			var currentPossessionsOptions = LeaderboardsFilterViewModel.Display.Selected.Model;
			var rows = VisibleRows.Items.OfType<LeaderboardsRowViewModel>();

			rows = VisibleRows.GetSortDescriptions().First().Descending && VisibleRows.IsSortedByInversedColumn ||
				   !VisibleRows.GetSortDescriptions().First().Descending && !VisibleRows.IsSortedByInversedColumn
				   ? rows.Reverse()
				   : rows;

			var counter = rows.Select((row, i) => (row, no: i + 1));
			counter.DoNow(item => item.row.RowNumber = item.no);
		}


		/// <summary>
		/// Builds "expression &gt; plays &gt; sort column" followed by the rank scope. Because
		/// &amp;&amp; binds tighter than ||, the team wording is used when the applied report type
		/// is a team type, or when no state exists yet and the row's PlayerId is 0.
		/// </summary>
		private void UpdateTitle()
		{
			var builder = new StringBuilder((_reportRow.Expression).ToString());
			builder.AppendFormat(" > " + GetPlayString(_reportRow));
			builder.AppendFormat(" > " + GetSortColumnName());

			if (_appliedFiltersState?.ReportType.IsTeamType() == true ||
				_appliedFiltersState == null && _reportRow.PlayerId == 0)
			{
				builder.AppendFormat(" Rank for all teams");
			}
			else
			{
				builder.AppendFormat(" Rank for all players");
			}

			Title = builder.ToString();
		}

		/// <summary>
		/// Level 0 means all plays; otherwise each positive play id is turned into its API name and
		/// the names are joined with " &gt; ".
		/// </summary>
		private string GetPlayString(IReportRow reportRow)
		{
			if (reportRow.PlayTypeLevel == 0)
			{
				return "All";
			}

			var plays = reportRow.Plays
				.Where(play => play > 0)
				.Select(play => ((FiltrationPlayid)play).GetApiEnumName());

			return string.Join(" > ", plays);
		}

		/// <summary>
		/// Narrows the team filter to the single clicked team, paired with an empty-guid string,
		/// before building the expression descriptor used by the video editor.
		/// </summary>
		private ReportExpressionDescriptor GetMainExpression(uint teamId, ICompositeFilter compositeFilter, bool withAdditionalStats)
		{
			var reportType = _appliedFiltersState.ReportType;
			var currentLeagueIds = new[] { new EntityId(Guid.Empty.ToString(), teamId) };
			var teamFilter = GetTeamsFilter(currentLeagueIds);

			return _expressionsFactory.BuildMainExpressionDescriptor(_reportRow, reportType, compositeFilter, teamFilter, withAdditionalStats);
		}

		/// <summary>
		/// Defaults to every filter team, then copies season, league, division, competition and
		/// conference from the applied snapshot, which must already be set. Defensive follows the
		/// report type.
		/// </summary>
		private TeamFilter GetTeamsFilter(EntityId[] teamIds = null)
		{
			teamIds ??= GetFilterTeamIds().ToArray();
			var reportType = _appliedFiltersState.ReportType;
			var teamFilter = _dataFiltersFactory.GetDataFilter<TeamFilter>();

			teamFilter.SeasonId = _appliedFiltersState.Season;
			teamFilter.LeagueId = _appliedFiltersState.League;
			teamFilter.DivisionId = _appliedFiltersState.Division;
			teamFilter.CompetitionId = _appliedFiltersState.Competition;
			teamFilter.ConferenceId = _appliedFiltersState.Conference;
			teamFilter.SetTeamsIds(teamIds);
			teamFilter.Defensive = reportType.GetIsDefensive();

			return teamFilter;
		}

		/// <summary>
		/// No team selected, or Team.All, means every team in the filter panel except those with
		/// empty ids; otherwise the list holds only the selected team.
		/// </summary>
		private List<EntityId> GetFilterTeamIds()
		{
			var selectedTeamId = _appliedFiltersState.Team;

			if (selectedTeamId == null || selectedTeamId == Team.All)
			{
				return LeaderboardsFilterViewModel.Teams
					.Where(team => !team.Id.IsEmpty)
					.Select(team => team.Id)
					.ToList();
			}

			return new List<EntityId>
			{
				selectedTeamId.Id
			};
		}

		private void UpdateLayout(ReportType reportType)
		{
			// The player column is shown only for player offensive or defensive reports.
			IsPlayerColumnVisible = reportType == ReportType.PlayerOffensive || reportType == ReportType.PlayerDefensive;
		}

		/// <summary>
		/// Both the composite filter and the row's report expression must allow leaderboards.
		/// </summary>
		private bool ValidateFiltersAndExpression(ICompositeFilter compositeFilter)
		{
			var isFilterCompatible = !compositeFilter.LeaderboardsDisabled;
			var isExpressionCompatible = !_reportRow.Expression.ReportExpression.IsLeaderboardsDisabled();

			return isFilterCompatible && isExpressionCompatible;
		}

		/// <summary>
		/// Cancels any running load before navigating back.
		/// </summary>
		private void CloseLeaderboards()
		{
			_loadCancellationSource?.Cancel();
			_navigationStateProvider.GoBack.Send<LeaderboardsViewModel>();
		}

		private void CancelLoad()
		{
			_loadCancellationSource?.Cancel();
		}

		/// <summary>
		/// Team and Player columns open the matching report with the applied season, competition,
		/// offense flag and display. Any other column opens the video editor for that statistic.
		/// </summary>
		private void GoToLink(ReportLineLinkCommandParameter<LeaderboardsRowViewModel> param, ICompositeFilter compositeFilter)
		{
			var row = param.Row;
			uint teamId = row.Model.Team;
			uint playerId = row.Model.PlayerId;
			var season = _appliedFiltersState.Season.Iid;
			var competition = _appliedFiltersState.Competition.Iid;
			var isOffense = _appliedFiltersState.ReportType.GetIsOffensive();
			var display = _appliedFiltersState.Display;

			switch (param.Column)
			{
				case TagReportsColumn.Team:
					_linksNavigator.GoToTeamReport(season, competition, teamId, isOffense, display);
					break;
				case TagReportsColumn.Player:
					_linksNavigator.GoToPlayerReport(season, competition, playerId, isOffense, display);
					break;
				default:
					GoToVideoEditor(compositeFilter, teamId, playerId, param.Column);
					break;
			}
		}

		/// <summary>
		/// The PBPS check on the statistic decides two things: whether additional stats go into the
		/// expression, and which expression string is sent. The possession report id mixes the
		/// row's report id parts with the applied league, season and competition and the clicked
		/// team and player.
		/// </summary>
		private void GoToVideoEditor(ICompositeFilter compositeFilter, uint teamId, uint playerId, TagReportsColumn column)
		{
			var statistic = column.ToFiltrationStatistic();
			var isPbpsStatistic = statistic.IsPbpsStatistic();
			var expressionDescriptor = GetMainExpression(teamId, compositeFilter, isPbpsStatistic);
			var reportId = _reportRow.ReportId;

			var pbpsReportId = new TelvaRia.Model.Reporting.PossessionReportId(reportId.Idd,
													  _appliedFiltersState.League.Iid,
													  _appliedFiltersState.Season.Iid,
													  _appliedFiltersState.Competition.Iid,
													  teamId,
													  reportId.Gameid,
													  playerId,
													  reportId.Plays0,
													  reportId.Plays1,
													  reportId.Plays2,
													  reportId.Plays3,
													  reportId.Plays4,
													  reportId.Period,
													  reportId.Shot,
													  reportId.JumperDistance);

			var expressionString = isPbpsStatistic
				? expressionDescriptor.PbpsExpressionString
				: expressionDescriptor.EventsExpressionString;

			_videoEditorNavigator.GoToVideoEditor(expressionString, pbpsReportId, statistic);
		}

		/// <summary>
		/// Raises the in-progress flag and resets it in finally, even if the export fails. The
		/// export takes the visible rows in their current sorted and filtered order, plus the
		/// column order and title.
		/// </summary>
		private async Task SaveToPdf()
		{
			try
			{
				_leaderboardsStateProvider.IsRefreshInProgress.Send(true);

				using (MakeBusy("Saving leaderboards to Pdf..."))
				{
					await _commandFactory
						.CreateSaveToPdfCommand()
						.Execute(new SaveToPdfCommandArgs
						{
							LeaderboardRows = VisibleRows.Items.OfType<LeaderboardsRowViewModel>().ToArray(),
							OrderedColumnKeys = OrderedColumnKeys,
							Title = Title,
							LeaderboardsFilterViewModel = LeaderboardsFilterViewModel,
						});
				}
			}
			finally
			{
				_leaderboardsStateProvider.IsRefreshInProgress.Send(false);
			}
		}

		/// <summary>
		/// Sorts on the column's total property, descending unless the column is inversed, with an
		/// empty name when none maps. Rows are kept when their possessions, for the selected
		/// minimum-possessions option, reach the minimum count.
		/// </summary>
		private IDataCollectionViewWrapperCustomSorting GetCollectionView(IEnumerable<LeaderboardsRowViewModel> rows,
																		  TagReportsColumn sortColumn)
		{
			var sortingColumn = sortColumn.ToLeaderboardPropertyName(total: true);
			var desc = !_inversedColumnsSet.Contains(sortColumn);
			var inversedColumns = _inversedColumnsSet.Select(c => c.ToLeaderboardBasePropertyName());

			return _collectionViewBuilderFactory
				.GetBuilder()
				.WithSorting(sortingColumn ?? "", desc)
				.WithFilter<LeaderboardsRowViewModel>(row => row.Possessions.GetValue(LeaderboardsFilterViewModel.MinPossessions.Selected
																								.Model) >= LeaderboardsFilterViewModel
								   .MinPossessionsCount)
				.BuildWrappedWithCustomSortingForLeaderboards(rows, inversedColumns);
		}

		/// <summary>
		/// The title is built before numbering; both read the view's current sort.
		/// </summary>
		private void OnCollectionChanged()
		{
			UpdateTitle();
			AssignOrderNumbers();
		}

		/// <summary>
		/// Maps the first sort description back to its column name, giving "-" when there is no
		/// sort or the lookup yields null.
		/// </summary>
		private string GetSortColumnName()
		{
			var currentSort = VisibleRows.GetSortDescriptions().FirstOrDefault();
			var column = currentSort?.PropertyPath.FromLeaderboardPropertyToEnum();

			return column?.GetName() ?? "-";
		}
	}
}
