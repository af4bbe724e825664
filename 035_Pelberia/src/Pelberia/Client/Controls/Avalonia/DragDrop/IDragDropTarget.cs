namespace Pelberia.Client.Controls.Avalonia.DragDrop;

/// <summary>
/// A control's drag-and-drop target of any data type, as the drag payload names its source.
/// </summary>
public interface IDragDropTarget
{
}

/// <summary>
/// Represents a drag-and-drop target for a specific type of data.
/// </summary>
/// <typeparam name="TData">The type of data that the drag-drop target can handle.</typeparam>
public interface IDragDropTarget<TData> : IDragDropTarget
{
    /// <summary>
    /// Retrieves the drag data associated with the specified data.
    /// </summary>
    /// <param name="data">The optional drag data. The default value is null.</param>
    /// <returns>The drag data associated with the specified data.</returns>
    TData GetDragData(DragData? data = null);

    /// <summary>
    /// Determines whether dragging can be initiated with the specified data.
    /// </summary>
    /// <param name="data">The data containing the information for the dragging operation.</param>
    /// <returns>True if dragging can be initiated; otherwise, false.</returns>
    bool CanInitiateDragging(InitiateDraggingData data);

    /// <summary>
    /// Determines whether the given dragged data can be accepted at the drop location defined by the drop data.
    /// </summary>
    /// <param name="draggedData">The data being dragged.</param>
    /// <param name="dropData">The drop data representing the drop location and state. The default value is null.</param>
    /// <returns>True if the drop is allowed at the specified location; otherwise, false.</returns>
    bool CanAcceptDrop(TData draggedData, DropData? dropData = null);

    /// <summary>
    /// Asynchronously accepts a drop operation with the specified drop data and dragged items.
    /// </summary>
    /// <param name="dropData">The data representing the drop location and state.</param>
    /// <param name="draggedItems">The data being dragged that is dropped.</param>
    /// <returns>A task that represents the asynchronous operation of accepting the drop.</returns>
    Task AcceptDrop(DropData dropData, TData draggedItems);
}
