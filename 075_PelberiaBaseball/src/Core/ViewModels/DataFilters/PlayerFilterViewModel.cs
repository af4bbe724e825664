/*
 * Drives a player filter made of four cascading lists (league, season, team, player) that are
 * loaded from the data service and kept in two-way sync with the model's MainPlayerFilter ids,
 * plus a type-ahead search that fills those ids directly. A change of selection at one level
 * reloads the levels below it. Each Loaded handler then re-selects items by matching the filter's
 * ids, so the ids act as the source of truth across reloads. OnModelChanged wires the per-model
 * subscriptions, which UpdatePlayerFilter extends with the id ↔ selection links. The shared fields
 * _prevPlayerId and _lastShortSummary carry the chosen player and the display name across reloads,
 * data-source switches and navigation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
	public sealed partial class PlayerFilterViewModel : DataFilterViewModelBase
	{
	    private readonly ReactiveCommand<Unit> _resetAllCommand;
        private readonly ReactiveCommand<Unit> _clearSearchCommand;
        private readonly ReactiveCommand<Unit> _clearSelectionCommand;
        private readonly IApplicationStateProvider _appState;
        /// <summary>
        /// Set only when a search result for a player is picked; the Players.SelectedChanged
        /// handler in UpdatePlayerFilter consumes it to apply the filter automatically.
        /// </summary>
        private bool _isSearchResultSelected;
        /// <summary>
        /// True from OnNavigated until OnNavigatingTo; ReloadPlayersAndApply only sends a menu
        /// navigation while this is false.
        /// </summary>
        private bool _active;
        private bool _needChoosePlayer;
        private IDisposable _selectedPlayerObserver;
        /// <summary>
        /// Passed with the team limit below as result caps to SuggestTeamsAndPlayers.
        /// </summary>
        private readonly int _maxNumOfPlayersToReturn = 15;
        private readonly int _maxNumOfTeamsToReturn = 5;
        /// <summary>
        /// Data source type seen before the latest switch; compared in the Players.Loaded handler
        /// to decide whether NeedChoosePlayer should be raised.
        /// </summary>
        private DataSourceType _prevDataSourceType = DataSourceType.Center;
        /// <summary>
        /// Last chosen player id, kept so the same player can be re-selected after a list reload or
        /// data-source switch; cleared whenever the filter's league, season or team id changes.
        /// </summary>
        private EntityId _prevPlayerId = EntityId.Empty;
        /// <summary>
        /// Last applied or searched display name, used to refill MainPlayerFilter.Name when a step
        /// leaves it blank.
        /// </summary>
        private string _lastShortSummary = String.Empty;

        public ILoadableCollectionEx<League> Leagues { get; } = new LoadableCollectionEx<League>
        { PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad };

        public ILoadableCollectionEx<Season> Seasons { get; } = new LoadableCollectionEx<Season>
        { PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad };

        public ILoadableCollectionEx<Team> Teams { get; } = new LoadableCollectionEx<Team>
        { PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad };

        public ILoadableCollectionEx<Player> Players { get; } = new LoadableCollectionEx<Player>
        { PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad };
 

		public PlayerFilterViewModel(IDataService dataProvider, IDataFilterStateProvider stateProvider, IConfigurationProvider configurationProvider, IApplicationStateProvider appState)
			: base(stateProvider)
		{
			DataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            ConfigurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            _appState = appState ?? throw new ArgumentNullException(nameof(appState));

            // Leagues load only once the model exposes a data source type, and are sorted by name;
            // the final argument hands over the data source type, as Players is handed
            // GetPlayersLoadedToken.
            Leagues.InitLoad(LoadLeagues,
                () => Model?.DataSourceType != null,
                v => v.OrderBy(l => l.Name),
                null,
                () => Model?.DataSourceType);
            Seasons.InitLoad(LoadSeasons, null,
                v => v.OrderByDescending(s => s.Year),
                null,
                () => Leagues.Selected);
            Teams.InitLoad(LoadTeams, null,
                v => v.OrderBy(t => t.Name),
                null,
                () => Seasons.Selected);
            // The player loader requires all three parent selections, which the canLoad predicate
            // below guarantees before it dereferences them.
            Players.InitLoad(
                async t =>
                {
                    var players = (await GetPlayers(Seasons.Selected.Id, Leagues.Selected.Id, Teams.Selected.Id,
                        Model.DataSourceType,
                        Model.Mode,
                        t)).ToList();
                    // A blank row with an empty id sits at index 0 so the list always offers a "no
                    // player" choice; because of it, a team with no players still yields a Count
                    // of 1.
                    players.Insert(0, new Player(EntityId.Empty, DbConstants.Sports.Baseball, "", " ",
                        default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
                    return players;
                },
                () => Seasons.Selected != null && Teams.Selected != null && Leagues.Selected != null,
                v => v.OrderBy(p => p),
                null,
                GetPlayersLoadedToken);

            // Loads cascade downward: seasons reload when the league changes, teams when season or
            // league changes, and players only once all three are non-null. CombineLatest waits
            // until both sources have emitted at least once.
            Seasons.LoadWhen(Leagues.SelectedChanged);
            Teams.LoadWhen(Observable.CombineLatest<object>(Seasons.SelectedChanged, Leagues.SelectedChanged));
            Players.LoadWhen(
                this.WhenAnyValue(
                        vm => vm.Leagues.Selected,
                        vm => vm.Seasons.Selected,
                        vm => vm.Teams.Selected)
                    .Where(tuple => tuple.Item1 != null && tuple.Item2 != null && tuple.Item3 != null));

            // A parent selection change re-runs the child's match against the filter ids; the
            // child's own SelectedChanged then continues the chain down to the player.
            Leagues.SelectedChanged.Subscribe(_ => SelectSeason()).DisposeWith(this);
            Seasons.SelectedChanged.Subscribe(_ => SelectTeam()).DisposeWith(this);
            Teams.SelectedChanged.Subscribe(_ => SelectPlayer()).DisposeWith(this);
            // A finished load re-matches its own level from the filter ids and then the levels
            // below, because old child selections may no longer fit the new list.
            Leagues.Loaded.Subscribe(_ =>
            {
                SelectLeague();
                SelectSeason();
                SelectTeam();
                SelectPlayer();
            }).DisposeWith(this);
            Seasons.Loaded.Subscribe(_ =>
            {
                SelectSeason();
                SelectTeam();
                SelectPlayer();
                UpdatePlayerName();
            }).DisposeWith(this);
            Teams.Loaded.Subscribe(_ =>
            {
                SelectTeam(); 
                SelectPlayer();
                UpdatePlayerName();
            }).DisposeWith(this);
            Players.Loaded.Subscribe(_ =>
            {
                // Refreshed from the new list before the player is re-selected; the blank row's
                // empty id is excluded.
                PlayerFilter.TeamPlayersIds = GetValidTeamPlayersIds();
                SelectPlayer();
            }).DisposeWith(this);

            // Reset All is enabled when a league is chosen or the search box holds non-blank text.
            _resetAllCommand = ReactiveCommandFactory.Create(
                this.WhenAnyValue(vm => vm.Leagues.Selected,
                        vm => vm.SearchTerm)
                        .Select(values => values.Item1 != null || !string.IsNullOrWhiteSpace(values.Item2)),
                ResetFilter);

            _clearSearchCommand = ReactiveCommandFactory.Create(
                    this.WhenAnyValue(vm => vm.SearchTerm,
                        value => !string.IsNullOrWhiteSpace(value)),
                    ResetSearchPlayerAutoCompleteControl);

            _clearSelectionCommand = ReactiveCommandFactory.Create(
                this.WhenAnyValue(vm => vm.Leagues.Selected,
                    (League value) => value != null),
                ResetSelectPlayerControls);

            this.WhenAnyValue(vm => vm.SelectedSearchResult)
                .Subscribe(OnSearchResultSelected)
                .DisposeWith(this);

            // After a short throttle, and only when the filter has a team and season, this tries
            // to re-select the remembered player. If that player is missing from the new roster,
            // NeedChoosePlayer is raised only when the source just switched to MyTeam from a
            // different one. Example: Center → MyTeam with the player absent gives true; MyTeam →
            // MyTeam gives false.
            Players.Loaded.ThrottleOnUISmall()
                .Where(_ => !PlayerFilter.TeamId.IsEmpty && !PlayerFilter.SeasonId.IsEmpty)
                .Subscribe(_ =>
                {
                    if(_prevPlayerId != EntityId.Empty)
                    {
                        var player = Players.FirstOrDefault(p => p.Id.Equals(_prevPlayerId));
                        if (player != null)
                        {
                            Players.Selected = player;
                            NeedChoosePlayer = false;
                        }
                        else
                        {
                            NeedChoosePlayer = Model.DataSourceFilter.DataSourceType == DataSourceType.MyTeam &&
                                               Model.DataSourceFilter.DataSourceType != _prevDataSourceType;
                            _prevDataSourceType = Model.DataSourceFilter.DataSourceType;
                        }
                    }
                })
                .DisposeWith(this);

            // Null selections leave _prevPlayerId untouched, so clearing the list does not forget
            // the remembered player.
            Players.SelectedChanged
                .Subscribe(sel =>
                {
                    if(sel != null)
                        _prevPlayerId = sel.Id;

                    UpdatePlayerName();
                })
                .DisposeWith(this);
        }

        public ICommand ResetAllCommand => _resetAllCommand;

        public ICommand ClearSearchCommand => _clearSearchCommand;

        public ICommand ClearSelectionCommand => _clearSelectionCommand;

        public IDataService DataProvider { get; }

        public IConfigurationProvider ConfigurationProvider { get; }

        public PlayerFilter PlayerFilter => Filter as PlayerFilter;

        public string PlayerTypeName => PlayerFilter.PlayerType.GetName();

        public override IDataFilter Filter => Model?.MainPlayerFilter;

        [Reactive] public partial string SearchTerm { get; set; }

        [Reactive] public partial TeamOrPlayerSearchResult SelectedSearchResult { get; set; }

        [Reactive] public partial bool IsDataLoading { get; set; }

        /// <summary>
        /// Written by hand rather than through [Reactive] and always raises the change, even when
        /// the value is unchanged.
        /// </summary>
        public bool NeedChoosePlayer
        {
            get => _needChoosePlayer;
            set
            {
                _needChoosePlayer = value;
                this.RaisePropertyChanged();
            }
        }

        internal override DataFilterMenuItem MenuItem => PlayerFilter.PlayerType.GetMenuItem();


        private DataFilterSelectionState LastState => Model?.LastValidState;

        /// <summary>
        /// Terms that are blank or shorter than MinSearchTermLength (3) return nothing without a
        /// service call; "ab" yields empty, "abc" searches.
        /// </summary>
        public async Task<IEnumerable<object>> SearchTeamsAndPlayers(string searchTerm,
            CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(searchTerm) ||
                searchTerm.Length < MinSearchTermLength)
                return Enumerable.Empty<object>();

            // The finally block recomputes the flag from the four lists instead of clearing it, so
            // the indicator stays on while any list is still loading.
            IsDataLoading = true;
            try
            {
                return await SearchTeamsAndPlayersInternal(searchTerm, cancellationToken);
            }
            finally
            {
                SetDataLoadingFlag();
            }
        }

        /// <summary>
        /// Every subscription here is tied to the current model through DisposeWithModel, so the
        /// set is rebuilt for each model.
        /// </summary>
        protected override void OnModelChanged()
		{
			base.OnModelChanged();

            // ObservableForProperty skips the current value, so this reacts only to later
            // data-source switches, not to the value present at subscription.
            Model?.DataSourceFilter.ObservableForProperty(filter => filter.DataSourceType)
                .SubscribeAsync(ReloadPlayersAndApply)
                .DisposeWithModel(this);

            // WhenAnyValue emits the current value at once, so attaching a model immediately
            // clears all four selections and starts a league load; any later data-source change
            // repeats this.
            Model?.WhenAnyValue(m => m.DataSourceType)
                .Subscribe(_ =>
                {
                    Leagues.Selected = null;
                    Seasons.Selected = null;
                    Teams.Selected = null;
                    Players.Selected = null;
                    Leagues.Load();
                })
                .DisposeWithModel(this);

            UpdatePlayerFilter();

            // A global reset clears search state and the remembered player.
            _stateProvider.ResetFilter.Listen(this, OnGlobalResetFilter).DisposeWithModel(this);

            // Any list starting or stopping a load recomputes the combined IsDataLoading flag.
            Observable.Merge(
                Leagues.WhenAnyValue(vm => vm.IsLoading),
                    Seasons.WhenAnyValue(vm => vm.IsLoading),
                    Teams.WhenAnyValue(vm => vm.IsLoading),
                    Players.WhenAnyValue(vm => vm.IsLoading))
                .Subscribe(_ => SetDataLoadingFlag())
                .DisposeWithModel(this);

            // Changing the player type changes the menu item and the label and reloads players,
            // since GetPlayers passes the type to the service.
            PlayerFilter?.WhenAnyValue(filter => filter.PlayerType)
                .Subscribe(_ =>
                {
                    this.RaisePropertyChanged(nameof(MenuItem));
                    this.RaisePropertyChanged(nameof(PlayerTypeName));
                    Players.Load();
                })
                .DisposeWithModel(this);
            // Each of these emits once at subscription and again on every change, so _prevPlayerId
            // is forgotten on attach and whenever league, season or team changes.
            Model?.MainPlayerFilter.WhenAnyValue(m => m.LeagueId).Subscribe(_ => _prevPlayerId = EntityId.Empty)
                .DisposeWithModel(this);
            Model?.MainPlayerFilter.WhenAnyValue(m => m.SeasonId).Subscribe(_ => _prevPlayerId = EntityId.Empty)
                .DisposeWithModel(this);
            Model?.MainPlayerFilter.WhenAnyValue(vm => vm.TeamId).Subscribe(_ => _prevPlayerId = EntityId.Empty)
                .DisposeWithModel(this);

            // Every data-source emission first clears NeedChoosePlayer. SkipLast(1) holds back the
            // newest value and releases each value only when the next arrives, so
            // _prevDataSourceType gets the type current before the latest switch. Example: Center
            // then MyTeam releases Center when MyTeam arrives.
            Model?.DataSourceFilter.WhenAnyValue(vm => vm.DataSourceType)
                .Do(_ => NeedChoosePlayer = false)
                .SkipLast(1)
                .Subscribe(dst => _prevDataSourceType = dst)
                .DisposeWithModel(this);
        }

        /// <summary>
        /// Apply is allowed only when players are not loading, a team is chosen and the list has a
        /// real player beyond the blank row. A Count of 1 (blank row only) keeps Apply disabled.
        /// </summary>
        protected override IObservable<bool> CreateCanApplyFilterObservable()
        {
            return this.WhenAnyValue(vm => vm.Players.IsLoading,
                    vm => vm.Players.Count,
                        vm => vm.Teams.Selected)
                    .Select(values => !values.Item1 && values.Item2 > 1 && values.Item3 != null);
        }

        /// <summary>
        /// Clears both the cascading lists and the search box.
        /// </summary>
        protected override void ResetFilter()
        {
            ResetSelectPlayerControls();
            ResetSearchPlayerAutoCompleteControl();
        }


        /// <summary>
        /// Pending loads on all four lists are cancelled whether or not disposing is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _selectedPlayerObserver?.Dispose();
                _selectedPlayerObserver = null;
            }

            if (Leagues.IsLoading)
                Leagues.CancelLoad();

            if (Seasons.IsLoading)
                Seasons.CancelLoad();

            if (Teams.IsLoading)
                Teams.CancelLoad();

            if (Players.IsLoading)
                Players.CancelLoad();

            base.Dispose(disposing);
        }

		/// <summary>
		/// ForceInvalid is dropped and the team and player loads are stopped before the base
		/// cancel.
		/// </summary>
		protected override void CancelFilter()
		{
			var pf = Model.MainPlayerFilter;
            pf.ForceInvalid = false;
            Teams.CancelLoad();
			Players.CancelLoad();

			base.CancelFilter();
			// If the filter still names a team or player but a list it needs is empty, teams are
			// reloaded and the method returns early. The Teams.Loaded handler then re-selects and
			// updates the name.
			if(!pf.TeamId.IsEmpty || !pf.PlayerId.IsEmpty)
			{
				if(Teams.IsEmpty || Players.IsEmpty)
				{						
					Teams.Load();
					return;
				}
			}
			UpdatePlayerName();
		}

        /// <summary>
        /// Multi-player selections, player-season and game filters are cleared around this apply;
        /// player seasons are reset only when no player is chosen. The name is settled before
        /// UpdateLastValidState so the saved state carries it.
        /// </summary>
        protected override void ApplyFilter()
        {
            Model.ResetMultiplePlayersFilter();
            Model.MainPlayerFilter.ForceInvalid = false;
            Model.MainPlayerFilter.Facet.IsSelected = true;
            UpdatePlayerName();
            if (string.IsNullOrWhiteSpace(Model.MainPlayerFilter.Name) &&
                !string.IsNullOrWhiteSpace(_lastShortSummary))
            {
                Model.MainPlayerFilter.Name = _lastShortSummary;
            }

            if (Model.MainPlayerFilter.PlayerId.IsEmpty)
            {
                Model.PlayerSeasonsFilter.Reset();
            }

            Model.GamesFilter.Reset();
            Model.UpdateLastValidState();


            ResetSearchPlayerAutoCompleteControl();
            // The name and player id are recorded only after this apply, so later refills and
            // re-selection use the applied values.
            _lastShortSummary = Model.MainPlayerFilter.Name;
            base.ApplyFilter();
            _prevPlayerId = PlayerFilter.PlayerId;
        }

		/// <summary>
		/// The menu item decides the player type, which is set before the base navigation runs.
		/// </summary>
		internal override void OnNavigated(DataFilterMenuItem menuItem)
		{
            var playerFilterType = menuItem.GetPlayerFilterType();
            var mainFilter = Model?.MainPlayerFilter;
            if (mainFilter != null)
                mainFilter.PlayerType = playerFilterType;
            UpdatePlayerName();
            _active = true;

            base.OnNavigated(menuItem);

            // An empty filter is refilled from the last valid state and marked ForceInvalid.
            // Setting the ids drives SelectLeague/SelectSeason/SelectTeam through the
            // subscriptions made in UpdatePlayerFilter.
            if (mainFilter?.IsEmpty == true)
            {
                if (LastState?.Player != null)
                {
                    mainFilter.ForceInvalid = true;
                    mainFilter.Name = "";
                    mainFilter.LeagueId = LastState.Player.League;
                    mainFilter.SeasonId = LastState.Player.Season;
                    mainFilter.TeamId = LastState.Player.Team;
                    mainFilter.DisplayMode = LastState.Player.DisplayMode;
                    // The player and roster are restored only for the same player type, because
                    // rosters are fetched per type.
                    if (playerFilterType == LastState.Player.PlayerType)
                    {
                        mainFilter.TeamPlayersIds = LastState.Player.TeamPlayersIds;
                        mainFilter.PlayerId = LastState.Player.Player;
                    }
                }
            }
            _lastShortSummary = mainFilter?.Name ?? "";
        }

		/// <summary>
		/// Leaving for a different menu item discards uncommitted edits, while None or the same
		/// item keeps them. Pending team and player loads are stopped, the search box is cleared
		/// and the name is refilled if it was blank.
		/// </summary>
		internal override void OnNavigatingTo(DataFilterMenuItem menuItem)
		{
			base.OnNavigatingTo(menuItem);
			_active = false;

            if(Model == null)
                return;

            var pf = Model.MainPlayerFilter;
            if (menuItem != DataFilterMenuItem.None && menuItem != MenuItem)
                pf.CancelEdit();
            pf.ForceInvalid = false;
            Teams.CancelLoad();
            Players.CancelLoad();
            ResetSearchPlayerAutoCompleteControl();
            if (string.IsNullOrEmpty(pf.Name) && !string.IsNullOrEmpty(_lastShortSummary))
            {
                pf.Name = _lastShortSummary;
            }
		}

        /// <summary>
        /// The search scope narrows only along the chain: a team id is sent only with a season id,
        /// and a season id only with a league id.
        /// </summary>
        private async Task<IEnumerable<TeamOrPlayerSearchResult>> SearchTeamsAndPlayersInternal(string searchTerm,
            CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
                return Enumerable.Empty<TeamOrPlayerSearchResult>();

            string leagueId = null;
            string seasonId = null;
            string teamId = null;
            if (Leagues.HasSelection)
            {
                leagueId = Leagues.Selected.Id.Id;
                if (Seasons.HasSelection)
                {
                    seasonId = Seasons.Selected.Id.Id;
                    if (Teams.HasSelection)
                    {
                        teamId = Teams.Selected.Id.Id;
                    }
                }
            }

            try
            {
                // Results are materialized once so Any and the return work on the same array.
                var searchResults =
                    (await DataProvider.Players.SuggestTeamsAndPlayers(Model.DataSourceType, PlayerFilter.PlayerType, leagueId,
                        seasonId, teamId, searchTerm, _maxNumOfPlayersToReturn, _maxNumOfTeamsToReturn, cancellationToken)
                    ).ToArray();

                // If we got results, return them
                if (searchResults.Any())
                    return searchResults;

                // If no results, determine which message to show based on context
                if (Leagues.HasSelection || Seasons.HasSelection || Teams.HasSelection)
                    return new List<TeamOrPlayerSearchResult>() { new(TeamPlayerSearchError.SearchBasedOnSelection) };
                
                // Every no-result, cancelled or failed path returns exactly one item, an
                // error-tagged one or a default one, so the caller never receives an empty list
                // here.
                return new List<TeamOrPlayerSearchResult>() { new() };
            }
            catch (HttpRequestException)
            {
                // HttpRequestException is caught before the general Exception, so network failures
                // get their own error tag.
                return new List<TeamOrPlayerSearchResult>() { new(TeamPlayerSearchError.Network) };
            }
                catch(OperationCanceledException)
                {
                    return new List<TeamOrPlayerSearchResult>() { new() };
                }
                catch(Exception)
                {
                    return new List<TeamOrPlayerSearchResult>() { new(TeamPlayerSearchError.Unknown) };
                }
            }


            /// <summary>
            /// Links the filter ids and the list selections both ways. Starting with cleared
            /// selections lets the new filter's ids drive the first matches.
            /// </summary>
            private void UpdatePlayerFilter()
		{
			var pf = PlayerFilter;
			if(pf != null)
			{
                Leagues.Selected = null;
				Seasons.Selected = null;
				Teams.Selected = null;
				Players.Selected = null;

				// Captured by the closures below. It is raised while a player selection writes
				// PlayerId, so the PlayerId subscription does not call SelectPlayer back into the
				// list it came from.
				bool skipPlayerUpdate = false;
                pf.WhenAnyValue(p => p.LeagueId).Subscribe(_ => SelectLeague()).DisposeWithModel(this);
                pf.WhenAnyValue(p => p.SeasonId).Subscribe(_ => SelectSeason()).DisposeWithModel(this);
				pf.WhenAnyValue(p => p.TeamId).Subscribe(_ => SelectTeam()).DisposeWithModel(this);
                pf.WhenAnyValue(p => p.PlayerId).Where(_ => !skipPlayerUpdate).Subscribe(_ => SelectPlayer()).DisposeWithModel(this);

                // Null selections are not written back, so clearing a list keeps the filter's ids.
                Leagues.SelectedChanged
                    .Where(v => v != null)
                    .Subscribe(v =>  pf.LeagueId = v.Id).DisposeWithModel(this);
                Seasons.SelectedChanged
                    .Where(v => v != null)
                    .Subscribe(v => pf.SeasonId = v.Id).DisposeWithModel(this);
                Teams.SelectedChanged
                    .Where(v => v != null)
                    .Subscribe(v => pf.TeamId = v.Id).DisposeWithModel(this);
                pf.TeamPlayersIds = GetValidTeamPlayersIds();
                // The PlayerId held before the write is compared with the new player. A match
                // after a search selection means the searched player has reached the list, so the
                // flag is consumed and Apply runs.
                Players.SelectedChanged
                    .Subscribe(player =>
                    {
                        var searchedPlayerId = pf.PlayerId;
                        skipPlayerUpdate = true;
                        pf.TeamPlayersIds = GetValidTeamPlayersIds();
                        pf.PlayerId = player?.Id ?? EntityId.Empty;
                        skipPlayerUpdate = false;
                        if (_isSearchResultSelected && searchedPlayerId == player?.Id)
                        {
                            _isSearchResultSelected = false;
                            ApplyCommand.Execute(null);
                        }
                    })
                    .DisposeWithModel(this);
                // A player cannot stay selected without a team; such a selection is undone on the
                // UI thread.
                Players.SelectedChanged
                    .Where(p => Teams.Selected == null && p != null).ObserveOnUI()
                    .Subscribe(_ => Players.Selected = null)
                    .DisposeWithModel(this);
            }
        }

        /// <summary>
        /// Also stops a pending player load so a late result cannot refill the selection.
        /// </summary>
        private void ResetSearchPlayerAutoCompleteControl()
        {
            SearchTerm = null;
            SelectedSearchResult = null;
            Players.CancelLoad();
        }

        private void OnGlobalResetFilter()
        {
            _prevPlayerId = EntityId.Empty;
            _isSearchResultSelected = false;
            _lastShortSummary = String.Empty;
            ClearDropdownSelectionsForNewSearch();
        }

        /// <summary>
        /// The league load is left running; only seasons, teams and players are cancelled.
        /// </summary>
        private void ClearDropdownSelectionsForNewSearch()
        {
            SearchTerm = null;
            SelectedSearchResult = null;
            Leagues.Selected = null;
            Seasons.Selected = null;
            Teams.Selected = null;
            Players.Selected = null;

            if (Seasons.IsLoading)
                Seasons.CancelLoad();
            if (Teams.IsLoading)
                Teams.CancelLoad();
            if (Players.IsLoading)
                Players.CancelLoad();
        }

        /// <summary>
        /// A Tuple compares by its items, so two tokens taken from the same six inputs are equal
        /// and any input change yields an unequal token.
        /// </summary>
        private object GetPlayersLoadedToken()
        {
            return new Tuple<Season, League, Team, PlayerFilterType, DataSourceType?, DisplayMode?>(
                Seasons.Selected,
                Leagues.Selected,
                Teams.Selected,
                PlayerFilter.PlayerType,
                Model?.DataSourceType,
                Model.MainPlayerFilter.DisplayMode);
        }

        /// <summary>
        /// No service call is made when season or team is empty or the player type is None; the
        /// league id is not checked.
        /// </summary>
        private Task<IEnumerable<Player>> GetPlayers(EntityId seasonId, EntityId leagueId, EntityId teamId, DataSourceType dataSource, DataFilterMode mode, CancellationToken cancellationToken)
        {
            if (seasonId.IsEmpty || teamId.IsEmpty || PlayerFilter.PlayerType == PlayerFilterType.None)
                return Task.FromResult(Enumerable.Empty<Player>());

            return DataProvider.Players.GetPlayers(seasonId, leagueId, teamId, dataSource, PlayerFilter.PlayerType, mode, cancellationToken);
        }

        /// <summary>
        /// Each Select* method matches by the filter's id and yields null when nothing matches.
        /// </summary>
        private void SelectLeague()
        {
            Leagues.Selected = Leagues.FirstOrDefault(v => v.Id == PlayerFilter?.LeagueId);
        }

        private void SelectSeason()
        {
            // Without a selected league the predicate is always false, so the season is cleared,
            // and that null cascades to team and player.
            Seasons.Selected = Seasons.FirstOrDefault(v => Leagues.Selected != null && v.Id == PlayerFilter?.SeasonId);
        }

        private void SelectTeam()
        {
            Teams.Selected = Teams.FirstOrDefault(v => Seasons.Selected != null && v.Id == PlayerFilter?.TeamId);
        }

        private void SelectPlayer()
        {
            // The empty-id check stops an empty PlayerId from matching the blank row.
            Players.Selected =
                Players.FirstOrDefault(v => Teams.Selected != null && !v.Id.IsEmpty && v.Id == PlayerFilter?.PlayerId);
        }

        private Task<IEnumerable<League>> LoadLeagues(CancellationToken cancellationToken)
        {
            // When offline, an empty list is returned without a service call; seasons and teams
            // follow the same rule.
            if (!_appState.Current.Online)
                return Task.FromResult(Enumerable.Empty<League>());

            // Team data sources use the user-team endpoint, flagging MyCustomers and whether the
            // mode is other than multi-player; all other sources use the scoped list.
            return
                Model?.DataSourceType.IsTeamDataSource() != true
                ? DataProvider.Sport.GetScopedLeagues(ConfigurationProvider.IsBaseball, cancellationToken)
                : DataProvider.Sport.GetLeaguesForUserTeam(ConfigurationProvider.IsBaseball,
                    Model.DataSourceType == DataSourceType.MyCustomers,
                    Model.Mode != DataFilterMode.MultiPlayer,
                    cancellationToken);
        }

        private Task<IEnumerable<Season>> LoadSeasons(CancellationToken cancellationToken)
        {
            if (!Leagues.HasSelection || !_appState.Current.Online)
                return Task.FromResult(Enumerable.Empty<Season>());

            return
                Model?.DataSourceType.IsTeamDataSource() != true
                ? DataProvider.Sport.GetScopedSeasons(
                    Leagues.Selected.Id,
                    cancellationToken)
                : DataProvider.Sport.GetSeasonsForUserTeam(Leagues.Selected.Id,
                    Model.DataSourceType == DataSourceType.MyCustomers,
                    cancellationToken);
                    
        }

        private Task<IEnumerable<Team>> LoadTeams(CancellationToken cancellationToken)
        {
            if (!Seasons.HasSelection || !_appState.Current.Online)
                return Task.FromResult(Enumerable.Empty<Team>());
            // The old team is cleared before the new list arrives so no stale team stays selected.
            Teams.Selected = null;
            return
                Model?.DataSourceType.IsTeamDataSource() != true
                ? DataProvider.Sport.GetScopedTeamsBySeason(ConfigurationProvider.IsBaseball, Seasons.Selected.Id,
                    cancellationToken)
                : DataProvider.Sport.GetTeamsBySeasonForUserTeam(Seasons.Selected.Id,
                    Model.DataSourceType == DataSourceType.MyCustomers, cancellationToken);
        }

        /// <summary>
        /// Runs after a data-source switch. It refetches the roster for the stored ids, restores
        /// the remembered player if allowed, then either completes the filter or navigates to this
        /// menu.
        /// </summary>
        private async Task ReloadPlayersAndApply()
        {
            if (Model == null)
                return;

            if (Model.MainPlayerFilter is { SeasonId.IsEmpty: false, LeagueId.IsEmpty: false, TeamId.IsEmpty: false })
            {
                var players = await GetPlayers(
                    Model.MainPlayerFilter.SeasonId,
                    Model.MainPlayerFilter.LeagueId,
                    Model.MainPlayerFilter.TeamId,
                    Model.DataSourceType,
                    Model.Mode, CancellationToken.None);
                PlayerFilter.TeamPlayersIds = players.Where(p => p != null && !p.Id.IsEmpty)
                    .Select(s => s.Id).ToArray();
            }

            var isPlayerMenu = _stateProvider.SelectedMenu.GetCurrentOrDefault().IsPlayerMenu();
            // `&&` binds tighter than `||`: in a player menu the remembered player is restored
            // only if the new roster contains them; outside one it is restored unconditionally.
            if (!_prevPlayerId.IsEmpty && PlayerFilter.PlayerId.IsEmpty &&
                (isPlayerMenu && PlayerFilter.TeamPlayersIds.Contains(_prevPlayerId) || !isPlayerMenu))
            {
                PlayerFilter.PlayerId = _prevPlayerId;
            }

            // Outside a player menu, a valid filter that has never loaded or has changed is
            // completed and sent. Otherwise, if this view is not active, its menu is selected
            // instead.
            if (isPlayerMenu == false &&
                Model.MainPlayerFilter.IsValid &&
                (Model.LoadedToken == null || Model.IsChanged))
            {
                if (MultiEntityTelemetryHelper.IsMultiEntityMode(Model.Mode))
                    MultiEntityTelemetryBridge.MarkSearchConfirmed();

                Model.MainPlayerFilter.Facet.IsSelected = true;
                UpdatePlayerName();
                if (string.IsNullOrWhiteSpace(Model.MainPlayerFilter.Name) &&
                    !string.IsNullOrWhiteSpace(_lastShortSummary))
                {
                    Model.MainPlayerFilter.Name = _lastShortSummary;
                }
                Model.MainPlayerFilter.BeginEdit();
                _stateProvider.CompleteFilter.Send(MenuItem, Model);
            }
            else if (!_active)
            {
                _stateProvider.SelectedMenu.Send(MenuItem);
            }
        }

        private EntityId[] GetValidTeamPlayersIds()
        {
            return Players
                .Where(p => p != null && !p.Id.IsEmpty)
                .Select(s => s.Id).ToArray();
        }

        /// <summary>
        /// Calls base.ResetFilter directly, because this class's ResetFilter override calls this
        /// method and would loop.
        /// </summary>
        private void ResetSelectPlayerControls()
        {
            base.ResetFilter();
            Teams.CancelLoad();
            Players.CancelLoad();
        }

        private void SetDataLoadingFlag()
        {
            IsDataLoading = Leagues.IsLoading || Seasons.IsLoading || Teams.IsLoading || Players.IsLoading;
        }

        /// <summary>
        /// Null and dummy results are ignored. A team result clears both the player id and the
        /// remembered player, so only the team is applied.
        /// </summary>
        private void OnSearchResultSelected(TeamOrPlayerSearchResult searchResult)
        {
            if (searchResult == null || searchResult.IsDummyResult)
                return;

            // Build display name in format LastName, FirstName for players or TeamName, LastSeasonString for staff/teams
            Model.MainPlayerFilter.Name = BuildDisplayNameFromSearchResult(searchResult);
            _lastShortSummary = Model.MainPlayerFilter.Name;

            if (!searchResult.IsPlayer)
            {
                _prevPlayerId = EntityId.Empty;
                PlayerFilter.PlayerId = EntityId.Empty;
            }

            // Setting the ids fires the filter subscriptions from UpdatePlayerFilter, which
            // re-select whatever lists are already loaded.
            PlayerFilter.LeagueId = new EntityId(searchResult.LeagueId);
            // The season id is built from both LastSeasonId and LastSeasonIid.
            PlayerFilter.SeasonId = new EntityId(searchResult.LastSeasonId, searchResult.LastSeasonIid);
            PlayerFilter.TeamId = new EntityId(searchResult.TeamId);

            // Set before PlayerId so the Players.SelectedChanged handler can auto-apply once the
            // player appears.
            _isSearchResultSelected = searchResult.IsPlayer;

            if (searchResult.IsPlayer)
            {
                PlayerFilter.PlayerId = new EntityId(searchResult.Id);
            }

            EnsureTeamsLoadedForSearchSelection();
        }

        /// <summary>
        /// Walks down the chain and starts the first load that is missing, then stops; the Loaded
        /// handlers finish the remaining matching. If teams are already present, the team is
        /// matched straight away.
        /// </summary>
        private void EnsureTeamsLoadedForSearchSelection()
        {
            if (PlayerFilter == null || PlayerFilter.TeamId.IsEmpty)
                return;

            SelectLeague();

            if (!Leagues.HasSelection && !Leagues.IsLoading)
                Leagues.Load();

            SelectSeason();

            if (Leagues.HasSelection && !Seasons.HasSelection && !Seasons.IsLoading)
                Seasons.Load();

            if (!Seasons.HasSelection)
                return;

            if (Teams.IsEmpty && !Teams.IsLoading)
                Teams.Load();
            else
                SelectTeam();
        }

        /// <summary>
        /// For players it gives "Last, First" with blanks trimmed. Example: last " Doe " and first
        /// null give "Doe, ", which is trimmed to "Doe"; both null give "". For teams,
        /// LastSeasonIid 0 leaves the team name alone, otherwise the separator and the number are
        /// appended.
        /// </summary>
        private static string BuildDisplayNameFromSearchResult(TeamOrPlayerSearchResult searchResult)
        {
            if (searchResult.IsPlayer)
            {
                var last = searchResult.LastName?.Trim();
                var first = searchResult.FirstName?.Trim();
                var full = (last + ", " + first).Trim(' ', ',');
                return full;
            }

            var teamName = searchResult.Team?.Trim() ?? string.Empty;
            var seasonStr = searchResult.LastSeasonIid > 0 ? searchResult.LastSeasonIid.ToString(CultureInfo.InvariantCulture) : string.Empty;
            return string.IsNullOrEmpty(seasonStr) ? teamName : teamName + Master.NamePlayerSeperatorComma + seasonStr;
        }

        /// <summary>
        /// An empty filter clears its name only when all four ids are empty, so an id-bearing
        /// filter keeps its text.
        /// </summary>
        private void UpdatePlayerName()
        {
            if (Model is null)
                return;

            if (Model.MainPlayerFilter.IsEmpty)
            {
                if (Model.MainPlayerFilter.LeagueId.IsEmpty && Model.MainPlayerFilter.SeasonId.IsEmpty &&
                    Model.MainPlayerFilter.TeamId.IsEmpty && Model.MainPlayerFilter.PlayerId.IsEmpty)
                {
                    Model.MainPlayerFilter.Name = "";
                }
                return;
            }

            // True when no player or only the blank row is selected. With a team selected the name
            // becomes "team full name + separator + season name"; with no team or player ids it is
            // cleared; otherwise a blank name is refilled from _lastShortSummary.
            if (Players.Selected?.Id.IsEmpty != false)
            {
                if (Teams.Selected != null)
                    Model.MainPlayerFilter.Name = Teams.Selected?.FullName + Master.NamePlayerSeperatorComma + Seasons.Selected?.Name;
                else if (Model.MainPlayerFilter.TeamId.IsEmpty && Model.MainPlayerFilter.PlayerId.IsEmpty)
                {
                    Model.MainPlayerFilter.Name = "";
                }
                else if (string.IsNullOrWhiteSpace(Model.MainPlayerFilter.Name) && !string.IsNullOrWhiteSpace(_lastShortSummary))
                {
                    Model.MainPlayerFilter.Name = _lastShortSummary;
                }
            }
            else
            {
                // A real player's full name replaces any team-based text.
                Model.MainPlayerFilter.Name = Players.Selected.FullName;
            }
        }

        public static TimeSpan SearchDelay { get; } = TimeSpan.FromSeconds(0.5);

        /// <summary>
        /// Terms shorter than this return no results in SearchTeamsAndPlayers.
        /// </summary>
        public static int MinSearchTermLength { get; } = 3;
    }
}
