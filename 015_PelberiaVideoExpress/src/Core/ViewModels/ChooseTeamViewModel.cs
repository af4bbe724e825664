/*
 * Drives a cascading season, league and team picker for subclasses. Load wires three
 * LoadableCollectionEx lists: seasons come from the data service, leagues come from the chosen
 * season's own list, and teams are fetched for the chosen league. Each choice is written to static
 * Preselected IDs that are shared by every instance, and later loads read them to restore the last
 * selection. Subclasses get each team change, including null, through OnTeamSelected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.Common.Collections;
using System.Reactive.Linq;
using Splat;
using ReactiveUI;
using System.Threading.Tasks;
using Pelberia.VideoExpress.Model.Extensions;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public abstract class ChooseTeamViewModel : ReactiveObject
    {
        /// <summary>
        /// These are static, so a choice made in one picker is restored in the next one created.
        /// They start at zero, which only matches an item whose ID is zero.
        /// </summary>
        public static uint PreselectedSeasonID;
        public static uint PreselectedLeagueID;
        public static uint PreselectedTeamID;

        readonly protected IDataService _dataService;
        readonly protected IUserService _userService;

        public ChooseTeamViewModel()
        {
            _dataService = Locator.Current.GetService<IDataService>();
            _userService = Locator.Current.GetService<IUserService>();
        }

        public LoadableCollectionEx<SeasonModel> Seasons { get; } = new LoadableCollectionEx<SeasonModel>(true);
        public LoadableCollectionEx<LeagueModel> Leagues { get; } = new LoadableCollectionEx<LeagueModel>(true);
        public LoadableCollectionEx<TeamModel> Teams { get; } = new LoadableCollectionEx<TeamModel>(true);

        [Obsolete("Use Leagues.Selected instead.")]
        protected LeagueModel SelectedLeague => Leagues.Selected;
        [Obsolete("Use Seasons.Selected instead.")]
        protected SeasonModel SelectedSeason => Seasons.Selected;
        [Obsolete("Use Teams.Selected instead.")]
        protected TeamModel SelectedTeam => Teams.Selected;

        /// <summary>
        /// leagueFilter takes a league ID and may be null to keep every league. All subscriptions
        /// are set up before Seasons.Load at the end, so the selection made by that load reaches
        /// them.
        /// </summary>
        public void Load(bool limitForDownload, bool limitToFilmExchange, Func<int, bool> leagueFilter)
        {
            Seasons.InitLoad(
                loadFunc: async _ =>
                {
                    return await _dataService.GetSeasons(true);
                },
                transformFunc: seasons =>
                {
                    // Keeps only seasons with at least one league the filter accepts, and replaces
                    // each kept season's Leagues with just the accepted ones. The league list
                    // later read from the season is therefore already filtered. A null filter
                    // keeps everything.
                    return seasons.Where(s => leagueFilter == null || s.Leagues.Any(l => leagueFilter((int)l.LeagueID))).Foreach(s =>
                        s.Leagues = new ObservableCollection<LeagueModel>(s.Leagues.Where(l => leagueFilter == null || leagueFilter((int)l.LeagueID))));
                },
                onComplete: seasons =>
                {
                    // Falls back in order to the remembered season, then a season whose ID equals
                    // the current year, then the highest ID. With no match for either, seasons
                    // with IDs 7 and 9 give 9. An empty list leaves no selection.
                    Seasons.Selected = seasons.FirstOrDefault(s => PreselectedSeasonID == s.SeasonID) ??
                        seasons.FirstOrDefault(s => s.SeasonID == DateTime.Today.Year) ??
                        seasons.OrderByDescending(s => s.SeasonID).FirstOrDefault();
                }
                );
            Seasons.SelectedChanged.Where(value => value != null).Subscribe(value => PreselectedSeasonID = value.SeasonID);

            Leagues.InitLoad(
                loadFunc: _ =>
                {
                    // No service call is made here: the leagues come from the selected season,
                    // already filtered by the season transform. With no season selected the list
                    // is empty.
                    var leagues = Seasons.Selected?.Leagues;
                    return Task.FromResult(leagues ?? Enumerable.Empty<LeagueModel>());
                },
                transformFunc: leagues => leagues.OrderBy(l => l.LeagueName),
                onComplete: leagues =>
                {
                    Leagues.Selected = leagues.FirstOrDefault(l => PreselectedLeagueID == l.LeagueID) ??
                        leagues.FirstOrDefault(l => l.IsDefault);
                },
                canLoad: () => Seasons.HasSelection,
                selector: () => Seasons.Selected);
            Leagues.LoadWhen(Seasons.SelectedChanged);
            Leagues.SelectedChanged.Where(value => value != null).Subscribe(value => PreselectedLeagueID = value.LeagueID);

            Teams.InitLoad(
                loadFunc: async _ =>
                {
                    // Dereferences Leagues.Selected without a check, relying on canLoad requiring
                    // a league selection. The league's own SeasonID is passed, not
                    // Seasons.Selected.
                    var teams = await _dataService.GetTeams(Leagues.Selected.LeagueID, Leagues.Selected.SeasonID, limitForDownload, !limitToFilmExchange);
                    return teams;
                },
                transformFunc: teams =>
                {
                    // Users limited to film exchange who lack the any-game selection permission
                    // see only their own customer team.
                    if (limitToFilmExchange && !_userService.Credential.FilmExchangeAnyGameSelectionPermission)
                    {
                        return teams.Where(t => t.TeamID == _userService.Credential.CustomerTeamID);
                    }
                    return teams;
                },
                onComplete: teams =>
                {
                    // Only the remembered team is preselected; unlike seasons and leagues, there
                    // is no fallback.
                    Teams.Selected = teams.FirstOrDefault(t => PreselectedTeamID == t.TeamID);
                },
                canLoad: () => Leagues.HasSelection,
                selector: () => Leagues.Selected
                );
            Teams.LoadWhen(Leagues.SelectedChanged);

            // Null selections don't overwrite the remembered team ID, but they are still passed to
            // OnTeamSelected so subclasses can react to a cleared team.
            Teams.SelectedChanged.Subscribe(value =>
            {
                if (value != null)
                {
                    PreselectedTeamID = value.TeamID;
                }
                OnTeamSelected(value);
            });

            Seasons.Load();
        }

        protected abstract void OnTeamSelected(TeamModel team);
    }
}
