/*
 * Ties the generic OIDC login and logout flow to one browser and one server configuration, so
 * callers can start either flow with only a cancellation token. Both injected objects are kept for
 * the instance's lifetime and passed to the base methods on each call.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Bralavan;

internal class BralavanAuthentication : SimpleOidcAuthentication, IBralavanAuthentication
{
    private readonly BralavanExternalBrowser _browser;
    private readonly BralavanServerConfiguration _serverConfiguration;

    public BralavanAuthentication(
        BralavanExternalBrowser browser,
        BralavanServerConfiguration serverConfiguration)
    {
        _browser = browser;
        _serverConfiguration = serverConfiguration;
    }

    public string ClientId => _serverConfiguration.ClientId;

    public Task<IAuthenticationResult> Login(CancellationToken cancellationToken = default) =>
        Login(_browser, _serverConfiguration, cancellationToken);

    public Task<IAuthenticationResult> Logout(CancellationToken cancellationToken = default) =>
        Logout(_browser, _serverConfiguration, cancellationToken);
}
