/*
 * Grants one user one permission type on an app storage entry.
 */
namespace LanvaLix.Config {

    public class AppStoragePermission {
        public string UserId { get; set; }
        public PermissionType Type { get; set; }
    }

}
