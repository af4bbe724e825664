namespace Pelberia.Client.Controls.Avalonia.DragDrop;

/// <summary>
/// Represents the position of a drop target relative to a dragged item.
/// </summary>
public enum DropPosition
{
    /// <summary>
    /// The drop position is before the dragged item.
    /// </summary>
    Before = 0x1,

    /// <summary>
    /// The drop position is inside the target item.
    /// </summary>
    Inside = 0x2,

    /// <summary>
    /// The drop position is after the dragged item.
    /// </summary>
    After = 0x4,

    /// <summary>
    /// The position of the item being dragged is unknown.
    /// </summary>
    Undefined = 0x8
}
