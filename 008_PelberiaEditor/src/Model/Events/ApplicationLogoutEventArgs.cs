/*
 * Logout payload; the constructor stores the single IsNoPermissions flag it receives.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class ApplicationLogoutEventArgs : EventArgs
{
    public bool IsNoPermissions;
    public ApplicationLogoutEventArgs(bool isNoPermissions)
    {
        IsNoPermissions = isNoPermissions;
    }
}
