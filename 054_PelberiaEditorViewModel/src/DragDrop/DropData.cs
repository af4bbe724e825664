/*
 * Describes where a drop lands relative to the item under the pointer and whether the dragged
 * items drop as a group. Only the preferred copy-or-move kind can change after construction.
 */
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;

namespace Pelberia.Editor.ViewModel.DragDrop;

public class DropData
{
    public DropPosition DropPosition { get; }

    public object? DraggedOverItem { get; }

    public bool DropAsGroup { get; }

    public DragDropActionKind? PreferredDragDropActionKind { get; set; }

    public DropData(DropPosition dropPosition, bool dropAsGroup, object? draggedOverItem = default)
    {
        DropPosition = dropPosition;
        DraggedOverItem = draggedOverItem;
        DropAsGroup = dropAsGroup;
    }
}
