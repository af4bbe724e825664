/*
 * Runs the reminders step of the upload flow. On Continue it saves the reminders opt-out and
 * checks whether the user also opted out of the instructions screen. If so, it does the file
 * selection and type-based routing itself, matching what the instructions screen would do.
 * Otherwise it forwards the unchanged configuration to the instructions view model. Parameter is a
 * plain auto-property, so nothing runs when navigation assigns it.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Splat;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class UploadRemindersViewModel : ReactiveObject, IRoutableViewModelWithParameter<UploadConfiguration>, IEnableLogger
    {
        private readonly INavigationService _navigation;
        private readonly IUserPreferencesService _userPreferences;
        private readonly IFileSystemService _fileSystem;
        private readonly IUploadService _uploadService;
        private readonly ISportConfigService _sportConfigService;
        /// <summary>
        /// Bound to the view's opt-out checkbox and saved to preferences only inside Continue.
        /// </summary>
        private bool _doNotShowAgain;

        public UploadRemindersViewModel(IScreen screen,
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

        public string UrlPathSegment => "Upload/Reminders";

        public IScreen HostScreen { get; }

        /// <summary>
        /// Unlike the instructions screen, setting this triggers no work. It is only read when
        /// Continue runs.
        /// </summary>
        public UploadConfiguration Parameter { get; set; }

        private async Task Continue()
        {
            // Stored before any other check, so the reminders opt-out is kept even when no
            // configuration or no files result.
            _userPreferences.DoNotShowUploadRemindersAgain = DoNotShowAgain;

            var uploadConfiguration = Parameter;

            if (uploadConfiguration == null)
            {
                return;
            }

            // Reads the saved instructions preference. When true, the instructions screen is
            // bypassed and its file picking and routing are repeated below. Changes to that
            // routing must be made in both places to keep the paths consistent.
            if (_userPreferences.DoNotShowUploadInstructionsAgain)
            {
                // Picks files by upload type with no extension filter, the same call the
                // instructions screen makes.
                uploadConfiguration.Files = await _fileSystem.OpenFiles(uploadConfiguration.Type);

                // A cancelled or empty selection ends here, leaving the user on the reminders
                // screen with nothing uploaded.
                if (!uploadConfiguration.Files.Any())
                {
                    return;
                }

                switch (uploadConfiguration.Type)
                {
                    case UploadType.Game:
                        // A missing Game sends null as the league id, and the service's answer
                        // chooses between the high-school and general game details screens.
                        if (_sportConfigService.IsHighSchoolBasketballLeague(uploadConfiguration.Game?.LeagueID))
                        {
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

                    // Box score and play-by-play uploads are created at once and the user is
                    // returned home, with no details step.
                    case UploadType.BoxScoreOrPlayByPlay:
                        StartUpload(uploadConfiguration);
                        break;
                }
            }
            else
            {
                // Passes Parameter rather than the local copy. Both refer to the same
                // configuration, which the instructions screen receives without Files set.
                _navigation.NavigateTo<UploadInstructionsViewModel, UploadConfiguration>(Parameter);
            }
        }

        private void StartUpload(UploadConfiguration uploadConfiguration)
        {
            if (uploadConfiguration == null)
            {
                return;
            }

            // Registers the upload, then pops back to the home view model.
            _uploadService.CreateUpload(uploadConfiguration);

            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
