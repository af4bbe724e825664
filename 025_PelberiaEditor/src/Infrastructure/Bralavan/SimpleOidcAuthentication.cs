/*
 * Runs OIDC login and logout through the Duende OidcClient, building a new client on each call
 * from the given configuration and browser. Results are mapped onto the app's own authentication
 * result: the error text on failure, or success plus a token set for login. Provider endpoints are
 * supplied directly instead of being fetched through discovery.
 */
using Duende.IdentityModel.Client;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using Pelberia.Data;
using Pelberia.Data.Authentication;

namespace Pelberia.Editor.Infrastructure.Bralavan;

internal class SimpleOidcAuthentication
{
    public async Task<IAuthenticationResult> Login(IBrowser browser, IIdentityServerConfiguration serverConfiguration,
        CancellationToken cancellationToken = default)
    {
        var oidcClient = CreateClient(serverConfiguration, browser);
        var result = await oidcClient.LoginAsync(new LoginRequest(), cancellationToken);
        // On success, the access, refresh and identity tokens are copied into a LoginTokenSet
        // together with the authentication time and the access token expiry. On failure, only the
        // error text is kept.
        return result.IsError ?
            new AuthenticationResult(result.Error) :
            new AuthenticationResult(true)
            {
                Tokens = new LoginTokenSet
                {
                    AccessToken = result.AccessToken,
                    RefreshToken = result.RefreshToken,
                    IdToken = result.IdentityToken,
                    AuthenticationTime = result.AuthenticationTime,
                    AccessTokenExpiresAt = result.AccessTokenExpiration
                }
            };
    }

    public async Task<IAuthenticationResult> Logout(IBrowser browser, IIdentityServerConfiguration serverConfiguration,
        CancellationToken cancellationToken = default)
    {
        var oidcClient = CreateClient(serverConfiguration, browser);
        var result = await oidcClient.LogoutAsync(new LogoutRequest(), cancellationToken);
        // Logout yields no tokens, only success or the error text.
        return result.IsError ? new AuthenticationResult(result.Error) : new AuthenticationResult(true);
    }

    /// <summary>
    /// Discovery refresh is turned off and the authorize and token endpoints are given through
    /// ProviderInformation, so the client uses the configured URLs, with the authority URL also
    /// serving as the authorize endpoint. No key set is required and the issuer name is a fixed
    /// value. LoadProfile is false, so the user info endpoint is not called, and FilterClaims is
    /// false, so all claims are kept.
    /// </summary>
    private static OidcClient CreateClient(IIdentityServerConfiguration configuration, IBrowser browser)
    {
        return new OidcClient(new OidcClientOptions
        {
            Authority = configuration.AuthorityUrl,
            Browser = browser,
            ClientId = configuration.ClientId,
            FilterClaims = false,
            LoadProfile = false,
            PostLogoutRedirectUri = configuration.PostLogoutRedirectUri,
            RedirectUri = configuration.RedirectUri,
            Scope = configuration.Scopes,
            RefreshDiscoveryDocumentForLogin = false,
            RefreshDiscoveryOnSignatureFailure = false,
            ProviderInformation = new ProviderInformation
            {
                AuthorizeEndpoint = configuration.AuthorityUrl,
                TokenEndpoint = configuration.TokenEndpoint,
                IssuerName = "A"
            },
            Policy =
            {
                Discovery =  { RequireKeySet = false }
            }
        });
    }
}
