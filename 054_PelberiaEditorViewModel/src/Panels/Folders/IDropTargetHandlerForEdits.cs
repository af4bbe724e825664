using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// DropTarget view model that wants to perform edit related actions.
/// </summary>
public interface IDropTargetHandlerForEdits
{
    /// <summary>
    /// Moves the given edits to a folder id and returns whether the move succeeded; set by the
    /// owning view model.
    /// </summary>
    public Func<IEnumerable<CustomerEditState>, string, Task<bool>> MoveEditsToFolderFunc { get; set; }
}
