/*
 * Lets the user pick a game of the selected season, league and team for the upload kind held in
 * Parameter, then routes to the next upload step. Setting Parameter calls the base Load, passing a
 * league filter for Roster, and runs OnTeamSelected again to fetch games for that kind.
 * ContinueCommand is enabled only while a game is selected. Continue validates first, which for
 * multi-angle game uploads may show a pitch-chart warning. It then builds an upload configuration
 * and picks the next screen from the upload type, the camera mode and the user's reminder and
 * instruction preferences. A box score upload with instructions turned off is started at once and
 * returns to the home screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.Services;
using Pelberia.VideoExpress.Services;
using Pelberia.VideoExpress.Text;
using Splat;
using Pelberia.Common.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class UploadChooseGameViewModel : ChooseTeamViewModel, IRoutableViewModelWithParameter<UploadType>, IActivatableViewModel
    {
        private readonly INavigationService _navigation;

        private readonly IUserPreferencesService _userPreferences;

        private readonly IFileSystemService _fileSystem;

        private readonly IUploadService _uploadService;

        private readonly ICameraAngleServiceFactory _cameraAngleServiceFactory;

        private readonly INotificationServiceEx _notifications;

        private readonly ISportConfigService _sportConfigService;

        private ObservableCollection<GameModel> _Games;

        private GameModel _SelectedGame;

        /// <summary>
        /// Counter for stale-fetch detection in OnTeamSelected. A fetch whose number no longer
        /// matches when it completes is ignored.
        /// </summary>
        private int _gamesRequestVersion;

        /// <summary>
        /// Required by IActivatableViewModel.
        /// </summary>
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public UploadChooseGameViewModel(
            IScreen screen, 
            INavigationService navigation, 
            IUploadService uploadService, 
            IUserPreferencesService userPreferences, 
            IFileSystemService fileSystem,
            ICameraAngleServiceFactory cameraAngleServiceFactory,
            IUserService userService,
            INotificationServiceEx notifications,
            ISportConfigService sportConfigService)
        {
            CommonContract.RequiresArgumentNotNull(screen != null, nameof(screen));
            CommonContract.RequiresArgumentNotNull(navigation != null, nameof(navigation));
            CommonContract.RequiresArgumentNotNull(userPreferences != null, nameof(userPreferences));
            CommonContract.RequiresArgumentNotNull(fileSystem != null, nameof(fileSystem));
            CommonContract.RequiresArgumentNotNull(cameraAngleServiceFactory != null, nameof(cameraAngleServiceFactory));

            _navigation = navigation;
            _userPreferences = userPreferences;
            _fileSystem = fileSystem;
            _uploadService = uploadService;
            _cameraAngleServiceFactory = cameraAngleServiceFactory;
            // Unlike the other dependencies, notifications is checked with a direct throw.
            _notifications = notifications ?? throw new System.ArgumentNullException(nameof(notifications));
            _sportConfigService = sportConfigService;

            HostScreen = screen;

            // The can-execute stream follows SelectedGame, so the button is disabled while no game
            // is selected. Validate still checks for null.
            ContinueCommand = ReactiveCommand.CreateFromTask(Continue,
                this.WhenAnyValue(x => x.SelectedGame)
                    .Select(game => game != null));

            // Cancel returns all the way to the home screen, while NavigateBack goes back one
            // step.
            CancelCommand = ReactiveCommand.Create(() => navigation.NavigateBackTo<HomeScreenViewModel>());

            NavigateBackCommand = ReactiveCommand.Create(navigation.NavigateBack);
        }

        public ICommand ContinueCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand NavigateBackCommand { get; }


        public ObservableCollection<GameModel> Games
        {
            get => _Games;
            set => this.RaiseAndSetIfChanged(ref _Games, value);
        }

        public GameModel SelectedGame
        {
            get { return _SelectedGame; }
            set { this.RaiseAndSetIfChanged(ref _SelectedGame, value); }
        }

        public string UrlPathSegment => "Upload/ChooseGame";

        public IScreen HostScreen { get; }
        
        private UploadType _parameter;

        public UploadType Parameter
        {
            get => _parameter;
            set
            {
                // Returning early on an equal value skips the reload. RaiseAndSetIfChanged alone
                // would suppress only the notification, not Load and OnTeamSelected.
                if (_parameter == value)
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _parameter, value);
                // For Roster, a predicate on the league id is passed that calls
                // IsHighSchoolBasketballLeague. Every other upload type passes null.
                Load(
                    false,
                    false,
                    value == UploadType.Roster ? new Func<int, bool>(id => _sportConfigService.IsHighSchoolBasketballLeague(id)) : null);
                
                // The game query depends on Parameter (the None check and the game flag), so games
                // are fetched again for the team that is already selected.
                OnTeamSelected(Teams.Selected);
            }
        }

        private ICameraAngleService _cameraAngleService;

        public ICameraAngleService CameraAngleService
        {
            // Created on first access and then cached in _cameraAngleService.
            get { return _cameraAngleService ??= GetCameraAngleService(); }
        }

        private ICameraAngleService GetCameraAngleService()
        {
            // If the injected factory is null, it falls back to the factory registered in the
            // Splat locator.
            return (_cameraAngleServiceFactory ?? Locator.Current.GetService<ICameraAngleServiceFactory>()).GetService();
        }

        /// <summary>
        /// Copies Parameter, SelectedGame and the league name into a new configuration.
        /// SelectedLeague must be non-null when this is called.
        /// </summary>
        private TUploadConfiguration CreateUploadConfiguration<TUploadConfiguration>() where TUploadConfiguration : UploadConfigurationBase, new()
        {
            var uploadConfiguration = new TUploadConfiguration
            {
                Type = Parameter,
                Game = SelectedGame,
                LeagueName = SelectedLeague.LeagueName,
            };
            return uploadConfiguration;
        }

        /// <summary>
        /// Returns false when no game is selected. For Game uploads in multi-angle mode, where the
        /// game has no data uploads and the user is not an admin, it asks about the pitch chart.
        /// Button 0 switches to box score upload, 1 continues, and 2 cancels. A null or other
        /// result continues as well.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (SelectedGame == null)
            {
                return false;
            }

            if (Parameter == UploadType.Game)
            {
                if (CameraAngleService.IsMultiAngle && !SelectedGame.HasDataUploads && !_userService.Credential.IsAdmin)
                {
                    var message = new RichText(
                        new RichTextLine(
                            Warning.PitchChartNotUploaded11,
                            new RichTextString(Warning.PitchChartNotUploaded12, bold: true),
                            Warning.PitchChartNotUploaded13),
                        Warning.PitchChartNotUploaded2,
                        Warning.PitchChartNotUploaded3);
                    var result = await _notifications.ShowCustomMessage(message,
                        Master.Warning, MessageIcon.Warning, new[] { Master.UploadPitchChartNow, Master.UploadPitchChartLater, Master.Cancel });
                    // A null result means no button index, so validation passes and the upload
                    // continues.
                    if (result != null)
                    {
                        switch (result.Value)
                        {
                            case 0:
                                // Choosing "now" switches to the box score upload; through the
                                // Parameter setter this reloads the lists and clears SelectedGame,
                                // and returning false stops the game upload.
                                Parameter = UploadType.BoxScoreOrPlayByPlay;
                                return false;

                            case 1:
                                // "Later" continues the game upload without the pitch chart.
                                break;

                            case 2:
                                // Cancel stops here and leaves the selection as it is.
                                return false;

                            default:
                                break;
                        }
                    }
                }
            }

            return true;
        }
        private async Task Continue()
        {
            // A false result ends Continue without navigating.
            if (!await Validate())
            {
                return;
            }
            switch (Parameter)
            {
                case UploadType.Game:
                    // Game upload: Reminders and instructions are different for multi-angle games
                    if (CameraAngleService.IsMultiAngle)
                    {
                        // Multi-angle uploads go to the angles screen with their own configuration
                        // type, skipping reminders and instructions.
                        var uploadConfiguration = CreateUploadConfiguration<MultiAngleUploadConfiguration>();
                        await _navigation.NavigateTo<UploadGameAnglesViewModel, MultiAngleUploadConfiguration>(uploadConfiguration);
                    }
                    else
                    {
                        var uploadConfiguration = CreateUploadConfiguration<UploadConfiguration>();
                        // Reminders come first unless turned off, then instructions, then picking
                        // files. Example: reminders off and instructions on leads to
                        // UploadInstructionsViewModel.
                        if (_userPreferences.DoNotShowUploadRemindersAgain)
                        {
                            if (_userPreferences.DoNotShowUploadInstructionsAgain)
                            {
                                // The file picker is opened for this upload type. If no files are
                                // chosen, the user stays on this screen.
                                uploadConfiguration.Files = await _fileSystem.OpenFiles(uploadConfiguration.Type);

                                if (uploadConfiguration.Files.Any())
                                {
                                    // A high-school basketball league gets its own details screen.
                                    // Game?.LeagueID passes null through when there is no game.
                                    if (_sportConfigService.IsHighSchoolBasketballLeague(uploadConfiguration.Game?.LeagueID))
                                        await _navigation.NavigateTo<UploadDetailsGameHighSchoolViewModel, UploadConfiguration>(uploadConfiguration);
                                    else
                                        await _navigation.NavigateTo<UploadDetailsGameViewModel, UploadConfiguration>(uploadConfiguration);
                                }
                            }
                            else
                            {
                                await _navigation.NavigateTo<UploadInstructionsViewModel, UploadConfiguration>(uploadConfiguration);
                            }
                        }
                        else
                        {
                            await _navigation.NavigateTo<UploadRemindersViewModel, UploadConfiguration>(uploadConfiguration);
                        }
                    }
                    break;

                case UploadType.BoxScoreOrPlayByPlay:
                    // Box score or play-by-play upload: Only instructions (which may or may not be shown, depending on user settings)
                    {
                        var uploadConfiguration = CreateUploadConfiguration<UploadConfiguration>();
                        if (_userPreferences.DoNotShowUploadInstructionsAgain)
                        {
                            // Same file-picking step as the game path. An empty selection leaves
                            // the user on this screen.
                            uploadConfiguration.Files = await _fileSystem.OpenFiles(uploadConfiguration.Type);

                            if (uploadConfiguration.Files.Any())
                            {
                                // With instructions turned off, a box score upload starts
                                // immediately with no details step.
                                StartUpload(uploadConfiguration);
                            }
                        }
                        else
                        {
                            await _navigation.NavigateTo<UploadInstructionsViewModel, UploadConfiguration>(uploadConfiguration);
                        }
                    }
                    break;

                // Roster uploads always go to the roster instructions screen, whatever the
                // preferences say.
                case UploadType.Roster:
                    var configuration = CreateUploadConfiguration<UploadConfiguration>();
                    await _navigation.NavigateTo<UploadInstructionsRosterViewModel, UploadConfiguration>(configuration);
                    break;

                default:
                    // None and any other value are rejected; OnTeamSelected already skips
                    // fetching games for None.
                    throw new NotSupportedException<UploadType>(Parameter);
            }
        }

        /// <summary>
        /// The team argument is ignored, and the Selected* properties are read instead.
        /// SelectedGame and Games are cleared before the await so no stale game can be continued.
        /// The game flag passed to GetGames is true only for Game uploads.
        /// </summary>
        protected override async void OnTeamSelected(TeamModel _)
        {
            var request = ++_gamesRequestVersion;
            if (SelectedSeason != null && SelectedLeague != null && SelectedTeam != null 
                && Parameter != UploadType.None)
            {
                SelectedGame = null;
                Games = null;
                var games = await _dataService.GetGames(
                    SelectedSeason.SeasonID, SelectedLeague.LeagueID, SelectedTeam.TeamID,
                    false, CameraAngleService.IsMultiAngle, Parameter == UploadType.Game);
                // Both a null result and a superseded request are ignored. In the superseded case,
                // the newer request fills Games.
                if (games != null && request == _gamesRequestVersion)
                {
                    Games = new ObservableCollection<GameModel>(
                        games.OrderByDescending(g => StringExtensions.TryParseDate(g.GameDate)));
                }
            }
            else
            {
                // When the selection is incomplete or Parameter is None, nothing is fetched and
                // both the list and the selection are cleared.
                SelectedGame = null;
                Games = null;
            }
            
        }
        private void StartUpload(UploadConfiguration uploadConfiguration)
        {
            // A null configuration does nothing.
            if (uploadConfiguration == null)
            {
                return;
            }

            // Creates the upload through the upload service, then returns straight to the home
            // screen instead of showing a details step.
            _uploadService.CreateUpload(uploadConfiguration);
            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
