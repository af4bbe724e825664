/*
 * GridView drag behavior carrying items of this game drag-data type.
 */
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;

namespace Pelberia.Editor.View.Behaviors
{
    public class SacsGameDragDropBehavior : GridViewDragDropBehavior<SacsGameDragDropData>
    {
    }
}
