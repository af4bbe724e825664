namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// DropTarget view model that wants to perform video asset related actions.
/// </summary>
public interface IDropTargetHandlerForVideoAssets
{
    /// <summary>
    /// id, destination
    /// </summary>
    public Func<IEnumerable<string>, string, Task<bool>> MoveVideoAssetsToFolderFunc { get; set; }
}
