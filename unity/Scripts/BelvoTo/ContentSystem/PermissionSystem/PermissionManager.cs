using BelvoTo.InternalBackend;
using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace BelvoTo.ContentSystem.PermissionSystem
{
    /// <summary>
    /// What the signed-in user may do, from their role in the selected workspace: guests view, members author,
    /// facilitators and admins more. Without a selected workspace the user has no role.
    /// </summary>
    public static class PermissionManager
    {
        public static SynergyRole CurrentRole
        {
            get
            {
                SynergyUserState userState = SynergyStateManager.GetSingleton<SynergyUserState>(false);
                return userState?.SelectedWorkSpace?.Value?.Role ?? SynergyRole.None;
            }
        }

        public static bool ViewerOrHigher()
        {
            return CurrentRole >= SynergyRole.Guest;
        }

        public static bool AuthorOrHigher()
        {
            return CurrentRole >= SynergyRole.Member;
        }

        /// <summary>Whether the user's role reaches the permission's; no permission asked, always.</summary>
        public static bool HasPermission(SynergyPermission permission)
        {
            return permission == null || CurrentRole >= permission.MinimumRole;
        }
    }
}
