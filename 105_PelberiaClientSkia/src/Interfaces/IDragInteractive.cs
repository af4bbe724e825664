using SkiaSharp;

namespace Pelberia.Client.Skia.Interfaces
{
    /// <summary>
    /// Specifies where a dragged item should be placed relative to a drop target.
    /// </summary>
    public enum DropPosition
    {
        /// <summary>
        /// Indicates that the dragged item should be placed before the target item.
        /// </summary>
        Before,

        /// <summary>
        /// Indicates that the dragged item should be placed after the target item.
        /// </summary>
        After,

        /// <summary>
        /// Indicates that the dragged item should be placed inside the target item.
        /// </summary>
        Inside
    }
    /// <summary>
    /// Drop target contract. DragEnter is called first, then DragOver repeatedly, and finally Drop
    /// or DragLeave.
    /// </summary>
    public interface IDragInteractive
    {
        /// <summary>
        /// Determines whether the drag operation can start.
        /// </summary>
        /// <returns>True if dragging is allowed; otherwise, false.</returns>
        bool CanInitiateDrag(DragEventData args);

        /// <summary>
        /// Called when the dragged item enters the target area.
        /// </summary>
        void DragEnter(DragEventData args);

        /// <summary>
        /// Called continuously while the item is dragged over the target area.
        /// </summary>
        /// <param name="mouseData">Event data containing drag position and context.</param>
        /// <returns>Drop information for the current position.</returns>
        DropData DragOver(DragEventData mouseData);

        /// <summary>
        /// Called when the item is dropped onto the target area.
        /// </summary>
        /// <param name="mouseData">Event data containing drop position and context.</param>
        void Drop(DragEventData mouseData);

        /// <summary>
        /// Called when the dragged item leaves the target area.
        /// </summary>
        void DragLeave();
    }
}
