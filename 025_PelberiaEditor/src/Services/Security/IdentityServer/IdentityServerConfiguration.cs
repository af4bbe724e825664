/*
 * Supplies the fixed sign-in settings for a desktop client against an identity server. The
 * authority comes from app configuration, while the client id, redirect targets and requested
 * scopes are constants.
 */
using System;
using Pelberia.Data;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Security.IdentityServer
{
    class IdentityServerConfiguration : IIdentityServerConfiguration
    {
        private readonly IAppConfigurationService _appConfigurationService;

        public IdentityServerConfiguration(IAppConfigurationService appConfigurationService)
        {
            _appConfigurationService = appConfigurationService ?? throw new ArgumentNullException(nameof(appConfigurationService));

            // The authority is read once, during construction. A missing value makes construction
            // fail with ArgumentException, so a built instance never reports a null authority.
            AuthorityUrl = _appConfigurationService.AuthorityUrl ?? throw new ArgumentException(nameof(AuthorityUrl));
        }

        public string AuthorityUrl { get; }

        public string RedirectUri => "http://127.0.0.1/synergyauthredirect";

        public string PostLogoutRedirectUri => "http://127.0.0.1/synergysignoutredirect";

        public string ClientId => "client.editor.desktop";

        /// <summary>
        /// All requested scopes go in one space-separated string. In OpenID Connect, offline_access
        /// asks the server for refresh tokens.
        /// </summary>
        public string Scopes => "openid api.tagging api.operations api.asset api.config api.editor api.security api.sport api.delivery api.externalasset.bralavan offline_access";

        public string TokenEndpoint
        {
            get => throw new NotImplementedException("This should be autoconfigured");
        }
    }
}
