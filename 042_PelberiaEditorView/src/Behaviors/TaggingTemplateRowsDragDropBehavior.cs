/*
 * Grid view drag and drop for tagging template rows, with no overrides to the base.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.View.Behaviors {
    public class TaggingTemplateRowsDragDropBehavior : GridViewDragDropBehavior<TaggingTemplateRowViewModel> {
    }
}
