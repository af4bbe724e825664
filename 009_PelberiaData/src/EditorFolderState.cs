using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data;

/// <summary>
/// Client state of an editor folder.
/// </summary>
public class EditorFolderState : ModelState<EditorFolder>, IFolderState
{
    public string Id => Data.Id;
    public string Title => Data.Title;
    public DocumentRef? ParentFolder => Data.ParentFolder;

    public EditorFolderState(EditorFolder data) : base(data)
    {
    }
}
