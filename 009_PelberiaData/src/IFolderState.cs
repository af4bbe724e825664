/*
 * Folder with an id, a title and a nullable parent folder reference.
 */
using LanvaLix;

namespace Pelberia.Data;

public interface IFolderState
{
    string Id { get; }

    string Title { get; }

    DocumentRef? ParentFolder { get; }
}
