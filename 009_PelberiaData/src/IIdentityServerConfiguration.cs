/*
 * Identity server client settings: authority, redirect URIs, client id, scopes and token endpoint.
 */
namespace Pelberia.Data;

public interface IIdentityServerConfiguration
{
	string AuthorityUrl { get; }
	string RedirectUri { get; }
	string PostLogoutRedirectUri { get; }
	string ClientId { get; }
	string Scopes { get; }
	string TokenEndpoint { get; }
}
