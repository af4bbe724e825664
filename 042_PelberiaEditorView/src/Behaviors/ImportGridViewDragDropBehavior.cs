/*
 * GridView drag behavior over file view model rows.
 */
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;

namespace Pelberia.Editor.View.Behaviors
{
    public class ImportGridViewDragDropBehavior : GridViewDragDropBehavior<FileViewModel> {}
}
