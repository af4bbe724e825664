/*
 * Lets the user choose an uploaded game video for a season, league and team, and passes the choice
 * on to the video type screen. OnTeamSelected, an override of the ChooseTeamViewModel base class,
 * reloads GameVideos newest first from the data service. Continue is enabled only while
 * SelectedGameVideo is not null. It fills Parameter with the chosen game's IDs, date and a folder
 * name, then navigates to DownloadChooseVideoTypeViewModel with Parameter.Copy().
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.Services;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class DownloadChooseGameVideoViewModel : ChooseTeamViewModel, IRoutableDownloadViewModel, IRoutableViewModelWithParameter<DownloadConfiguration>
    {
        private readonly INavigationService _navigation;
        private readonly IUserPreferencesService _userPreferences;
        private readonly IFileSystemService _fileSystem;

        public DownloadChooseGameVideoViewModel(
            IScreen screen,
            INavigationService navigation,
            IUserPreferencesService userPreferences,
            IFileSystemService fileSystem,
            IConfigurationService configuration)
        {
            CommonContract.RequiresArgumentNotNull(screen != null, "screen");
            CommonContract.RequiresArgumentNotNull(navigation != null, "navigation");
            CommonContract.RequiresArgumentNotNull(userPreferences != null, "userPreferences");
            CommonContract.RequiresArgumentNotNull(fileSystem != null, "fileSystem");
            CommonContract.RequiresArgumentNotNull(configuration != null, "configuration");

            _navigation = navigation;
            _userPreferences = userPreferences;
            _fileSystem = fileSystem;

            HostScreen = screen;

            // LoadGames clears SelectedGameVideo before each fetch, which disables Continue until
            // the user picks a game from the new list.
            ContinueCommand = ReactiveCommand.CreateFromTask(Continue,
                this.WhenAnyValue(x => x.SelectedGameVideo).Select(video => video != null));

            CancelCommand = ReactiveCommand.Create(() => _navigation.NavigateBackTo<HomeScreenViewModel>());
            NavigateBackCommand = ReactiveCommand.Create(_navigation.NavigateBack);

            Load(true, false, null);
        }

        public ICommand ContinueCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand NavigateBackCommand { get; }

        private ObservableCollection<GameVideoModel> _GameVideos;
        public ObservableCollection<GameVideoModel> GameVideos
        {
            get => _GameVideos;
            set { this.RaiseAndSetIfChanged(ref _GameVideos, value); }
        }

        private GameVideoModel _SelectedGameVideo;
        public GameVideoModel SelectedGameVideo
        {
            get => _SelectedGameVideo;
            set { this.RaiseAndSetIfChanged(ref _SelectedGameVideo, value); }
        }

        public string UrlPathSegment => "Download/ChooseGameVideo";

        public IScreen HostScreen { get; }

        public DownloadConfiguration Parameter { get; set; }

        private async Task Continue()
        {
            if (SelectedGameVideo == null)
            {
                return;
            }

            this.Parameter.GameID = SelectedGameVideo.GameID;
            this.Parameter.LeagueID = SelectedGameVideo.LeagueID;
            // GameTime takes the date parsed from the GameDate string, the same parse that orders
            // the list in LoadGames.
            this.Parameter.GameTime = StringExtensions.TryParseDate(SelectedGameVideo.GameDate);
            this.Parameter.GameVideo = SelectedGameVideo;
            // The folder name joins date and name, then turns each '/' into '.' and each '@' into
            // ' at ', so the date adds no path separators. A game named 'A@B' gives a name ending
            // in 'A at B'.
            this.Parameter.DirectoryName = $"{SelectedGameVideo.GameDate} - {SelectedGameVideo.GameName}".Replace('/', '.').Replace("@", " at ");

            _navigation.NavigateTo<DownloadChooseVideoTypeViewModel, DownloadConfiguration>(this.Parameter.Copy());
        }

        protected override void OnTeamSelected(TeamModel team)
        {
            LoadGames();
        }

        /// <summary>
        /// Holds the token source of the most recent LoadGames call. Each new call cancels the
        /// earlier one so that a slow, older fetch cannot overwrite the list for a later team
        /// choice.
        /// </summary>
        private CancellationTokenSource _ctsLoadGames;
        private async Task LoadGames()
        {
            if (_ctsLoadGames != null)
            {
                _ctsLoadGames.Cancel();
            }

            var cts = _ctsLoadGames = new CancellationTokenSource();

            if (SelectedSeason != null && SelectedLeague != null && SelectedTeam != null)
            {
                // The old list and selection are cleared before awaiting, so no games of the
                // earlier team show while the fetch runs.
                SelectedGameVideo = null;
                GameVideos = null;

                var games = await _dataService.GetUploadedGameVideos(SelectedSeason.SeasonID, SelectedLeague.LeagueID, SelectedTeam.TeamID);

                // The token is not passed to the data service; it only marks a result as stale. If
                // the user picks team A and then team B, A's call finds its source cancelled when
                // it resumes and returns without touching GameVideos.
                if (cts.IsCancellationRequested)
                {
                    return;
                }

                if (games != null)
                {
                    // Newest games come first. The sort is by the date parsed from the date
                    // string.
                    GameVideos = new ObservableCollection<GameVideoModel>(games.OrderByDescending(g => StringExtensions.TryParseDate(g.GameDate)));
                }
            }
            else
            {
                // With any of season, league or team missing there is nothing to list, so both the
                // selection and the list are reset.
                SelectedGameVideo = null;
                GameVideos = null;
            }
        }
    }
}
