/*
 * GridView file-drop behavior for file view model rows.
 */
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;

namespace Pelberia.Editor.View.Behaviors
{
    public class ImportGridViewFileNamesDropBehavior : GridViewFileNamesDragDropBehavior<FileViewModel> {}
}
