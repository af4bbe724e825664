using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// DropTarget view model that wants to perform template related actions.
/// </summary>
public interface IDropTargetHandlerForTaggingTemplates
{
    /// <summary>
    /// id, destination
    /// </summary>
    public Func<IEnumerable<TaggingTemplateRef>, string, Task<bool>> MoveTaggingTemplatesToFolderFunc { get; set; }
}
