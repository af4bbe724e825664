/*
 * Lets the user move a team's film-exchange games between an excluded list and an included list.
 * When the base class reports a team selection, OnTeamSelected fetches the games for the selected
 * season, league and team and shows them newest first in ExcludedGames. A version counter drops
 * any fetch that finishes after a newer one has started. Include and Exclude move one game across,
 * then rebuild the receiving collection in date order. Exclude only puts a game back if it belongs
 * to the last accepted fetch held in _games.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Splat;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public class SendFilmExchangeInviteGameViewModel : ChooseTeamViewModel
    {
        /// <summary>
        /// Games from the most recent accepted fetch. Exclude returns a game to ExcludedGames only
        /// if its GameID is found here.
        /// </summary>
        private List<GameModel> _games;

        /// <summary>
        /// Incremented at the start of each OnTeamSelected call and compared again after the await.
        /// Example: selecting team A takes version 1 and team B takes version 2. If A's games
        /// arrive after that, 1 != 2 and they are dropped.
        /// </summary>
        private int _loadVersion;

        private ObservableCollection<GameModel> _IncludedGames = new ObservableCollection<GameModel>();

        private ObservableCollection<GameModel> _ExcludedGames = new ObservableCollection<GameModel>();

        public SendFilmExchangeInviteGameViewModel()
        {
            IncludeCommand = ReactiveCommand.Create<GameModel>(Include);
            ExcludeCommand = ReactiveCommand.Create<GameModel>(Exclude);
            
            Load(true, true, null);
        }

        public ICommand ExcludeCommand { get; set; }

        public ICommand IncludeCommand { get; set; }

        public ObservableCollection<GameModel> IncludedGames
        {
            get
            {
                return _IncludedGames;
            }
            set
            {
                // RaiseAndSetIfChanged notifies only when a different instance is assigned.
                // Include and Exclude rely on this by assigning a freshly sorted collection.
                this.RaiseAndSetIfChanged(ref _IncludedGames, value);
            }
        }

        public ObservableCollection<GameModel> ExcludedGames
        {
            get
            {
                return _ExcludedGames;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _ExcludedGames, value);
            }
        }

        protected override async void OnTeamSelected(TeamModel team)
        {
            var version = ++_loadVersion;
            if (SelectedSeason is not null && SelectedLeague is not null && SelectedTeam is not null)
            {
                // Cleared before the await so the view shows no games from the previous team while
                // the fetch is running.
                ExcludedGames = null;

                var games = await _dataService.GetFilmExchangeGames(SelectedSeason.SeasonID, SelectedLeague.LeagueID, SelectedTeam.TeamID);
                // A newer selection has started since this fetch began, so this result is dropped
                // and _games keeps the newer state.
                if (version != _loadVersion)
                {
                    return;
                }
                // Stored only after the version check, so _games always comes from the same fetch
                // that fills ExcludedGames. A null result leaves _games null, and Exclude then
                // re-adds nothing.
                _games = games;

                if (games is not null)
                {
                    // GameDate is a string, so ordering uses the parsed date, newest first.
                    ExcludedGames = new ObservableCollection<GameModel>(
                        games.OrderByDescending(g => StringExtensions.TryParseDate(g.GameDate)));
                }
            }
            else
            {
                ExcludedGames = null;
            }
        }
        
        private void Exclude(GameModel video)
        {
            if (IncludedGames.Contains(video))
            {
                IncludedGames.Remove(video);

               
                // The game is re-added only when the excluded list exists, holds no game with the
                // same GameID, and the game belongs to the currently loaded team. A game picked
                // under an earlier team just leaves the included list.
                if (ExcludedGames is not null && _games is not null && !ExcludedGames.Any(x => x.GameID == video.GameID) && _games.Any(x => x.GameID == video.GameID))
                {
                    ExcludedGames.Add(video);
                    // Adds the game and then replaces the collection with a sorted copy. The new
                    // instance raises the property change so the view rebinds in date order.
                    ExcludedGames = new ObservableCollection<GameModel>(
                        ExcludedGames.OrderByDescending(v => StringExtensions.TryParseDate(v.GameDate)));
                }
            }

        }

        private void Include(GameModel video)
        {
            if (ExcludedGames.Contains(video))
            {
                ExcludedGames.Remove(video);

                
                // The GameID check stops a second copy when another instance with the same id is
                // already included.
                if (!IncludedGames.Any(x => x.GameID == video.GameID))
                {
                    IncludedGames.Add(video);
                    // Rebuilt as a new sorted instance for the same reason as in Exclude:
                    // assigning it raises the change notification.
                    IncludedGames = new ObservableCollection<GameModel>(
                        IncludedGames.OrderByDescending(v => StringExtensions.TryParseDate(v.GameDate)));
                }
            }

        }
    }
}
