using Avalonia.Input;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using DropData = Pelberia.Client.Controls.Avalonia.DragDrop.DropData;
using DropPosition = Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition;
using SkiaDropData = Pelberia.Client.Skia.Interfaces.DropData;
using SkiaDropPosition = Pelberia.Client.Skia.Interfaces.DropPosition;

namespace Pelberia.Editor.View.Behaviors
{
    /// <summary>
    /// Drag and drop on a Skia presenter: the Avalonia drag events go to the presenter's canvas view
    /// (IDragInteractive) in canvas coordinates, with the dragged data; the view's drop position and
    /// item become the drop data the view model (Target) checks and accepts.
    /// </summary>
    public abstract class SkiaDragDropBehavior<TPresenter, TDragData> : DragDropBehaviorBase<TPresenter, TDragData>
        where TPresenter : BitmapViewPresenter
        where TDragData : DragData
    {
        protected IDragInteractive? DragInteractive => (AssociatedObject as IDragInteractiveHost)?.DragInteractive;

        protected override bool CanInitiateDrag(InitiateDragData initiateDragData)
        {
            return DragAdapterBehaviorBase<TPresenter, TDragData>.CanViewInitiateDrag(AssociatedObject, DragInteractive, initiateDragData);
        }

        protected override void OnDragEnter(object? sender, DragEventArgs e)
        {
            DragInteractive?.DragEnter(ToDragEventData(e));
            base.OnDragEnter(sender, e);
        }

        protected override DropData DragOver(DragEventArgs e)
        {
            var viewDrop = DragInteractive?.DragOver(ToDragEventData(e));
            var dropData = new DropData(
                ToDropPosition(viewDrop),
                viewDrop is TimelineDropData { DropInGroupsArea: true },
                viewDrop?.CurrentDraggedOverItem);
            CanDrop(e, dropData);
            e.Handled = true;
            return dropData;
        }

        protected override void OnDragLeave(object? sender, EventArgs e)
        {
            DragInteractive?.DragLeave();
            base.OnDragLeave(sender, e);
        }

        protected override void OnDrop(object? sender, DragEventArgs e)
        {
            DragInteractive?.Drop(ToDragEventData(e));
            base.OnDrop(sender, e);
        }

        private DragEventData ToDragEventData(DragEventArgs e)
        {
            var location = DragAdapterBehaviorBase<TPresenter, TDragData>.ToCanvasPoint(AssociatedObject!, e.GetPosition(AssociatedObject));
            return new DragEventData(e.KeyModifiers.ToModifiers(), location, GetDraggedData(e)!);
        }

        /// <summary>
        /// No answer from the view means the drop has no place yet.
        /// </summary>
        private static DropPosition ToDropPosition(SkiaDropData? viewDrop) => viewDrop?.DropPosition switch
        {
            SkiaDropPosition.Before => DropPosition.Before,
            SkiaDropPosition.After => DropPosition.After,
            SkiaDropPosition.Inside => DropPosition.Inside,
            _ => DropPosition.Undefined,
        };
    }
}
