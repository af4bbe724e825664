/*
 * Holds where a drop would land and the item currently under the pointer, both fixed when created.
 */
namespace Pelberia.Client.Skia.Interfaces;

public class DropData
{
    public DropPosition DropPosition { get; }

    public object? CurrentDraggedOverItem { get; }

    public DropData(DropPosition position, object? draggedOverItem)
    {
        DropPosition = position;
        CurrentDraggedOverItem = draggedOverItem;
    }
}
