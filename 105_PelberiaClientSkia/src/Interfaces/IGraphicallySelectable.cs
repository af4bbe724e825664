using SkiaSharp;

namespace Pelberia.Client.Skia.Interfaces
{
    /// <summary>
    /// This interface is used for entities that can be selected on the canvas.
    /// When a shape is selectable, it means that an operation can be performed on the selected shapes.
    /// </summary>
    public interface IGraphicallySelectable
    {
        /// <summary>
        /// Sets the selection status of a shape
        /// </summary>
        /// <param name="isSelected">True, if the shape is selected</param>
        void SetSelection(bool isSelected);

        /// <summary>
        /// Returns true if the shape fits within the selection area.
        /// </summary>
        /// <param name="selectionArea"></param>
        /// <returns></returns>
        bool IsSelectedByArea(SKRect selectionArea);
    }
}
