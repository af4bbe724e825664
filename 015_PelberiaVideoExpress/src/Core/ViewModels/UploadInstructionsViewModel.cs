/*
 * Shows upload instructions that depend on the upload type and, for box score uploads, on the
 * configured sport. Setting Parameter immediately picks the instruction text, so navigation
 * supplying the configuration is what fills the view. Continue saves the "do not show again"
 * choice and lets the user pick files. It then routes by type: game uploads go to a high-school or
 * general game details screen, non-game uploads go to their details screen, and box score or
 * play-by-play uploads are created at once before returning home.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Splat;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class UploadInstructionsViewModel : ReactiveObject, IRoutableViewModelWithParameter<UploadConfiguration>, IEnableLogger
    {
        private readonly INavigationService _navigation;
        private readonly IUserPreferencesService _userPreferences;
        private readonly IFileSystemService _fileSystem;
        private readonly IUploadService _uploadService;
        private readonly ISportConfigService _sportConfigService;
        /// <summary>
        /// Bound to the view's opt-out checkbox. It is written to user preferences only when
        /// Continue runs, not when it changes.
        /// </summary>
        private bool _doNotShowAgain;
        /// <summary>
        /// Text shown to the user. Set only by SetInstructions, and it stays null until a non-null
        /// Parameter arrives.
        /// </summary>
        private string _instructions;
        private UploadConfiguration _parameter;

        public UploadInstructionsViewModel(IScreen screen,
                                           INavigationService navigation,
                                           IUploadService uploadService,
                                           IUserPreferencesService userPreferences,
                                           IFileSystemService fileSystem,
                                           ISportConfigService sportConfigService)
        {
            if (screen == null)
            {
                throw new ArgumentNullException(nameof(screen));
            }

            if (navigation == null)
            {
                throw new ArgumentNullException(nameof(navigation));
            }

            if (userPreferences == null)
            {
                throw new ArgumentNullException(nameof(userPreferences));
            }

            if (fileSystem == null)
            {
                throw new ArgumentNullException(nameof(fileSystem));
            }

            _navigation = navigation;
            _userPreferences = userPreferences;
            _fileSystem = fileSystem;
            _uploadService = uploadService;
            _sportConfigService = sportConfigService;

            HostScreen = screen;

            ContinueCommand = ReactiveCommand.CreateFromTask(Continue);
            CancelCommand = ReactiveCommand.Create(() => navigation.NavigateBackTo<HomeScreenViewModel>());
        }

        public ICommand ContinueCommand { get; }

        public ICommand CancelCommand { get; }

        public bool DoNotShowAgain
        {
            get => _doNotShowAgain;
            set => this.RaiseAndSetIfChanged(ref _doNotShowAgain, value);
        }

        public string Instructions
        {
            get => _instructions;
            set => this.RaiseAndSetIfChanged(ref _instructions, value);
        }

        public string UrlPathSegment => "Upload/Instructions";

        public IScreen HostScreen { get; }

        public UploadConfiguration Parameter
        {
            get => _parameter;
            set
            {
                // The field must be assigned before SetInstructions runs, because that method
                // reads it back through the Parameter getter.
                _parameter = value;

                SetInstructions();
            }
        }

        /// <summary>
        /// Chooses among three resource strings. Box score uploads get the baseball variant when
        /// the sport is baseball or softball, and the standard box score text otherwise. Every
        /// other upload type gets the general text. A null parameter leaves Instructions unchanged.
        /// </summary>
        private void SetInstructions()
        {
            var uploadConfiguration = Parameter;

            if (uploadConfiguration == null)
            {
                return;
            }

            switch (uploadConfiguration.Type)
            {
                case UploadType.BoxScoreOrPlayByPlay:
                    // The sport config service is consulted only on the box score path, so other
                    // upload types never call GetConfig here.
                    switch (_sportConfigService.GetConfig().Sport)
                    {
                        case Sport.Baseball:
                        case Sport.Softball:
                            Instructions = Resources.UploadInstructions.VideoExpressUploadInstructionsBoxScoreBaseball;
                            break;

                        default:
                            Instructions = Resources.UploadInstructions.VideoExpressUploadInstructionsBoxScore;
                            break;
                    }
                    break;

                default:
                    Instructions = Resources.UploadInstructions.VideoExpressUploadInstructions;
                    break;
            }
        }

        private async Task Continue()
        {
            // The preference is saved before the null and empty-selection checks. Ticking the box
            // takes effect even if the user then cancels the file dialog.
            _userPreferences.DoNotShowUploadInstructionsAgain = DoNotShowAgain;

            var uploadConfiguration = Parameter;

            if (uploadConfiguration == null)
            {
                return;
            }

            // Unlike the roster screen, no extension filter is passed. Only the upload type
            // decides what the picker offers.
            uploadConfiguration.Files = await _fileSystem.OpenFiles(uploadConfiguration.Type);

            // If no files are selected, nothing is navigated or uploaded and the user remains on
            // the instructions screen.
            if (!uploadConfiguration.Files.Any())
            {
                return;
            }

            switch (uploadConfiguration.Type)
            {
                case UploadType.Game:
                    // The league check uses Game?.LeagueID. A configuration without a Game passes
                    // null to IsHighSchoolBasketballLeague, and the result of that call decides
                    // which details screen opens.
                    if (_sportConfigService.IsHighSchoolBasketballLeague(uploadConfiguration.Game?.LeagueID))
                    {
                        // Both game branches pass the same configuration object, with Files
                        // already filled, to the next screen.
                        _navigation.NavigateTo<UploadDetailsGameHighSchoolViewModel, UploadConfiguration>(uploadConfiguration);
                    }
                    else
                    {
                        _navigation.NavigateTo<UploadDetailsGameViewModel, UploadConfiguration>(uploadConfiguration);
                    }

                    break;

                case UploadType.NonGame:
                    _navigation.NavigateTo<UploadDetailsNonGameViewModel, UploadConfiguration>(uploadConfiguration);
                    break;

                // Box score and play-by-play uploads need no details screen, so they skip straight
                // to creating the upload. An upload type not listed in this switch leaves the user
                // here after selecting files.
                case UploadType.BoxScoreOrPlayByPlay:
                    StartUpload(uploadConfiguration);
                    break;
            }
        }

        private void StartUpload(UploadConfiguration uploadConfiguration)
        {
            if (uploadConfiguration == null)
            {
                return;
            }

            // The upload is registered before navigating home, as on the other upload screens.
            _uploadService.CreateUpload(uploadConfiguration);

            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
