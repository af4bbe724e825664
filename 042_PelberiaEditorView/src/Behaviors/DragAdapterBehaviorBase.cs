using Avalonia;
using Avalonia.Controls;
using Avalonia.Skia;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.View.Behaviors
{
    /// <summary>
    /// A Skia presenter whose canvas view takes part in drag and drop.
    /// </summary>
    public interface IDragInteractiveHost
    {
        /// <summary>
        /// The presenter's canvas view, when it handles drags.
        /// </summary>
        IDragInteractive? DragInteractive { get; }
    }

    /// <summary>
    /// Starts Avalonia drags from a Skia presenter: a drag begins only where the canvas view under
    /// the pointer allows it (IDragInteractive.CanInitiateDrag), besides the base checks of distance
    /// and the view model's consent.
    /// </summary>
    public abstract class DragAdapterBehaviorBase<TPresenter, TDragData> : DragBehaviorBase<TPresenter, TDragData>
        where TPresenter : BitmapViewPresenter
        where TDragData : DragData
    {
        protected IDragInteractive? DragInteractive => (AssociatedObject as IDragInteractiveHost)?.DragInteractive;

        protected override bool CanInitiateDrag(InitiateDragData initiateDragData)
        {
            return CanViewInitiateDrag(AssociatedObject, DragInteractive, initiateDragData);
        }

        /// <summary>
        /// Asks the canvas view at the press point, in canvas coordinates (view pixels over CanvasScale).
        /// </summary>
        internal static bool CanViewInitiateDrag(TPresenter? presenter, IDragInteractive? view, InitiateDragData initiateDragData)
        {
            if (presenter is null || view is null)
                return false;

            var location = ToCanvasPoint(presenter, initiateDragData.Location);
            return view.CanInitiateDrag(new DragEventData(initiateDragData.ModifierKeys, location, null!));
        }

        internal static SkiaSharp.SKPoint ToCanvasPoint(TPresenter presenter, Point location)
        {
            return new Point(location.X / presenter.CanvasScale, location.Y / presenter.CanvasScale).ToSKPoint();
        }
    }
}
