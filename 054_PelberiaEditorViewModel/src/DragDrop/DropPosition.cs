/*
 * Positions a drop can take; each value is a separate bit.
 */
namespace Pelberia.Editor.ViewModel.DragDrop;

public enum DropPosition
{
    Before = 0b01,
    Inside = 0b10,
    After = 0b100,
    Undefined = 0b1000
}
