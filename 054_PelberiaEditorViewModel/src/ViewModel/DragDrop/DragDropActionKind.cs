/*
 * Says whether a drag-and-drop copies or moves its items.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.DragDrop;

public enum DragDropActionKind
{
    Copy,
    Move
}
