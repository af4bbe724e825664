/*
 * Builds a new OidcClient on each call, filling its options from the identity server configuration
 * and the supplied browser.
 */
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using Pelberia.Data;
using Pelberia.Data.Web;

namespace Pelberia.Editor.Services.Security.IdentityServer
{
    /// <summary>
    /// Builds the sign-in client from the identity server settings, with the given browser.
    /// </summary>
    public class OidcClientFactory : IOidcClientFactory
    {
        public OidcClient CreateClient(IIdentityServerConfiguration configuration, IBrowser browser)
        {
            // With LoadProfile false, login doesn't call the user info endpoint, so user claims
            // come only from the tokens.
            return new OidcClient(new OidcClientOptions
            {
                Authority = configuration.AuthorityUrl,
                Browser = browser,
                ClientId = configuration.ClientId,
                RedirectUri = configuration.RedirectUri,
                PostLogoutRedirectUri = configuration.PostLogoutRedirectUri,
                Scope = configuration.Scopes,
                LoadProfile = false
            });
        }
    }
}
