/*
 * Drives the screen where a user picks what to download for a game video: full game segments, raw
 * video or game data. A DownloadConfiguration arrives through Parameter, which also sets
 * SelectedGameVideo and so refreshes the visibility flags. Each command stamps a DownloadType on
 * Parameter, then either navigates onward with Parameter.Copy() or starts downloads and returns
 * home, so Parameter must be set first.
 */
using Serilog;
using Splat;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;


namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class DownloadChooseVideoTypeViewModel : ReactiveObject, IRoutableDownloadViewModel, IRoutableViewModelWithParameter<DownloadConfiguration>
    {
        private readonly INavigationService _navigation;
        private readonly IDownloadService _downloadService;
        private readonly ISportConfigService _sportConfigService;

        public DownloadChooseVideoTypeViewModel(IScreen screen, INavigationService navigation, IDownloadService downloadService, ISportConfigService sportConfigService)
        {
            if (screen == null) throw new ArgumentNullException("screen");
            if (navigation == null) throw new ArgumentNullException("navigation");
            this._navigation = navigation;
            this._downloadService = downloadService;
            this._sportConfigService = sportConfigService;
            this.HostScreen = screen;

            this.FullGameDownloadCommand = ReactiveCommand.Create(GoChooseVideoQuality);
            this.RawVideoDownloadCommand = ReactiveCommand.Create(GoChooseGameRawVideo);
            this.DataDownloadCommand = ReactiveCommand.Create(GoChooseGameData);
            this.CancelCommand = ReactiveCommand.Create(() => { return this._navigation.NavigateBackTo<HomeScreenViewModel>(); });
            this.NavigateBackCommand = ReactiveCommand.Create<Task>(this._navigation.NavigateBack);
        }

        public ICommand FullGameDownloadCommand { get; }
        public ICommand RawVideoDownloadCommand { get; }
        public ICommand DataDownloadCommand { get; }
        public ICommand NavigateBackCommand { get; }
        public ICommand CancelCommand { get; }

        private GameVideoModel _SelectedGameVideo;
        public GameVideoModel SelectedGameVideo
        {
            get { return _SelectedGameVideo; }
            set
            {
                // RaiseAndSetIfChanged notifies only on a real change, but both visibility flags
                // are always raised because they are computed from this value.
                this.RaiseAndSetIfChanged(ref _SelectedGameVideo, value);
                this.RaisePropertyChanged("ShowFullGameDownload");
                this.RaisePropertyChanged("ShowFullGameScheduleDownload");
            }
        }

        public bool ShowFullGameDownload
        {
            // False with no video or when the sport config disables full-game downloads; otherwise
            // exactly one of this and ShowFullGameScheduleDownload is true, split on
            // HasFullGameUploads.
            get { return this.SelectedGameVideo != null && this._sportConfigService.GetConfig().FullGameDownloads && SelectedGameVideo.HasFullGameUploads; }
        }
        public bool ShowFullGameScheduleDownload
        {
            get { return this.SelectedGameVideo != null && this._sportConfigService.GetConfig().FullGameDownloads && !SelectedGameVideo.HasFullGameUploads; }
        }

        public string UrlPathSegment
        {
            get { return "Download/ChooseVideoType"; }
        }

        public IScreen HostScreen { get; }

        private DownloadConfiguration _Parameter { get; set; }
        public DownloadConfiguration Parameter
        {
            get { return _Parameter; }
            set
            {
                _Parameter = value;
                // Reads GameVideo from the new value, so assigning null throws here; the
                // SelectedGameVideo setter then refreshes both flags.
                this.SelectedGameVideo = _Parameter.GameVideo;
            }
        }

        private void GoChooseVideoQuality()
        {
            // Type is written on the shared Parameter itself, so the last chosen type remains on
            // it after navigating back.
            Parameter.Type = DownloadType.GameSegments;
            this._navigation.NavigateTo<DownloadChooseVideoQualityViewModel, DownloadConfiguration>(Parameter.Copy());
        }
        private void GoChooseGameRawVideo()
        {
            Parameter.Type = DownloadType.GameRaw;
            // Only when raw uploads exist does the user go on to choose one; otherwise the
            // download starts at once and navigation returns home.
            if(this.SelectedGameVideo.HasRawUploads) this._navigation.NavigateTo<DownloadChooseGameRawVideoViewModel, DownloadConfiguration>(Parameter.Copy());
            else
            {
                this._downloadService.Download(Parameter.Copy());
                this._navigation.NavigateBackTo<HomeScreenViewModel>();
            }
        }
        private void GoChooseGameData()
        {
            Parameter.Type = DownloadType.Data;

            // BoxScoreID is comma-separated, so "12,34" gives two entries; each entry that
            // TryParseInt maps to a nonzero value starts its own download with that UploadJobID.
            foreach (int id in SelectedGameVideo.BoxScoreID.Split(',').Select(x => x.TryParseInt(0)).Where(x => x != 0).ToList())
            {
                DownloadConfiguration config = Parameter.Copy();
                config.UploadJobID = id;
                this._downloadService.Download(config);
            }

            // Returns home once, after all downloads have started, even when no id passed the
            // filter.
            this._navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
