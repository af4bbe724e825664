/*
 * Lets the user pick one or more raw videos of a game and queues a download for each. Setting
 * Parameter starts LoadData, which fills GameRawVideos from the data service for Parameter.GameID
 * and preselects the first entry. The Download command stays disabled until SelectedGameRawVideos
 * holds at least one item. StartDownload then sends one configuration per selected video and
 * returns to the home screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.Services;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class DownloadChooseGameRawVideoViewModel : ReactiveObject, IRoutableDownloadViewModel, IRoutableViewModelWithParameter<DownloadConfiguration>, IActivatableViewModel
    {
        private readonly INavigationService _navigation;
        private readonly IDataService _dataService;
        private readonly IDownloadService _downloadService;
        private readonly IConfigurationService _configuration;
        private readonly ICameraAngleService _cameraAngleService;

        private DownloadConfiguration _parameter;

        public ObservableCollection<GameRawVideoModel> GameRawVideos { get; } = new ObservableCollection<GameRawVideoModel>();

        public ObservableCollection<GameRawVideoModel> SelectedGameRawVideos { get; } = new ObservableCollection<GameRawVideoModel>();

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        public DownloadChooseGameRawVideoViewModel(
            IScreen screen,
            INavigationService navigation,
            IDataService dataService,
            IDownloadService downloadService,
            IConfigurationService configuration,
            ICameraAngleServiceFactory cameraAngleServiceFactory)
        {
            CommonContract.RequiresArgumentNotNull(navigation != null, "navigation");
            CommonContract.RequiresArgumentNotNull(dataService != null, "dataService");
            CommonContract.RequiresArgumentNotNull(downloadService != null, "downloadService");
            CommonContract.RequiresArgumentNotNull(configuration != null, "configuration");
            CommonContract.RequiresArgumentNotNull(cameraAngleServiceFactory != null, "cameraAngleServiceFactory");

            _navigation = navigation;
            _dataService = dataService;
            _downloadService = downloadService;
            _configuration = configuration;

            // The camera angle service is fetched from the factory once, here, and kept for the
            // view model's lifetime; IsMultiAngle reads from it on each access.
            _cameraAngleService = cameraAngleServiceFactory.GetService();

            HostScreen = screen;

            // The can-execute follows the Count of SelectedGameRawVideos, so the command turns on
            // as soon as one video is selected. It turns off again when the list empties, for
            // example while LoadData clears it.
            DownloadCommand = ReactiveCommand.Create(StartDownload, SelectedGameRawVideos.WhenAnyValue(c => c.Count, c => c > 0));
            CancelCommand = ReactiveCommand.Create(() => _navigation.NavigateBackTo<HomeScreenViewModel>());
            NavigateBackCommand = ReactiveCommand.Create(_navigation.NavigateBack);

            this.WhenActivated((System.Reactive.Disposables.CompositeDisposable _) =>
            {
            });
        }

        public ICommand DownloadCommand { get; }

        public ICommand NavigateBackCommand { get; }

        public ICommand CancelCommand { get; }

        public string UrlPathSegment => "Download/ChooseGameRawVideo";

        public IScreen HostScreen { get; }

        public DownloadConfiguration Parameter
        {
            get => _parameter;
            set
            {
                // The field is stored before LoadData runs because LoadData reads
                // Parameter.GameID. The returned task is not awaited, so the setter returns before
                // the list is filled.
                _parameter = value;
                LoadData();
            }
        }

        public bool IsMultiAngle => _cameraAngleService.IsMultiAngle;

        private async Task LoadData()
        {
            // Both lists are cleared first so a second Parameter leaves no entries of the earlier
            // game behind. A null or empty result leaves both lists empty and the command
            // disabled.
            SelectedGameRawVideos.Clear();
            GameRawVideos.Clear();

            var gameRawVideos = await _dataService.GetGameRawVideos(Parameter.GameID);

            if (gameRawVideos != null && gameRawVideos.Any())
            {
                foreach (var gameRawVideo in gameRawVideos)
                {
                    GameRawVideos.Add(gameRawVideo);
                }

                // Preselecting the first video lets a game with a single raw video be downloaded
                // without any further choice.
                SelectedGameRawVideos.Add(GameRawVideos.First());
            }
        }

        private void StartDownload()
        {
            if (!SelectedGameRawVideos.Any())
            {
                return;
            }

            foreach (var gameRawVideo in SelectedGameRawVideos)
            {
                // Each selected video works on Parameter.Copy() rather than Parameter, with its
                // own UploadJobID and GameID. For three selected videos this makes three Download
                // calls.
                var configuration = Parameter.Copy();
                configuration.UploadJobID = gameRawVideo.UploadJobID;
                configuration.GameID = gameRawVideo.GameID;

                _downloadService.Download(configuration);
            }

            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
