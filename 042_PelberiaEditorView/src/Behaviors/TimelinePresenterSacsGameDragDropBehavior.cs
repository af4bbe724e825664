/*
 * Skia-based timeline drag and drop for game data selections. The timeline never starts a drag of
 * these, because CanInitiateDrag returns false.
 */
using Avalonia;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;

namespace Pelberia.Editor.View.Behaviors
{
    public class TimelinePresenterSacsGameDragDropBehavior : SkiaDragDropBehavior<TimelinePresenter, ItemsSelectionData<SacsGameDragDropData>>
    {
        protected override bool CanInitiateDrag(InitiateDragData initiateDragData)
        {
            return false;
        }
    }
}
