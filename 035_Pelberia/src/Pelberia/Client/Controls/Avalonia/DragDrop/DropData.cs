/*
 * Fixed description of where a drop lands: the position, the item under the pointer, and whether
 * to drop as a group. Only the preferred action stays settable.
 */
namespace Pelberia.Client.Controls.Avalonia.DragDrop;

#nullable enable

public class DropData
{
    public DropPosition DropPosition { get; }
    public object? DraggedOverItem { get; }
    public bool DropAsGroup { get; }
    /// <summary>
    /// Null lets CanDrop fall back to its own default effect.
    /// </summary>
    public DragDropActionKind? PreferredDragDropActionKind { get; set; }
    
    public DropData(DropPosition dropPosition, bool dropAsGroup, object? draggedOverItem = null)
    {
        DropPosition = dropPosition;
        DraggedOverItem = draggedOverItem;
        DropAsGroup = dropAsGroup;
    }
}
