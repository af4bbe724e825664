/*
 * Drives a cascading picker for choosing a single game: a data source, then a league, a season and
 * a team, plus a month, decide which games are fetched, and the fetched games yield the opponent
 * list and the displayed game rows. Each LoadableCollectionEx reloads when the selection above it
 * changes, and SelectedChanged handlers clear the selections below it. The static LastState
 * remembers the source, league, season, team, month and game across instances, so each Loaded
 * event puts the remembered choice back once its list arrives. A refresh or a change of source
 * clears everything while _isDatasourceChanging is set, so the clearing handlers keep the
 * remembered values.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Equality;
using Pelberia.Controls;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI.SourceGenerators;
using ReactiveUI;
using Humanizer;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Baseball.Configuration;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games
{
    public sealed partial class ChooseGameViewModel : AsyncViewModelBase
    {
        private readonly IDataService _dataProvider;
        private readonly ISingleGameTelemetry _singleGameTelemetry;
        private readonly LoadableCollection<Game> _games;
        private readonly ILocalizationService _localizationService;
        private readonly IConfigurationProvider _configurationProvider;
        private readonly ReactiveCommand<Unit> _refreshCommand;
        /// <summary>
        /// Holds the source that was selected before the latest source change. The cascade handlers
        /// compare it with the current source to tell a restore after a switch from a change the
        /// user made.
        /// </summary>
        private DataSourceType _lastSelectedDatasource = DataSourceType.Schedule;
        private bool _isDataLoading;
        /// <summary>
        /// While true, the league, season, team and default-month handlers return at once, so a
        /// bulk clear does not wipe LastState or move the month.
        /// </summary>
        private bool _isDatasourceChanging;
        /// <summary>
        /// This value is part of the Leagues selector tuple, so raising it gives a refresh a key
        /// that differs from the one used for the previous league load.
        /// </summary>
        private int _loadLeagueTokenId;
        private readonly ObservableAsPropertyHelper<string> _selectedMonthName;
        private readonly ObservableAsPropertyHelper<bool> _loadingGames;

        public struct ChooseGameChangeLastState
        {
            public DataSourceType DataSourceType { get; set; }
            public string Season { get; set; }
            public string League { get; set; }
            public string Team { get; set; }
            public string Opponent { get; set; }

            public int Month { get; set; }
            public ChooseGameGameViewModel SelectedGame { get; set; }
            public System.Collections.Generic.List<Game> ExcludedGamesList { get; set; }
        }

        /// <summary>
        /// Static and shared by every instance, so choices outlive the view. Because it is a field
        /// and not a property, assignments such as LastState.Season = null change the shared value
        /// in place. A Month of -1 means no month has been saved yet.
        /// </summary>
        public static ChooseGameChangeLastState LastState = new()
        {
            DataSourceType = DataSourceType.Schedule,
            Month = -1,
            ExcludedGamesList = new System.Collections.Generic.List<Game>()
        };

        // Default month preselection by league id.
        private static readonly System.Collections.Generic.Dictionary<string, int> DefaultLeagueMonths = new()
        {
            { "573d688d080cc2cbe8aecba2", 11 },
            { "581ce39b8e614e21fcc68fdc", 10 },
            { "5834a73335be47a927637a89", 9 },
            { "58248a3d35be47a927412839", 6 }
        };

        [Reactive]
        public partial DataSourceType SelectedDataSourceType { get; set; }

        /// <summary>
        /// Builds the same empty collections as the public constructor, but sets no services,
        /// loaders or subscriptions.
        /// </summary>
        private ChooseGameViewModel()
        {
            _games = new LoadableCollection<Game>(false);
            _lastSelectedDatasource = DataSourceType.Schedule;
            Sources = new LoadableCollectionEx<NamedModel<DataSourceType>>();
            Leagues = new LoadableCollectionEx<League>()
            {
                PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
            };
            Seasons = new LoadableCollectionEx<Season>()
            {
                PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
            };
            Teams = new LoadableCollectionEx<Team>()
            {
                PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
            };
            Opponents = new LoadableCollectionEx<Team>();
            Games = new LoadableCollectionEx<ChooseGameGameViewModel>()
            {
                ChangeTrackingEnabled = true
            };
            _selectedMonth = DateTime.UtcNow.Month;
            SelectedDataSourceType = DataSourceType.Schedule;
        }

        public ChooseGameViewModel(
            IDataService dataProvider,
            ILocalizationService localizationService,
            IGameStateProvider stateProvider,
            IConfigurationProvider configurationProvider,
            IApplicationStateProvider appState,
            ISingleGameTelemetry singleGameTelemetry)
        {
            _games = new LoadableCollection<Game>(false);
            _lastSelectedDatasource = DataSourceType.Schedule;
            Sources = new LoadableCollectionEx<NamedModel<DataSourceType>>();
            Leagues = new LoadableCollectionEx<League>()
            {
                PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
            };
            Seasons = new LoadableCollectionEx<Season>()
            {
                PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
            };
            Teams = new LoadableCollectionEx<Team>()
            {
                PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
            };
            Opponents = new LoadableCollectionEx<Team>();
            Games = new LoadableCollectionEx<ChooseGameGameViewModel>()
            {
                ChangeTrackingEnabled = true
            };
            // The month starts as the current UTC month. InitDefaultMonthSelection or LastState
            // may replace it later.
            var now = DateTime.UtcNow;
            _selectedMonth = now.Month;
            SelectedDataSourceType = DataSourceType.Schedule;

            ArgumentNullException.ThrowIfNull(stateProvider);
            ArgumentNullException.ThrowIfNull(appState);
            ArgumentNullException.ThrowIfNull(dataProvider);
            ArgumentNullException.ThrowIfNull(localizationService);
            ArgumentNullException.ThrowIfNull(configurationProvider);
            ArgumentNullException.ThrowIfNull(singleGameTelemetry);

            _dataProvider = dataProvider;
            _localizationService = localizationService;
            _configurationProvider = configurationProvider;
            _singleGameTelemetry = singleGameTelemetry;

            // Tracks the signed-in user, starting with the current one. The Sources loader reads
            // CurrentUser to decide whether the Shared source is offered.
            appState.Changed
                .Select(x => x.New.User)
                .StartWith(appState.Current.User)
                .DistinctUntilChanged()
                .ObserveOnUI()
                .Subscribe(user => CurrentUser = user)
                .DisposeWith(this);
            _refreshCommand = ReactiveCommandFactory.CreateAsyncTask(async () =>
            {
                _loadLeagueTokenId++;
                // As on a source switch, the flag keeps the cascade from dropping the remembered
                // season and team, which the reload restores under the league.
                _isDatasourceChanging = true;
                // This also resets the month to the current month. Selections are then rebuilt
                // from LastState by the league restore below and by the Loaded handlers further
                // down the chain.
                ClearSelections();
                _isDatasourceChanging = false;

                var loadContext = Leagues;
                await loadContext.Load();

                UpdateSelectedLeague();
            });

            // Collects games reported as excluded into the shared list.
            // LoadChooseGameGameCollection leaves them out of the rows. Games with an empty id are
            // ignored, and a game is added only once.
            stateProvider.ExcludedGame.ListenIncludeLatest(this, exceptedGame =>
            {
                if (exceptedGame is not null)
                {
                    if (!exceptedGame.Id.IsEmpty && LastState.ExcludedGamesList != null && !LastState.ExcludedGamesList.Contains(exceptedGame))
                    {
                        LastState.ExcludedGamesList.Add(exceptedGame);
                    }
                }
            });

            // Teams and Schedule are always offered. Shared is offered only when the current user
            // has shared access, and the order follows EnumHelper.GetValues.
            Sources.InitLoad(async a =>
            {
                var sources = EnumHelper.GetValues<DataSourceType>()
                    .Where(dst => dst is DataSourceType.Teams or DataSourceType.Schedule
                        || dst == DataSourceType.Shared && CurrentUser.HasSharedAccess())
                    .Select(dst => new NamedModel<DataSourceType>(dst, localizationService.Localize(dst)));

                return await Task.FromResult(sources);
            });
            // Captured by the source handler below. Because it starts at the remembered source, a
            // first selection that matches it does not count as a switch.
            var currentlySelectedDatasource = LastState.DataSourceType;

            Leagues.InitLoad(
                LoadLeagues,
                () => Sources.HasSelection,
                v => v.OrderBy(l => l.Name),
                selector: () => (Sources.Selected, _loadLeagueTokenId));
            Seasons.InitLoad(
                LoadSeasons,
                canLoad: null,
                v => v.OrderByDescending(s => s.Year),
                selector: () => (Sources.Selected, Leagues.Selected));
            Teams.InitLoad(
                LoadTeams,
                canLoad: null,
                v => v.OrderBy(t => t.Name),
                selector: () => (Sources.Selected, Seasons.Selected));

            // Fetches the raw games for the chosen source, season, team and month. If any of the
            // four selections is missing it returns an empty list, so it never calls the data
            // service with a null.
            _games.InitLoad(
                token =>
                {
                    if (Sources.Selected is null || Leagues.Selected is null || Seasons.Selected is null
                        || Teams.Selected is null)
                    {
                        return Task.FromResult(Enumerable.Empty<Game>());
                    }

                    return _dataProvider.Games.SearchGames(Sources.Selected.Model, Seasons.Selected, Teams.Selected, SelectedMonth, token);
                },
                canLoad: () => Leagues.HasSelection && Seasons.HasSelection && Teams.HasSelection,
                selector: () => Tuple.Create(Sources.Selected, Leagues.Selected, Seasons.Selected, Teams.Selected));

            // Opponents come from the fetched games, so this list reloads whenever _games changes.
            // The canLoad check makes sure LoadOpponents can read Teams.Selected.Id.
            Opponents.InitLoad(
                async (_) => await LoadOpponents(),
                canLoad: () => Teams.Selected != null,
                transformFunc: teams => teams.OrderBy(team => team.Name));

            Games.InitLoad(
                (_) => LoadChooseGameGameCollection());

            Sources.SelectedChanged.Subscribe(a =>
            {
                var lastSelectedDatasource = currentlySelectedDatasource;
                _lastSelectedDatasource = currentlySelectedDatasource;
                // The cast and the telemetry call run before the clear, and SaveLastState runs
                // before ClearSelections. This way the choices made under the previous source are
                // stored before they are nulled.
                currentlySelectedDatasource = (DataSourceType)a;
                SelectedDataSourceType = currentlySelectedDatasource;

                // Only a switch from another source keeps the choices made under it; the first
                // selection, when the view opens on the remembered source, leaves them to be restored.
                if (lastSelectedDatasource != currentlySelectedDatasource)
                {
                    GameTelemetryHelper.TrackDataSourceChanged(_singleGameTelemetry, "SingleGame", currentlySelectedDatasource);
                    SaveLastState();
                }

                _isDatasourceChanging = true;

                ClearSelections();

                _isDatasourceChanging = false;
            });
            Leagues.SelectedChanged.Subscribe(a =>
            {
                if (_isDatasourceChanging)
                {
                    return;
                }
                // A league change clears the season, and also forgets the remembered season when
                // one was selected. Right after a source switch, _lastSelectedDatasource differs
                // from the current source, so the handler returns early and leaves the season in
                // place for the restore.
                if (Seasons.Selected != null)
                {
                    if (_lastSelectedDatasource != Sources.Selected.Model)
                    {
                        return;
                    }

                    LastState.Season = null;
                }
                Seasons.Selected = null;
            });
            Seasons.SelectedChanged.Subscribe(a =>
            {
                if (_isDatasourceChanging)
                {
                    return;
                }
                // Follows the same rule one level down: a season change clears the team, unless
                // the current source differs from the one before the last switch.
                if (Teams.Selected != null)
                {
                    if (_lastSelectedDatasource != Sources.Selected.Model)
                    {
                        return;
                    }

                    LastState.Team = null;
                }
                Teams.Selected = null;
            });
            Teams.SelectedChanged.Subscribe(a =>
            {
                if (_isDatasourceChanging)
                {
                    return;
                }
                if (Opponents.Selected != null)
                {
                    LastState.Opponent = null;
                }
                Opponents.Selected = null;
            });

            Leagues.LoadWhen(Sources.SelectedChanged);
            Seasons.LoadWhen(Leagues.SelectedChanged);
            // CombineLatest emits only after both seasons and leagues have emitted at least once.
            // After that, a change to either one reloads the teams.
            Teams.LoadWhen(Observable.CombineLatest<object>(
                                Seasons.SelectedChanged,
                                Leagues.SelectedChanged));
            // WhenAnyValue emits the current month immediately, so games first load once a team
            // change and a source change have both arrived. After that, any change of month, team
            // or source reloads them. Team changes are throttled so that rapid changes collapse
            // into fewer searches.
            _games.LoadWhen(Observable.CombineLatest<object>(
                                this.WhenAnyValue<ChooseGameViewModel, object>(model => model.SelectedMonth),
                                Teams.SelectedChanged.ThrottleOnUISmall(),
                                Sources.SelectedChanged));
            Opponents.LoadWhen(_games.Changed);

            // The rows depend on both the raw games and the opponent filter, so either one
            // rebuilds them.
            Games.LoadWhen(Observable.Merge<object>(_games.Changed, Opponents.SelectedChanged));

            // Month
            _selectedMonthName = this.WhenAnyValue(vm => vm.SelectedMonth)
                .Select(month => _localizationService.GetMonthName(month))
                .ToProperty(this, model => model.SelectedMonthName);

            // Monitor changes to Games SelectedItem and notify the IGameStateProvider
            this.WhenAnyValue(v => v.Games.Selected)
                .Where(v => v != null)
                .ObserveOnUI()
                .Subscribe(selectedGame =>
                {
                    // Games are announced only when the selection differs from the remembered game
                    // or source. Re-selecting the restored game when the view reopens therefore
                    // sends no state change and no telemetry.
                    if (LastState.SelectedGame is null
                        || Games.Selected?.Model.Id != LastState.SelectedGame?.Model.Id
                        || LastState.DataSourceType != Sources.Selected.Model)
                    {
                        // Any source for which IsTeamDataSource is true is reported to the state
                        // provider as Teams. Other sources are passed as they are.
                        var state = Sources.Selected.Model.IsTeamDataSource()
                            ? DataSourceType.Teams
                            : Sources.Selected.Model;
                        stateProvider.SelectedGame.Send(selectedGame.Model, state);
                        stateProvider.UserSelectedGame.Send(Teams.Selected, selectedGame.Opponent, selectedGame.Model);

                        this.LogInformation(
                            LogAreaBaseballClient.Single,
                            "User selected game, TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameId}",
                            new object[]
                            {
                                Teams?.Selected?.Id.Id,
                                Opponents?.Selected?.Id.Id,
                                Games?.Selected?.Model?.Id.Id
                            });

                        _singleGameTelemetry.TrackGameSelected(new SingleGameSelectionTelemetryContext
                        {
                            DataSourceType = Sources.Selected.Model,
                            League = Leagues.Selected,
                            Season = Seasons.Selected,
                            SelectedTeam = Teams.Selected,
                            OpponentTeam = selectedGame.Opponent,
                            Game = selectedGame.Model,
                            CurrentUser = CurrentUser
                        });
                    }
                    // The remembered game and source are updated on every non-null selection,
                    // whether or not it was announced.
                    LastState.SelectedGame = Games?.Selected;
                    LastState.DataSourceType = Sources.Selected.Model;
                });

            this.WhenAnyValue(model => model.Teams.Selected)
                .Subscribe(_ => Opponents.Selected = null);

            _loadingGames = _games.WhenAnyValue(g => g.IsLoading)
                .ToProperty(this, model => model.LoadingGames);

            // After every rebuild of the rows, the current choices are saved and then the
            // remembered game is selected again if it is still in the list.
            Games.Loaded.Subscribe(_ =>
            {
                SaveLastState();
                UpdateSelectedGame();
            });
            Seasons.Loaded.Subscribe(_ => UpdateSelectedSeason());
            Leagues.Loaded.Subscribe(_ => UpdateSelectedLeague());
            // The remembered month is applied before the remembered team.
            Teams.Loaded.Subscribe(_ =>
            {
                UpdateSelectedMonth();
                UpdateSelectedTeam();
            });

            InitDefaultMonthSelection();

            // Skip(1) drops the value each IsLoading emits when subscribed, so the flag is first
            // recalculated on a real loading change.
            Observable.Merge(new[]
                {
                    Leagues.WhenAnyValue(vm => vm.IsLoading).Skip(1),
                    Seasons.WhenAnyValue(vm => vm.IsLoading).Skip(1),
                    Teams.WhenAnyValue(vm => vm.IsLoading).Skip(1)
                })
                .Subscribe(_ => SetDataLoadingFlag());
        }

        /// <summary>
        /// Switches the selected month to the league's default month when the league changes,
        /// as long as the month still holds the current month or the previous league's default.
        /// </summary>
        private void InitDefaultMonthSelection()
        {
            var prevLeague = Leagues.Selected;

            // Creating subscriptions
            Leagues.SelectedChanged.Subscribe(l =>
            {
                if (_isDatasourceChanging) { return; }

                bool isCurrentMonth = this.SelectedMonth == DateTime.UtcNow.Month;
                if (!isCurrentMonth && prevLeague is not null)
                {
                    if (DefaultLeagueMonths.TryGetValue(prevLeague.Id.Id, out var monthValue))
                    {
                        isCurrentMonth = this.SelectedMonth == monthValue;
                    }
                }

                if (isCurrentMonth && l is not null)
                {
                    if (DefaultLeagueMonths.TryGetValue(l.Id.Id, out var monthValue))
                    {
                        this.SelectedMonth = monthValue;
                    }
                }

                prevLeague = l;
            });
        }

        /// <summary>
        /// Clears from the top of the cascade down and resets the month to the current UTC month.
        /// Callers set _isDatasourceChanging around the call so that LastState is not cleared.
        /// </summary>
        private void ClearSelections()
        {
            Leagues.Selected = null;
            Seasons.Selected = null;
            Teams.Selected = null;
            Games.Selected = null;
            Opponents.Selected = null;
            SelectedMonth = DateTime.UtcNow.Month;
        }

        /// <summary>
        /// Sources must finish loading first, because UpdateSelectedSource picks from the loaded
        /// list. Each later update restores the remembered choice into whatever its collection
        /// already holds; lists that are still loading are restored by their Loaded handlers.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellation = default)
        {
            await Sources.Load(cancellation);
            UpdateSelectedSource();
            UpdateSelectedLeague();
            UpdateSelectedSeason();
            UpdateSelectedTeam();
            UpdateSelectedMonth();
            UpdateSelectedGame();
        }

        public User CurrentUser { get; private set; }

        public LoadableCollectionEx<NamedModel<DataSourceType>> Sources { get; }
        public ILoadableCollectionEx<League> Leagues { get; }
        public ILoadableCollectionEx<Season> Seasons { get; }
        public ILoadableCollectionEx<Team> Teams { get; }
        public ILoadableCollectionEx<Team> Opponents { get; }
        public ILoadableCollectionEx<ChooseGameGameViewModel> Games { get; }
        public string SelectedMonthName => _selectedMonthName.Value;
        public bool LoadingGames => _loadingGames.Value;

        public ICommand RefreshCommand => _refreshCommand;

        public bool IsDataLoading
        {
            get => _isDataLoading;
            set => this.RaiseAndSetIfChanged(ref _isDataLoading, value);
        }
        private int _selectedMonth;
        public int SelectedMonth
        {
            get => _selectedMonth;
            set => this.RaiseAndSetIfChanged(ref _selectedMonth, value);
        }

        /// <summary>
        /// Builds the rows from the raw games. With no games or no team, it returns an empty list.
        /// </summary>
        private Task<IEnumerable<ChooseGameGameViewModel>> LoadChooseGameGameCollection()
        {
            if (_games == null || _games.IsEmpty)
            {
                return Task.FromResult(Enumerable.Empty<ChooseGameGameViewModel>());
            }

            IEnumerable<Game> games = _games;

            var selectedTeam = Teams.Selected;
            if (selectedTeam == null)
            {
                return Task.FromResult(Enumerable.Empty<ChooseGameGameViewModel>());
            }
            var selectedOpponent = Opponents.Selected;

            // Keeps games in which the opponent plays the other side. Example, with team T and
            // opponent O: T at home against O is kept; O at home against T fails the first test
            // and passes the home-is-O test; X at home against T is dropped.
            if (selectedOpponent != null)
            {
                games = games.Where(g => (g.HomeTeam.Team.Id == selectedTeam.Id
                    ? g.AwayTeam.Team.Id == selectedOpponent.Id
                    : g.HomeTeam.Team.Id == selectedOpponent.Id));
            }

            // Newest first. Within the same date, the higher DoubleHeader value comes first.
            var orderedGames = games
                .OrderByDescending(g => g.Date)
                .ThenByDescending(t => (int)t.DoubleHeader);

            IEnumerable<Game> excludedGames = LastState.ExcludedGamesList;

            // Excluded games are removed with Except, which relies on Game's equality. ToArray
            // creates each row view model once per load.
            IEnumerable<ChooseGameGameViewModel> exportedCombo = orderedGames
                .Except(excludedGames ?? Enumerable.Empty<Game>())
                .Select(game => new ChooseGameGameViewModel(Sources.Selected.Model, _localizationService, selectedTeam, game))
                .ToArray();

            return Task.FromResult(exportedCombo.AsEnumerable());
        }

        private Task<IEnumerable<League>> LoadLeagues(CancellationToken cancellationToken = default)
        {
            // For team-type sources, leagues come from the user's teams, and the Shared source is
            // marked by the Shared flag. Other sources use the scoped leagues for the configured
            // sport.
            return Sources.Selected.Model.IsTeamDataSource()
                ? _dataProvider.Sport.GetLeaguesForUserTeam(_configurationProvider.IsBaseball, Sources.Selected.Model == DataSourceType.Shared,
                    true, cancellationToken)
                : _dataProvider.Sport.GetScopedLeagues(_configurationProvider.IsBaseball, cancellationToken);
        }

        private Task<IEnumerable<Season>> LoadSeasons(CancellationToken cancellationToken)
        {
            if (!Leagues.HasSelection)
            {
                return Task.FromResult(Enumerable.Empty<Season>());
            }

            return Sources.Selected.Model.IsTeamDataSource()
                ? _dataProvider.Sport.GetSeasonsForUserTeam(Leagues.Selected.Id,
                    Sources.Selected.Model == DataSourceType.Shared, cancellationToken)
                : _dataProvider.Sport.GetScopedSeasons(Leagues.Selected.Id, cancellationToken);
        }

        private Task<IEnumerable<Team>> LoadTeams(CancellationToken cancellationToken)
        {
            if (!Seasons.HasSelection)
            {
                return Task.FromResult(Enumerable.Empty<Team>());
            }

            // Purge any historic team selection
            Teams.Selected = null;

            return Sources.Selected.Model.IsTeamDataSource()
                ? _dataProvider.Sport.GetTeamsBySeasonForUserTeam(Seasons.Selected.Id,
                    Sources.Selected.Model == DataSourceType.Shared, cancellationToken)
                : _dataProvider.Sport.GetScopedTeamsBySeason(_configurationProvider.IsBaseball, Seasons.Selected.Id, cancellationToken);
        }

        private Task<IEnumerable<Team>> LoadOpponents()
        {
            // Takes every team that appears in the fetched games, removes duplicates by Id, and
            // drops the selected team, so that only opponents are left.
            return Task.FromResult(_games
                .SelectMany(g => g.Teams)
                .Select(t => t.Team)
                .Distinct(new FuncEqualityComparer<Team>((t1, t2) => t1.Id == t2.Id, t => t.Id.GetHashCode()))
                .Where(t => t.Id != Teams.Selected.Id)
                .ToArray()
                .AsEnumerable());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Pending loads are cancelled before the collections are cleared, so a load that
                // finishes late does not refill them.
                Leagues?.CancelLoad();
                Seasons?.CancelLoad();
                Teams?.CancelLoad();
                _games?.CancelLoad();
                Opponents.CancelLoad();
                _games?.Clear();
                (Games as LoadableCollectionEx<ChooseGameGameViewModel>)?.Clear();
            }

            base.Dispose(disposing);
        }

        private void UpdateSelectedSource()
        {
            // Uses the remembered source when it is offered, and otherwise the first source.
            Sources.Selected = Sources.FirstOrDefault(s => s.Model == LastState.DataSourceType) ?? Sources.First();
        }

        private void UpdateSelectedSeason()
        {
            // LastState.Season is converted to EntityId. If no loaded season matches, the
            // selection becomes null. The league and team updates below work the same way.
            Seasons.Selected = Seasons.FirstOrDefault(s => s.Id == (EntityId)LastState.Season);
        }

        private void UpdateSelectedLeague()
        {
            Leagues.Selected = Leagues.FirstOrDefault(s => s.Id == (EntityId)LastState.League);
        }

        private void UpdateSelectedTeam()
        {
            Teams.Selected = Teams.FirstOrDefault(s => s.Id == (EntityId)LastState.Team);
        }

        private void UpdateSelectedMonth()
        {
            // A stored value of -1 means no saved month, so the current month is kept.
            SelectedMonth = LastState.Month > -1 ? LastState.Month : SelectedMonth;
        }

        private void UpdateSelectedGame()
        {
            // The remembered game is selected again only when a row with the same game id is
            // present. That row is also marked IsSelected so that the list shows it.
            if (LastState.SelectedGame != null && Games.Any())
            {
                if (Games.Select(s => s.Model.Id).Contains(LastState.SelectedGame.Model.Id))
                {
                    Games.Selected = Games.FirstOrDefault(f => f.Model.Id == LastState.SelectedGame.Model.Id);
                    ChooseGameGameViewModel item = Games.SingleOrDefault(w => w.Model.Id == Games.Selected.Model.Id);
                    if (item is not null)
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only non-null selections overwrite LastState, so a cleared level keeps its last saved
        /// id. The month is always saved.
        /// </summary>
        private void SaveLastState()
        {
            if (Sources.Selected is not null)
            {
                LastState.DataSourceType = (DataSourceType)Sources.Selected;
            }

            if (Seasons.Selected is not null)
            {
                LastState.Season = (string)Seasons.Selected.Id;
            }

            if (Leagues.Selected is not null)
            {
                LastState.League = (string)Leagues.Selected.Id;
            }

            if (Teams.Selected is not null)
            {
                LastState.Team = (string)Teams.Selected.Id;
            }

            if (Opponents.Selected is not null)
            {
                LastState.Opponent = (string)Opponents.Selected.Id;
            }

            LastState.Month = SelectedMonth;
        }

        private void SetDataLoadingFlag()
        {
            // For team-type sources, only league loading sets the flag. Other sources also count
            // season and team loading.
            IsDataLoading = Sources.Selected.Model.IsTeamDataSource()
                ? Leagues.IsLoading
                : Leagues.IsLoading || Seasons.IsLoading || Teams.IsLoading;
        }
    }
}
