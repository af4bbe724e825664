namespace Pelberia.Client.Controls.Avalonia.DragDrop;

/// <summary>
/// Represents the action kind for a drag-and-drop operation.
/// </summary>
public enum DragDropActionKind
{
    /// <summary>
    /// Indicates that the action is to copy the item being dragged.
    /// </summary>
    Copy,

    /// <summary>
    /// Indicates that the action is to move the item being dragged.
    /// </summary>
    Move
}
