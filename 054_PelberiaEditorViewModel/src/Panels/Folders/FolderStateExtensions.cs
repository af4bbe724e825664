using Pelberia.Data;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// The folder services' forms of a loaded folder and of an edit listed in a folder.
/// </summary>
public static class FolderStateExtensions
{
    public static EditorFolderState GetNewState(this EditorFolder editorFolder) => new(editorFolder);

    public static DocumentRef AsDocumentRef(this CustomerEditState edit) =>
        new() { Id = edit.Data.Id, Iid = edit.Data.Iid };
}
