/*
 * Wraps an EditsFolder as model state and exposes its Id, Title and ParentFolder for IFolderState,
 * read from the wrapped data on each access.
 */
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data;

public class EditsFolderState : ModelState<EditsFolder> , IFolderState
{
    public string Id => Data.Id;
    public string Title => Data.Title;
    public DocumentRef? ParentFolder => Data.ParentFolder;

    public EditsFolderState(EditsFolder data) : base(data)
    {  
    }
}
