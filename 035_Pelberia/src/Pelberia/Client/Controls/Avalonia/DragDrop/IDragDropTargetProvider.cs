namespace Pelberia.Client.Controls.Avalonia.DragDrop;

/// <summary>
/// Provides a mechanism to retrieve an object that serves as a drag-and-drop target.
/// </summary>
public interface IDragDropTargetProvider
{
    /// <summary>
    /// Retrieves the object that can serve as a drag-and-drop target.
    /// </summary>
    /// <returns>The object that can serve as a drag-and-drop target.</returns>
    object? GetDragDropTarget();
}
