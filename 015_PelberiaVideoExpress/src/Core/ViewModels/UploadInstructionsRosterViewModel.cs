/*
 * Runs the roster upload step. Navigation hands in an UploadConfiguration through Parameter.
 * Continue asks the file service for roster files in xlsx or csv format. If the user picks any, it
 * passes the configuration to the upload service and returns to the home screen. Cancel returns
 * home without uploading, and the help command opens a link taken from resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
    public sealed class UploadInstructionsRosterViewModel : ReactiveObject, IRoutableViewModelWithParameter<UploadConfiguration>, IEnableLogger
    {
        private readonly INavigationService _navigation;
        private readonly IUserPreferencesService _userPreferences;
        private readonly IFileSystemService _fileSystem;
        private readonly IUploadService _uploadService;
        private readonly ISportConfigService _sportConfigService;
        /// <summary>
        /// Set by navigation through Parameter. The setter raises no change notification, so
        /// bindings are not told when it changes.
        /// </summary>
        private UploadConfiguration _parameter;

        public UploadInstructionsRosterViewModel(IScreen screen,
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

            // Continue is async, so CreateFromTask is used. Cancel captures the constructor
            // argument, which is the same instance stored in _navigation.
            ContinueCommand = ReactiveCommand.CreateFromTask(Continue);
            CancelCommand = ReactiveCommand.Create(() => navigation.NavigateBackTo<HomeScreenViewModel>());
            HelpLinkCommand = ReactiveCommand.Create(GoToHelpLink);
        }

        public ICommand ContinueCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand HelpLinkCommand { get; }

        public string UrlPathSegment => "Upload/InstructionsRoster";

        public IScreen HostScreen { get; }

        public UploadConfiguration Parameter
        {
            get => _parameter;
            set => _parameter = value;
        }

        private void GoToHelpLink()
        {
            // Starts a process with the help address held in resources. Nothing in this method
            // catches a failure from Process.Start.
            Process.Start(Resources.Master.HighSchool_HelpLink_Url);
        }
        private async Task Continue()
        {
            // The parameter is read once into a local, so the rest of the method works on one
            // configuration even if Parameter is reassigned during the await.
            var uploadConfiguration = Parameter;

            if (uploadConfiguration == null)
            {
                return;
            }

            // Filters the picker to roster spreadsheets. The extensions are passed without dots,
            // and "Rosters" is passed together with the upload type. The result replaces any
            // earlier Files on the shared configuration object.
            uploadConfiguration.Files = await _fileSystem.OpenFiles(uploadConfiguration.Type, "Rosters", new List<string> {"xlsx", "csv"});

            // An empty selection, such as a cancelled dialog, stops here. The user stays on this
            // screen and no upload is created.
            if (!uploadConfiguration.Files.Any())
            {
                return;
            }

            StartUpload(uploadConfiguration);
        }

        private void StartUpload(UploadConfiguration uploadConfiguration)
        {
            if (uploadConfiguration == null)
            {
                return;
            }

            // The upload is registered first, then the navigation stack returns to the home view
            // model and leaves this screen.
            _uploadService.CreateUpload(uploadConfiguration);

            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
