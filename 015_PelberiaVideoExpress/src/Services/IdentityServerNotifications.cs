using Pelberia.Security.IdentityServer;
using Pelberia.VideoExpress.Core;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Provides notifications for Indentity Server.
    /// </summary>
    public sealed class IdentityServerNotifications : DefaultIdentityServerNotifications
    {
        /// <summary>
        /// Initializes the IdentityServerNotifications class.
        /// </summary>
        public IdentityServerNotifications()
        {
        }

        /// <summary>
        /// Gets the message that displays on the browser after redirecting back to the application post-authentication.
        /// </summary>
        public override string ReturnToApp => Core.Resources.Login.ReturnToApp;
    }
}
