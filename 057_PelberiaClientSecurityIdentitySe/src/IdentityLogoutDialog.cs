/*
 * Reuses the login dialog wrapper with the hidden logout window inside.
 */
namespace Pelberia.Client.Security.IdentityServer.View
{
    public class IdentityLogoutDialog : IdentityLoginDialog
    {
        public IdentityLogoutDialog() : base(new IdentityLogoutDialogAvWin())
        {
        }
    }
}
