namespace Pelberia.Client.Controls.Avalonia.DragDrop;

/// <summary>
/// Represents content that can be dragged and contains metadata for the drag operation.
/// </summary>
public interface IDraggableContent
{
    /// <summary>
    /// Gets the object that represents the drag title.
    /// </summary>
    string? DragTitle { get; }

    /// <summary>
    /// Gets the descriptor that describes the draggable content.
    /// </summary>
    string? DragDescriptor { get; }

    /// <summary>
    /// Gets the content that can be dragged and dropped.
    /// </summary>
    object? Content { get; }
}
