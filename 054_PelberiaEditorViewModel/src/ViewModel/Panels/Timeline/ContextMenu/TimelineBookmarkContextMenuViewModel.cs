/*
 * Builds the context menu for one timeline bookmark, with "Convert to Segment" and "Delete" items
 * backed by async commands. Both actions raise CloseRequested first, then work through the bridge
 * of the timeline content. Converting checks that a segment fits at the bookmark's position. It
 * then asks the user for a segment type in a dialog that the dependency container creates and the
 * dialog service shows. After that it creates the segment and deletes the bookmark at the same
 * time.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using SkiaSharp;


namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu
{
    public class TimelineBookmarkContextMenuViewModel : IContextMenuViewModelWithCloseRequest
    {
        private readonly BookmarkViewModel _bookmark;
        private readonly TimelineContentViewModelWithClips<global::Pelberia.Client.Controls.Timeline.TimelineViewModel> _timelineContent;
        private readonly IDependencyInjectionContainer _diContainer;
        private readonly IDialogService _dialogService;
        public event Action CloseRequested;

        public ObservableCollection<ContextMenuItemViewModel> MenuItems { get; } = new ObservableCollection<ContextMenuItemViewModel>();

        public IAsyncCommand ConvertToSegmentCommand { get; }
        public IAsyncCommand DeleteCommand { get; }
        

        public TimelineBookmarkContextMenuViewModel(BookmarkViewModel bookmark, 
            TimelineContentViewModelWithClips<global::Pelberia.Client.Controls.Timeline.TimelineViewModel> timelineContent, IDependencyInjectionContainer diContainer, 
            IDialogService dialogService)
        {
            _bookmark = bookmark;
            _timelineContent = timelineContent;
            _diContainer = diContainer;
            _dialogService = dialogService;

            ConvertToSegmentCommand = new AsyncCommand(DoConvertToSegmentAsync);
            DeleteCommand = new AsyncCommand(DoDeleteAsync);
            MenuItems.Add(new ContextMenuItemViewModel("Convert to Segment",
                ConvertToSegmentCommand));
            MenuItems.Add(new ContextMenuItemViewModel("Delete", DeleteCommand) {  IconResourceName = "TrashBin" });

        }

        private async Task DoConvertToSegmentAsync()
        {
            // Closing happens before any message box or dialog, so the menu is already gone when
            // the user is asked anything, even on the paths that return early.
            Close();

            // The bridge decides whether a segment can start at the bookmark's position. If it
            // can't, the user sees the message and nothing is created or deleted.
            if (!_timelineContent.Bridge.CanCreateTimelineSegmentAtPosition(_bookmark.Position))
            {
                _dialogService.MessageBox("Convert to Segment", "You can't create a segment that is shorter than 1 second!");
                return;
            }


            var dialog = _diContainer.CreateInstance<SelectTimelineSegmentDialogViewModel>();
            await _dialogService.NavigateToAsync(dialog);

            // The result is read only after NavigateToAsync completes, so it reflects what the
            // user chose in the dialog.
            var segmentType = dialog.GetSingleResult();

            // Cancelling the dialog, or accepting it with no type chosen, leaves the bookmark in
            // place.
            if (!dialog.Accepted || segmentType == null)
            {
                return;
            }

            // Segment creation and bookmark deletion are started together and not one after the
            // other. Task.WhenAll waits for both, and if either fails, the exception surfaces only
            // after both have finished.
            var task1 =  _timelineContent.Bridge.CreateTimelineSegmentAtPositionAsync(segmentType, _bookmark.Position, null);
            var task2 = DeleteBookmarkAsync();

            await Task.WhenAll(task1, task2);
        }

        private async Task DoDeleteAsync()
        {
            Close();
            await DeleteBookmarkAsync();
        }

        /// <summary>
        /// Shared by the Delete item and by the conversion, so both remove the bookmark through the
        /// same bridge call.
        /// </summary>
        private async Task DeleteBookmarkAsync()
        {
            await _timelineContent.Bridge.DeleteTimelineBookmarkAsync(_bookmark);
        }

        private void Close()
        {
            CloseRequested?.Invoke();
        }
        
    }
}
