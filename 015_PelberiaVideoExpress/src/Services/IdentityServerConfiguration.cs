using System;
using Pelberia.Security.IdentityServer;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Receives Identity Server configuration from the configuration service.
    /// </summary>
    public sealed class IdentityServerConfiguration : IIdentityServerConfiguration
    {
        /// <summary>
        /// Read through on every property access, so a change made in the configuration service
        /// after construction is seen here without rebuilding this object.
        /// </summary>
        private readonly IConfigurationService _configuration;

        /// <summary>
        /// Initializes a new instance of the IdentityServerConfiguration class.
        /// </summary>
        /// <param name="configuration">A configuration service.</param>
        public IdentityServerConfiguration(IConfigurationService configuration)
        {
            // The contract helper is given the condition, not the value, so the check is written
            // as a comparison against null.
            CommonContract.RequiresArgumentNotNull(configuration != null, nameof(configuration));
            _configuration = configuration;
        }

        /// <summary>
        /// Gets the URL for the user's Identity Server.
        /// </summary>
        public string AuthorityUrl => _configuration.IdentityServerAuthorityUrl;

        /// <summary>
        /// Gets the redirect URI for login and logout during Auth Code Flow.
        /// </summary>
        /// <value>"http://127.0.0.1"</value>
        public string RedirectUri => "http://127.0.0.1";

        /// <summary>
        /// Gets the OIDC client identifier.
        /// </summary>
        /// <value>client.videoexpress</value>
        public string ClientId => "client.videoexpress";

        /// <summary>
        /// Gets the OIDC client secret.
        /// </summary>
        public string ClientSecret => "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Gets the OIDC scopes.
        /// </summary>
        /// <value>api.videoexpress api.security api.delivery api.operations api.asset api.sport offline_access openid</value>
        public string Scopes => "api.videoexpress api.security api.delivery api.operations api.asset api.sport offline_access openid";

        /// <summary>
        /// Gets the TCP ports that the login listener can use.
        /// </summary>
        public int[] LoginListenerPorts => new int[] { 7890, 7894, 5862, 36790, 45453, 56788, 65431 };

        /// <summary>
        /// Gets the TCP ports that the logout listener can use.
        /// </summary>
        public int[] LogoutListenerPorts => new int[] { 7891, 7895, 5863, 36791, 45454, 56790, 65432 };

        /// <summary>
        /// Gets the required amount of time before the access token expires for the access token to be refreshed.
        /// </summary>
        public System.TimeSpan RefreshTokenThreshold => System.TimeSpan.FromMinutes(5f);

    }
}
