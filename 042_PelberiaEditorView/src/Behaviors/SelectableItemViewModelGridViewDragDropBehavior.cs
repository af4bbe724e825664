/*
 * GridView drag behavior for selectable item view model rows.
 */
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Behaviors
{
    public class SelectableItemViewModelGridViewDragDropBehavior : GridViewDragDropBehavior<SelectableItemViewModel> { }
}
