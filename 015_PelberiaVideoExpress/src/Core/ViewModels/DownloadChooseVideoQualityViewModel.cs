/*
 * Last step of a download flow: the user picks HD or SD. That choice is written to Parameter.IsHD,
 * Parameter then goes to the download service, and navigation returns to the home screen. Both
 * download commands share StartDownload and differ only in the flag they pass.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class DownloadChooseVideoQualityViewModel : ReactiveObject, IRoutableDownloadViewModel, IRoutableViewModelWithParameter<DownloadConfiguration>
    {
        private INavigationService _navigation;
        private IDownloadService _downloadService;

        public DownloadChooseVideoQualityViewModel(IScreen screen, INavigationService navigation, IDownloadService downloadService)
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
            _downloadService = downloadService;

            HostScreen = screen;

            DownloadHDVideoCommand = ReactiveCommand.Create(() => StartDownload(true));
            DownloadSDVideoCommand = ReactiveCommand.Create(() => StartDownload(false));
            CancelCommand = ReactiveCommand.Create(() => _navigation.NavigateBackTo<HomeScreenViewModel>());
            NavigateBackCommand = ReactiveCommand.Create(_navigation.NavigateBack);
        }

        public ICommand DownloadHDVideoCommand { get; }
        public ICommand DownloadSDVideoCommand { get; }
        public ICommand NavigateBackCommand { get; }
        public ICommand CancelCommand { get; }

        public string UrlPathSegment => "Download/ChooseVideoQuality";

        public IScreen HostScreen { get; }

        public DownloadConfiguration Parameter { get; set; }

        /// <summary>
        /// Parameter must be set before either command runs, since IsHD is written onto it directly
        /// and the same object is handed to Download.
        /// </summary>
        private void StartDownload(bool isHD)
        {
            Parameter.IsHD = isHD;

            _downloadService.Download(Parameter);
            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
