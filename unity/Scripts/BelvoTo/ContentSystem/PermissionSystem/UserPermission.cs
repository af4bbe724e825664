using System;

namespace BelvoTo.ContentSystem.PermissionSystem
{
    /// <summary>What a participant of a session may do there; an admin's list entry shows it.</summary>
    [Flags]
    public enum UserPermission
    {
        None = 0,
        Viewer = 1,
        Admin = 2,
        Super_Admin = 4,
    }
}
