/*
 * Entry screen of the download flow: it offers a game download or a non-game download, each
 * starting from a new DownloadConfiguration. The game path goes to
 * DownloadChooseGameVideoViewModel with default settings. The non-game path goes to
 * DownloadChooseNonGameVideoViewModel with Type set to NonGame. ShowNonGameDownloads hides the
 * second option for one sport.
 */
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class DownloadChooseTypeViewModel : ReactiveObject, IRoutableDownloadViewModel, IRoutableViewModelWithParameter<DownloadConfiguration>
    {
        private readonly IUserPreferencesService _userPreferences;

        public DownloadChooseTypeViewModel(IScreen screen, INavigationService navigation, IUserPreferencesService userPreferences)
        {
            if (screen == null)
            {
                throw new System.ArgumentNullException(nameof(screen));
            }

            if (navigation == null)
            {
                throw new System.ArgumentNullException(nameof(navigation));
            }

            HostScreen = screen;

            // Unlike screen and navigation, the preferences service is kept in a field because
            // ShowNonGameDownloads reads it each time it is evaluated.
            _userPreferences = userPreferences ?? throw new System.ArgumentNullException(nameof(userPreferences));

            // Each press builds a fresh configuration, so nothing chosen in an earlier run of the
            // flow carries over.
            StartGameDownloadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<DownloadChooseGameVideoViewModel, DownloadConfiguration>(new DownloadConfiguration()));
            StartNonGameDownloadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<DownloadChooseNonGameVideoViewModel, DownloadConfiguration>(new DownloadConfiguration { Type = DownloadType.NonGame }));
            NavigateBackCommand = ReactiveCommand.Create(navigation.NavigateBack);
        }

        public ICommand StartGameDownloadCommand { get; }

        public ICommand StartNonGameDownloadCommand { get; }

        public ICommand NavigateBackCommand { get; }

        public string UrlPathSegment => "Download/ChooseType";

        public IScreen HostScreen { get; }

        public DownloadConfiguration Parameter { get; set; }

        public bool ShowNonGameDownloads
        {
            get
            {
                // The sport is read on each access rather than cached. Basketball hides the
                // non-game option and every other sport shows it.
                var sport = _userPreferences.Sport;

                if (sport == Sport.Basketball)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
