/*
 * File-drop behavior for playlist clip rows, unchanged from the GridView base.
 */
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class PlaylistFileNamesDropBehavior : GridViewFileNamesDragDropBehavior<CustomerClipRowBaseViewModel>
    {
    }
}
