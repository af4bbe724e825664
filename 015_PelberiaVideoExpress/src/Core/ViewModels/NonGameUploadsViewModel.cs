/*
 * Shows the user's uploaded non-game videos, newest first, and removes selected ones after a
 * Yes/No confirmation. The list loads in the constructor without being awaited, and it reloads
 * after every confirmed removal. The remove command is enabled only while SelectedNonGameVideos
 * holds at least one item. The items it acts on come from the IList passed as the command
 * parameter.
 */
using ReactiveUI;
using Splat;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class NonGameUploadsViewModel
        : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        private readonly INavigationService _navigation;
        private readonly IDataService _dataService;
        private readonly INotificationService _notifications;
        private ObservableCollection<VideoModel> _NonGameVideos;
        private List<VideoModel> _SelectedNonGameVideos;

        public NonGameUploadsViewModel(
            IScreen screen,
            INavigationService navigation,
            INotificationService notifications)
        {
            if (screen == null)
                throw new ArgumentNullException(nameof(screen));

            if (navigation == null)
                throw new ArgumentNullException(nameof(navigation));

            _navigation = navigation;
            _notifications = notifications;
            // The data service comes from the Splat locator rather than from a constructor
            // parameter.
            _dataService = Locator.Current.GetService<IDataService>();

            HostScreen = screen;

            // Enabling reads the SelectedNonGameVideos property, but removal works on the command
            // parameter, so the view has to keep both in step.
            IObservable<bool> IsRemoveNonGameUploadButtonEnabled = this.WhenAnyValue(
                x => x.SelectedNonGameVideos,
                (List<VideoModel> videos) => { return videos != null && videos.Count > 0; });

            RemoveSelectedItemsCommand = ReactiveCommand.Create<IList>(
                RemoveSelectedItems,
                IsRemoveNonGameUploadButtonEnabled);

            // The command's result is the Task returned by NavigateBack, and the command does not
            // await it.
            CancelCommand = ReactiveCommand.Create<Task>(navigation.NavigateBack);

            NavigateBackCommand = ReactiveCommand.Create<Task>(navigation.NavigateBack);

            // The load is not awaited. The list is filled when the call completes, and exceptions
            // from that task are logged.
            LoadVideos();
        }

        /// <summary>
        /// A null result from the data service keeps the list that is already shown. Errors are
        /// logged and never reach the user.
        /// </summary>
        private async Task LoadVideos()
        {
            try
            {
                List<VideoModel> videos = await _dataService.GetUploadedNonGameVideos(false);
                if (videos != null)
                {
                    // Building a new collection replaces the property as a whole, so
                    // RaiseAndSetIfChanged notifies the view.
                    NonGameVideos = new ObservableCollection<VideoModel>(
                        from v in videos
                        orderby v.Date descending
                        select v);
                }
            }
            catch (Exception ex)
            {
                this.Log().Error(ex.ToString());
            }
        }

        /// <summary>
        /// This method is async void, so the command cannot observe when it finishes. A null
        /// parameter, or one with no VideoModel entries, returns without showing the confirmation.
        /// </summary>
        private async void RemoveSelectedItems(IList selectedItems)
        {
            if (selectedItems == null)
            {
                return;
            }

            // OfType drops every selected entry that is not a VideoModel before the count check.
            var items = selectedItems.OfType<VideoModel>().ToList();

            if (items.Count == 0)
            {
                return;
            }

            var userResponse = await _notifications.ShowCustomMessage(
                Master.Message_RemoveUploadWarning,
                Master.Message_RemoveUploadWarning_Caption,
                MessageButtons.YesNo,
                MessageIcon.Warning);

            // A null response, such as a dismissed dialog, counts as No, and nothing is removed.
            if (userResponse.GetValueOrDefault())
            {
                // All removals run at once. If any one of them fails, the exception is logged and
                // the list is reloaded.
                try
                {
                    await Task.WhenAll(items.Select(item => _dataService.RemoveNonGameUpload(item.GameID, item.UploadJobID)));
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex.ToString());
                }
                // Reloading after a failure as well as a success means the list shows whatever
                // removals actually went through.
                await LoadVideos();
            }
        }

        public ICommand RemoveSelectedItemsCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand NavigateBackCommand { get; }

        public ObservableCollection<VideoModel> NonGameVideos
        {
            get => _NonGameVideos;
            // The setter is public, and the view also sees replacements made by LoadVideos.
            set { this.RaiseAndSetIfChanged(ref _NonGameVideos, value); }
        }

        public List<VideoModel> SelectedNonGameVideos
        {
            get => _SelectedNonGameVideos;
            set => this.RaiseAndSetIfChanged(ref _SelectedNonGameVideos, value);
        }

        public string UrlPathSegment => "NonGameUploads";

        public IScreen HostScreen { get; }
    }
}
