/*
 * Builds the OIDC client settings from the app configuration service. The values are read once at
 * construction, so later configuration changes are not seen. Both redirect URIs use the app's
 * custom URI scheme with the authredirect host.
 */
using Pelberia.Data;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Bralavan;

internal class BralavanServerConfiguration : IIdentityServerConfiguration
{
    private readonly IAppConfigurationService _appConfigurationService;

    public BralavanServerConfiguration(IAppConfigurationService appConfigurationService)
    {
        _appConfigurationService = appConfigurationService ?? throw new ArgumentNullException(nameof(appConfigurationService));

        // '#' is replaced with '@@', and the external browser turns it back before navigating. A
        // null authority URL stays null.
        AuthorityUrl = _appConfigurationService.BralavanAuthorityUrl?.Replace("#", "@@");
        RedirectUri = _appConfigurationService.CustomUriScheme + "://authredirect";
        PostLogoutRedirectUri = _appConfigurationService.CustomUriScheme + "://authredirect";
        TokenEndpoint = _appConfigurationService.BralavanTokenEndpoint;
    }

    public string AuthorityUrl { get; }

    public string RedirectUri { get; }

    public string PostLogoutRedirectUri { get; }

    public string ClientId => "your-client-id";

    public string Scopes => "openid profile email";

    public string TokenEndpoint { get; }
}
