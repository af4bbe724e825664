/*
 * Drives the start menu. Each of its four commands sends the user to one screen through the
 * navigation service: upload, download, sending a film-exchange invite, or the home screen.
 */
using System;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Services;
using Pelberia.VideoExpress.Model.Models;

#nullable enable

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class StartMenuViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// All three dependencies are required, and each null one throws ArgumentNullException. The
        /// windowManager is checked but not kept.
        /// </summary>
        public StartMenuViewModel(IScreen screen, INavigationService navigation, IAppWindowManager windowManager)
        {
            if (screen is null)
            {
                throw new ArgumentNullException(nameof(screen));
            }

            if (navigation is null)
            {
                throw new ArgumentNullException(nameof(navigation));
            }

            if (windowManager is null)
            {
                throw new ArgumentNullException(nameof(windowManager));
            }

            HostScreen = screen;

            // The lambdas capture navigation directly rather than a field, and each one opens a
            // fixed target view model.
            StartUploadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<UploadChooseTypeViewModel>());
            StartDownloadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<DownloadChooseTypeViewModel>());
            SendFilmExchangeInviteCommand = ReactiveCommand.Create(() => navigation.NavigateTo<SendFilmExchangeInviteViewModel>());
            ContinueToHomeScreenCommand = ReactiveCommand.Create(() => navigation.NavigateTo<HomeScreenViewModel>());
        }

        public ICommand StartUploadCommand { get; }

        public ICommand StartDownloadCommand { get; }

        public ICommand SendFilmExchangeInviteCommand { get; }

        public ICommand ContinueToHomeScreenCommand { get; }

        /// <summary>
        /// The route segment under which the host screen registers this view model.
        /// </summary>
        public string UrlPathSegment => "StartMenu";

        public IScreen HostScreen { get; }
    }
}
