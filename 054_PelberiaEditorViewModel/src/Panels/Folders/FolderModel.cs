/*
 * Folder record whose order, name, parent id and state can be changed after creation, while Id and
 * CanDelete stay fixed once constructed.
 */
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public record FolderModel(string Id, int Order, string Name, string ParentId, bool CanDelete, IFolderState FolderState)
{
    public string Id { get; } = Id;
    public int Order { get; set; } = Order;
    public string Name { get; set; } = Name;
    public string ParentId { get; set; } = ParentId;
    public bool CanDelete { get; } = CanDelete;
    public IFolderState FolderState { get; set; } = FolderState;
}
