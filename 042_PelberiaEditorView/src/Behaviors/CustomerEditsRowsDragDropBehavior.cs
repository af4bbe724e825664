/*
 * Uses the base grid drag-and-drop behavior for customer edit rows unchanged.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class CustomerEditsRowsDragDropBehavior : GridViewDragDropBehavior<CustomerEditRowViewModel>
    {
    }
}
