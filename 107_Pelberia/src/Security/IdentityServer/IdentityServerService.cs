/*
 * Keeps an obsolete class name usable: it adds nothing to ExternalBrowserIdentityServerService and
 * passes its four dependencies to the base constructor unchanged.
 */
using System;

namespace Pelberia.Security.IdentityServer
{
    /// <summary>
    /// The error flag is not set, so code using this class still builds and only gets a warning.
    /// </summary>
    [Obsolete("use ExternalBrowserIdentityServerService or integrated webbrowser in dialog")]
    public class IdentityServerService : ExternalBrowserIdentityServerService
    {
        public IdentityServerService(IIdentityServerConfiguration configuration, IIdentityServerNotifications notificationService, ITokenProvider tokenProvider, ISystemService systemService) : base(configuration, notificationService, tokenProvider, systemService)
        {
        }

    }
}
