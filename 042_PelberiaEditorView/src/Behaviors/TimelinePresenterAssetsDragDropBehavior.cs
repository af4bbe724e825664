/*
 * Skia-based timeline drag and drop for asset selections. No drag ever starts from the timeline,
 * because CanInitiateDrag returns false.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class TimelinePresenterAssetsDragDropBehavior : SkiaDragDropBehavior<TimelinePresenter, ItemsSelectionData<AssetMediaSyncViewModel>>
    {
        protected override bool CanInitiateDrag(InitiateDragData initiateDragData)
        {
            return false;
        }
    }
}
