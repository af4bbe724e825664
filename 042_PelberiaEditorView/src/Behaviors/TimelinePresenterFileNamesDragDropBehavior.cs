/*
 * Timeline drag and drop for file name lists. Dragged data is read as file names from the event,
 * the reported drag source is the behavior's own Target, and no drag ever starts from the
 * timeline.
 */
using Avalonia.Input;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Editor.View.Behaviors
{
    public class TimelinePresenterFileNamesDragDropBehavior : SkiaDragDropBehavior<TimelinePresenter, FileNamesListData>
    {
        protected override FileNamesListData? GetDraggedData(DragEventArgs e)
        {
            return GetDraggedFileNames(e);
        }

        protected override IDragDropTarget? GetDragSource(DragEventArgs e)
        {
            return Target;
        }

        protected override bool CanInitiateDrag(InitiateDragData initiateDragData)
        {
            return false;
        }
    }
}
