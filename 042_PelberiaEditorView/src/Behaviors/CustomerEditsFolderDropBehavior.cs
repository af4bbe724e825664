/*
 * Resolves the folder drop target for customer edit rows from the attached object's DataContext,
 * giving null when no provider or a differently typed target is found.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors;

public class CustomerEditsFolderDropBehavior : EditsFolderDropBehavior<CustomerEditRowViewModel>
{
    public override IDragDropTarget<ItemsSelectionData<CustomerEditRowViewModel>>? Target => (AssociatedObject?.DataContext as IDragDropTargetProvider)?.GetDragDropTarget() as IDragDropTarget<ItemsSelectionData<CustomerEditRowViewModel>>;
}
