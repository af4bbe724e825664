/*
 * Changes only the ReturnToApp text; everything else is inherited from
 * DefaultIdentityServerNotifications.
 */
using Pelberia.Security.IdentityServer;

namespace TelvaRia.Core.IdentityServer
{
    public class IdentityServerNotifications : DefaultIdentityServerNotifications
    {
        public override string ReturnToApp => "Return to Basketball";
    }
}
