/*
 * Supplies the identity server settings from the configured web client base address. Construction
 * fails when that address lacks the {0} placeholder that AuthorityUrl fills with "auth".
 */
using System;
using TelvaRia.Model.Services;
using Pelberia.Security.IdentityServer;

namespace TelvaRia.Core.IdentityServer
{
    public class IdentityServerConfiguration : IIdentityServerConfiguration
    {
        private readonly IConfigurationProvider _configurationProvider;

        public IdentityServerConfiguration(IConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;

            // Without {0}, string.Format would return the base address unchanged, and AuthorityUrl
            // would not contain "auth".
            if (!_configurationProvider.SynergyWebClientBaseAddress.Contains("{0}"))
            {
                throw new Exception($"PelberiaWebClientBaseAddress '{_configurationProvider.SynergyWebClientBaseAddress}' should contain format {{0}} in url in order identity login to work!");
            }
        }

        public string AuthorityUrl => string.Format(_configurationProvider.SynergyWebClientBaseAddress, "auth");

        public string RedirectUri => "http://127.0.0.1";

        public string AlternateRedirectUri => "http://localhost";

        public string ClientId => "YOUR_CLIENT_ID";

        public string ClientSecret => "YOUR_CLIENT_SECRET";

        public virtual string Scopes => "openid profile email api.security api.sport api.basketball api.config offline_access";

        public int[] LoginListenerPorts => new[] { 7892, 7896, 7900, 5864, 5868, 36792, 36796, 45455, 45459, 56790, 56794, 65433, 65437 };

        /// <summary>
        /// Each logout port is one more than the login port at the same index.
        /// </summary>
        public int[] LogoutListenerPorts => new[] { 7893, 7897, 7901, 5865, 5869, 36793, 36797, 45456, 45460, 56791, 56795, 65434, 65438 };

        public TimeSpan RefreshTokenThreshold => TimeSpan.FromMinutes(1);
    }
}
