/*
 * Sets the parent of an editor folder: the folder id and the parent id.
 */
namespace LanvaLix.Editor {

    public sealed class SetEditorFolderParentRequest {
        public string Id { get; set; }
        public string ParentId { get; set; }
    }

}
