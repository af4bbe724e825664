/*
 * Lists videos that are not tied to a game and downloads the one the user picks. The constructor
 * starts LoadVideos, which fills NonGameVideos newest first by Date. Download is enabled only
 * while SelectedNonGameVideo is set. StartDownload writes that video's IDs into Parameter, hands
 * it to the download service and returns to the home screen. DownloadChooseTypeViewModel reaches
 * this screen with a DownloadConfiguration whose Type is NonGame.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class DownloadChooseNonGameVideoViewModel : ReactiveObject, IRoutableDownloadViewModel, IRoutableViewModelWithParameter<DownloadConfiguration>
    {
        private readonly INavigationService _navigation;
        private readonly IDownloadService _downloadService;

        public DownloadChooseNonGameVideoViewModel(IScreen screen,
                                               IDataService dataService,
                                               INavigationService navigation,
                                               IDownloadService downloadService)
        {
            if (screen == null)
            {
                throw new System.ArgumentNullException(nameof(screen));
            }

            if (navigation == null)
            {
                throw new System.ArgumentNullException(nameof(navigation));
            }

            _navigation = navigation;
            _dataService = dataService;
            _downloadService = downloadService;

            HostScreen = screen;

            var canDownload = this.WhenAnyValue(x => x.SelectedNonGameVideo).Select(video => video != null);
            DownloadCommand = ReactiveCommand.Create(StartDownload, canDownload);
            CancelCommand = ReactiveCommand.Create(() => _navigation.NavigateBackTo<HomeScreenViewModel>());
            NavigateBackCommand = ReactiveCommand.Create(_navigation.NavigateBack);

            // LoadVideos is started but not awaited, so the constructor returns while the list is
            // still empty.
            LoadVideos();
        }

        public ICommand DownloadCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand NavigateBackCommand { get; }

        private ObservableCollection<VideoModel> _NonGameVideos;
        public ObservableCollection<VideoModel> NonGameVideos
        {
            get => _NonGameVideos;
            set { this.RaiseAndSetIfChanged(ref _NonGameVideos, value); }
        }

        private VideoModel _SelectedNonGameVideo;
        public VideoModel SelectedNonGameVideo
        {
            get => _SelectedNonGameVideo;
            set { this.RaiseAndSetIfChanged(ref _SelectedNonGameVideo, value); }
        }

        public string UrlPathSegment => "Download/ChooseNonGameVideo";

        public IScreen HostScreen { get; }

        private IDataService _dataService { get; set; }

        public DownloadConfiguration Parameter { get; set; }

        private async Task LoadVideos()
        {
            // The selection and the list are cleared before the fetch. A null result leaves
            // NonGameVideos null and the Download command disabled.
            SelectedNonGameVideo = null;
            NonGameVideos = null;
            var videos = await _dataService.GetUploadedNonGameVideos();

            if (videos != null)
            {
                NonGameVideos = new ObservableCollection<VideoModel>(videos.OrderByDescending(v => v.Date));
            }
        }

        private void StartDownload()
        {
            if (SelectedNonGameVideo == null)
            {
                return;
            }

            // Unlike the raw video screen, Parameter itself is changed and passed on rather than a
            // copy, and only one video is downloaded.
            Parameter.GameID = SelectedNonGameVideo.GameID;
            Parameter.UploadJobID = SelectedNonGameVideo.UploadJobID;

            _downloadService.Download(Parameter);
            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
