 

/*
 * Logout dialog that reuses the login dialog but overrides ShowDialog to do nothing.
 */
namespace Pelberia.Security.IdentityServer.Mac
{
    public class IdentityLogoutDialogMac : IdentityLoginDialogMac
    {

        public override void ShowDialog()
        {

        }
    }
}
