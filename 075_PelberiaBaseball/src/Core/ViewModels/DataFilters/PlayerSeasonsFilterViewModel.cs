/*
 * Drives the full-screen filter where the user picks which of a player's seasons to include. On
 * navigation, the main player filter's player is looked up and cached. The player's history is
 * reloaded when the loaded token changes or no seasons are known. The season facets are rebuilt
 * when they no longer match that history. The facets are then grouped by league into
 * PlayerLeagueFilterViewModel rows. Cancel, change-player, apply and navigation all set or clear
 * the PlayerSeasonsFilter's history-open flag, which decides whether cancelling sends CancelFilter
 * or ChangePlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Humanizer;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Filtering;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed partial class PlayerSeasonsFilterViewModel : DataFilterViewModelBase
    {
        #region Fields

        private readonly IDataService _dataProvider;
        private readonly INotificationService _notificationService;
        private readonly IConfigurationProvider _configurationProvider;
        private readonly ReactiveCommand<Unit> _cancelPlayerCommand;
        private readonly ReactiveCommand<Unit> _changePlayerCommand;

        /// <summary>
        /// Keyed by player id and filter type together, so the same id under another type is a
        /// separate entry; lookups that return no player are not stored and are retried on the next
        /// call.
        /// </summary>
        private readonly Dictionary<Tuple<EntityId, PlayerFilterType>, Player> _cachedPlayers = new Dictionary<Tuple<EntityId, PlayerFilterType>, Player>();
        
        #endregion

        #region Properties

        /// <summary>
        /// Cleared and refilled on each navigation by InitializeFilterAsync.
        /// </summary>
        public IReactiveList<PlayerLeagueFilterViewModel> Leagues { get; } = new ReactiveList<PlayerLeagueFilterViewModel>();

        [Reactive]
        public partial string PlayerName { get; set; }
        public ICommand ChangePlayerCommand => _changePlayerCommand;
        public ICommand CancelPlayerCommand => _cancelPlayerCommand;

        /// <summary>
        /// Null while Model is null.
        /// </summary>
        public override IDataFilter Filter => Model?.PlayerSeasonsFilter;

        internal override DataFilterMenuItem MenuItem => Model.MainPlayerFilter.PlayerType.GetMenuItem();
        internal override bool IsFullScreen => true;

        #endregion

        #region Constructor

        public PlayerSeasonsFilterViewModel(
            IDataService dataProvider,
            IDataFilterStateProvider stateProvider,
            INotificationService notificationService,
            IConfigurationProvider configurationProvider)
            :
            base(stateProvider)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            // Clears the history-open flag first, so CancelFilter takes its ChangePlayer branch
            // instead of sending CancelFilter.
            _changePlayerCommand = ReactiveCommandFactory.Create(() =>
                                                              {
                                                                  Model.PlayerSeasonsFilter.IsPlayerHistoryOpen = false;
                                                                  CancelFilter();
                                                              });
            // Uses whatever history-open flag is current, so it cancels back to the history view
            // when that view is open.
            _cancelPlayerCommand = ReactiveCommandFactory.Create(CancelFilter);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Deselecting the season view models also deselects their facets, because each
        /// SeasonViewModel pushes its IsSelected to its facet.
        /// </summary>
        protected override void ResetFilter()
        {
            base.ResetFilter();

            if (!Model.MainPlayerFilter.PlayerId.IsEmpty)
            {
                Model.MainPlayerFilter.DisplayMode = DisplayMode.Summary;
            }
            Leagues.SelectMany(s => s.Seasons).DoNow(i => i.IsSelected = false);
        }

        protected override IObservable<bool> CreateCanApplyFilterObservable()
        {
            // Apply is enabled only while the seasons filter reports itself valid.
            return this.WhenAnyValue(vm => vm.Filter.IsValid);
        }

        /// <summary>
        /// Reverts the seasons filter's edits and then picks the message from the flag. Open
        /// history sends CancelFilter with false; otherwise ChangePlayer is sent. The flag is
        /// cleared in both cases.
        /// </summary>
        protected override void CancelFilter()
        {
            Filter.CancelEdit();

            if (Model.PlayerSeasonsFilter.IsPlayerHistoryOpen)
            {
                _stateProvider.CancelFilter.Send(false);
            }
            else
            {
                _stateProvider.ChangePlayer.Send();
            }

            Model.PlayerSeasonsFilter.IsPlayerHistoryOpen = false;
        }

        /// <summary>
        /// The flag is cleared before the base apply runs.
        /// </summary>
        protected override void ApplyFilter()
        {
            Model.PlayerSeasonsFilter.IsPlayerHistoryOpen = false;
            base.ApplyFilter();
        }

        /// <summary>
        /// The flag is true only when navigation came from the PlayerHistory item. Because the
        /// method is async void, load errors are caught here, logged and shown to the user instead
        /// of propagating.
        /// </summary>
        internal override async void OnNavigated(DataFilterMenuItem menuItem)
        {
            base.OnNavigated(menuItem);
            Model.PlayerSeasonsFilter.IsPlayerHistoryOpen = menuItem == DataFilterMenuItem.PlayerHistory;
            try
            {
                await InitializeFilterAsync();
            }
            catch (Exception ex)
            {
                this.LogError("PelberiaData", ex);
                await _notificationService.ShowCustomMessage(ex.Message, Errors.ErrorCaption);
            }
        }

        /// <summary>
        /// Leaving for another real menu item drops unsaved main-player edits, and any unsaved or
        /// invalid edits in either filter are reverted before the page shows.
        /// </summary>
        internal override void OnNavigatingTo(DataFilterMenuItem menuItem)
        {
            base.OnNavigatingTo(menuItem);
            if (Model != null)
            {
                if (menuItem != DataFilterMenuItem.None
                    &&
                    menuItem != MenuItem)
                {
                    Model.MainPlayerFilter.CancelEdit();
                }
                Model.MainPlayerFilter.ForceInvalid = false;
            }

            if (Model == null)
                return;

            if (menuItem != DataFilterMenuItem.PlayerHistory)
            {
                Model.PlayerSeasonsFilter.IsPlayerHistoryOpen = false;
            }

            if (Model.PlayerSeasonsFilter.IsChanged || !Model.PlayerSeasonsFilter.IsValid)
            {
                Filter.CancelEdit();
            }

            if (Model.MainPlayerFilter.IsChanged || !Model.MainPlayerFilter.IsValid)
            {
                Model.MainPlayerFilter.CancelEdit();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true when real history was loaded, or when no placeholder can be built. Returns
        /// false only after adding one placeholder season built from the main filter's season,
        /// league and team.
        /// </summary>
        private async Task<bool> LoadPlayerHistoryAsync(Player mainPlayer)
        {
            // The history is cleared first, so a reload never mixes old seasons with new ones.
            mainPlayer.History.Reset();

            var loadHistoryMessage = string.Format(BusyIndicator.LoadingPlayerHistory, mainPlayer);
            using (MakeBusy(loadHistoryMessage))
            {
                // Team data sources query leagues and teams for the user's team; other sources use
                // the scoped lists for the current sport.
                var leagues = await (Model.DataSourceType.IsTeamDataSource()
                                         ? _dataProvider.Sport.GetLeaguesForUserTeam(_configurationProvider.IsBaseball,
                                                                                          Model.DataSourceType == DataSourceType.UserTeamPlayers,
                                                                                          Model.Mode != DataFilterMode.Converted)
                                         : _dataProvider.Sport.GetScopedLeagues(_configurationProvider.IsBaseball));


                var selectedLeague = leagues.FirstOrDefault(l => l.Id == Model.MainPlayerFilter.LeagueId);
                var teams = await (Model.DataSourceType.IsTeamDataSource()
                                       ? _dataProvider.Sport.GetTeamsBySeasonForUserTeam(Model.MainPlayerFilter.SeasonId,
                                                                                              Model.DataSourceType == DataSourceType.UserTeamPlayers)
                                       : _dataProvider.Sport.GetScopedTeamsBySeason(_configurationProvider.IsBaseball,
                                                                                         Model.MainPlayerFilter.SeasonId));
                var selectedTeam = teams.FirstOrDefault(t => t.Id == Model.MainPlayerFilter.TeamId);
                await _dataProvider.Historical.LoadPlayerHistory(mainPlayer,
                                                                Model.MainPlayerFilter.PlayerType,
                                                                Model.DataSourceType,
                                                                Model.Mode);
                // A non-empty loaded history wins, and the league and team looked up above are not
                // used.
                if (mainPlayer.History.Seasons.Any())
                {
                    return true;
                }
                if (selectedTeam is null
                    ||
                    selectedLeague is null)
                {
                    // No placeholder can be built without team and league, so true is returned
                    // with History left empty.
                    return true; // ignore team and league
                }

                // The placeholder season uses the season id's Iid as its name and pairs it with
                // the selected league and team.
                mainPlayer.History.Seasons.Add(new Season(Model.MainPlayerFilter.SeasonId,
                                                          Model.MainPlayerFilter.SeasonId.Iid.ToString(),
                                                          selectedLeague),
                                               selectedTeam);
            }

            return false;
        }

        /// <summary>
        /// Returns null for an empty id without calling the service; otherwise it serves the cache
        /// before asking the players service for that one id.
        /// </summary>
        private async Task<Player> TryGetPlayerAsync(EntityId id, PlayerFilterType playerType)
        {
            if (id.IsEmpty)
                return null;

            var cid = Tuple.Create(id, playerType);
            if (_cachedPlayers.TryGetValue(cid, out var player))
                return player;

            player = (await _dataProvider.Players.GetPlayers(new[] { id })).FirstOrDefault();
            if (player is not null)
                _cachedPlayers[cid] = player;

            return player;
        }
        
        /// <summary>
        /// Leagues is cleared first, so when no player is found the page shows no rows.
        /// </summary>
        private async Task InitializeFilterAsync()
        {
            Leagues.Clear();
            
            PlayerName = Model.MainPlayerFilter.Name;

            var player = await TryGetPlayerAsync(Model.MainPlayerFilter.PlayerId, Model.MainPlayerFilter.PlayerType);
            if (player is null)
                return;

            // The token is built from the current Model and compared with the one stored after the
            // last load to decide whether history must be reloaded.
            var loadedToken = Model.PlayerSeasonsFilter.CreateLoadedToken(Model);
            var loadData = false;

            var seasonsIds = player.History.Seasons.GetIds();
            // The history is reloaded when the token differs or the player has no seasons yet, and
            // the facets are then always rebuilt.
            if (Model.PlayerSeasonsFilter.IsTokenChanged(loadedToken)
                ||
                seasonsIds.IsEmpty())
            {
                var leagueLoaded = await LoadPlayerHistoryAsync(player);

                loadData = true;

                // A placeholder history stores null instead of the new token.
                if (!leagueLoaded)
                    loadedToken = null; // it is not loaded so it shouldn't be saved.
                
                Model.PlayerSeasonsFilter.LoadedToken = loadedToken;
            }
            else
            {
                // Without a reload, the facets are rebuilt only if there are none, or if any of
                // them names a season id that is not in the player's history.
                loadData = Model.PlayerSeasonsFilter.AllFacets.IsEmpty
                           ||
                           !Model.PlayerSeasonsFilter.AllFacets
                                 .OfType<ISelectableModel<PlayerSeasonId>>()
                                 .All(f => seasonsIds.Contains(f.Model));
            }

            if (loadData)
            {
                // We must recreate the facets
                Model.PlayerSeasonsFilter.BeginEdit();
                // Every season is selected when facets are rebuilt.
                Model.PlayerSeasonsFilter.CreateFacets(player.History.Seasons.GetIds());
                Model.PlayerSeasonsFilter.AllFacets.DoNow(f => f.IsSelected = true);
            }

            // When a season and team are set but no facet is selected, the facet matching both ids
            // is selected; this can run inside or outside the edit opened above.
            if (!Model.MainPlayerFilter.SeasonId.IsEmpty
                &&
                !Model.MainPlayerFilter.TeamId.IsEmpty
                &&
                !Model.PlayerSeasonsFilter.Selected.Any())
            {
                // This means filter is loaded from history so we fix selection
                var seasonToSelect = Model.PlayerSeasonsFilter
                                          .AllFacets
                                          .OfType<ISelectableModel<PlayerSeasonId>>()
                                          .FirstOrDefault(f => f.Model.Season == Model.MainPlayerFilter.SeasonId
                                                               &&
                                                               f.Model.Team == Model.MainPlayerFilter.TeamId);
                if (seasonToSelect is not null)
                {
                    seasonToSelect.IsSelected = true;
                }
            }

            // EndEdit runs only when BeginEdit ran above.
            if (loadData)
            {
                Model.PlayerSeasonsFilter.EndEdit();
            }

            CreateSeasonsViewModels(player);
        }

        /// <summary>
        /// Builds one row per history league, sorted by league name. Inside each row, seasons are
        /// sorted by name descending, then by team, so names "B" and "A" list "B" first.
        /// </summary>
        private void CreateSeasonsViewModels(Player mainPlayer)
        {
            foreach (var league in mainPlayer.History.Leagues.OrderBy(l => l.League.Name))
            {
                var seasons = mainPlayer.History.Seasons.Where(s => s.Season.League.Id == league.League.Id).ToArray();
                var seasonsVms = new List<SeasonViewModel>();
                foreach (var season in seasons)
                {
                    // First throws when a history season has no facet with the same season and
                    // team ids.
                    var facetWrapper = Model.PlayerSeasonsFilter.AllFacets
                                    .Cast<ISelectableModel<PlayerSeasonId>>()
                                    .First(f => f.Model.Season == season.Season.Id
                                                &&
                                                f.Model.Team == season.Team.Id);

                    // When a player is set, the facet name is the team full name and the season
                    // name joined by the resource separator; otherwise it is the season name
                    // alone.
                    facetWrapper.Model.Name = !Model.MainPlayerFilter.PlayerId.IsEmpty
                        ? string.Join(Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.NameTeamSeparator ?? "", season.Team.FullName, season.Season.Name)
                        : season.Season.Name;

                    seasonsVms.Add(new SeasonViewModel(facetWrapper, season.Season.Name, season.Team.FullName));
                }

                Leagues.Add(new PlayerLeagueFilterViewModel(seasonsVms
                                                           .OrderByDescending(o => o.Name)
                                                           .ThenBy(t => t.Team)
                                                           .ToArray(),
                                                           league));
            }
        }
        #endregion
    }
    
    public partial class SeasonViewModel : SelectableViewModel
    {
        #region Fields

        private readonly ISelectableModel _facet;

        #endregion

        #region Properties

        public string Name { get; }

        public string Team { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Rejects a null facet and blank names. It copies the facet's IsSelected before
        /// subscribing back, so the reverse subscription's first value writes the facet's own state
        /// rather than a default.
        /// </summary>
        public SeasonViewModel(ISelectableModel facet, string name, string team)
        {
            _facet = facet ?? throw new ArgumentNullException(nameof(facet));
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrWhiteSpace(team))
                throw new ArgumentNullException(nameof(team));

            Name = name;
            Team = team;

            // When the facet changes, the view model's selection is updated to match.
            _facet.WhenAnyValue(f => f.IsSelected)
                .Subscribe(b => { IsSelected = b; })
                .DisposeWith(this);

            IsSelected = _facet.IsSelected;
            this.WhenAnyValue(vm => vm.IsSelected).Subscribe(v => { _facet.IsSelected = v; }).DisposeWith(this);
        }
        #endregion
    }
}
