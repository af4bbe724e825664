/*
 * Sets which users get read-only access and which get read-write access to one edit.
 */
namespace LanvaLix.Editor {

    public sealed class SetSharedWithRequest {
        public string EditId { get; set; }
        public string[] UsersReadOnly { get; set; }
        public string[] UsersReadWrite { get; set; }
    }

}
