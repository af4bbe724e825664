/*
 * Folder drop behavior for tagging template rows. Target is read from the data context's provider
 * on each access and is null when the data context is no provider or the item types differ.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Editor.Model.Events;
using Avalonia;

namespace Pelberia.Editor.View.Behaviors
{
    public class TaggingTemplatesFolderDropBehavior : EditsFolderDropBehavior<TaggingTemplateRowViewModel>
    {
        public override IDragDropTarget<ItemsSelectionData<TaggingTemplateRowViewModel>>? Target =>
            (AssociatedObject?.DataContext as IDragDropTargetProvider)
            ?.GetDragDropTarget() as IDragDropTarget<ItemsSelectionData<TaggingTemplateRowViewModel>>;
    }
}
