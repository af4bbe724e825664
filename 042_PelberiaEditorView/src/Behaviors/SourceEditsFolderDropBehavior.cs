/*
 * Folder drop behavior for source edit rows. Its target comes from the data context's provider and
 * is null when the data context is no provider or the target has another item type.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.Model.Events;
using Avalonia;

namespace Pelberia.Editor.View.Behaviors
{
    public class SourceEditsFolderDropBehavior : EditsFolderDropBehavior<SourceEditRowViewModel>
    {
        public override IDragDropTarget<ItemsSelectionData<SourceEditRowViewModel>>? Target =>
            (AssociatedObject?.DataContext as IDragDropTargetProvider)
            ?.GetDragDropTarget() as IDragDropTarget<ItemsSelectionData<SourceEditRowViewModel>>;
    }
}
