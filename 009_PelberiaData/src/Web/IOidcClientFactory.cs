/*
 * Builds an OidcClient from identity server configuration and the browser used for its interactive
 * login flow.
 */
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;

namespace Pelberia.Data.Web;

public interface IOidcClientFactory
{
  OidcClient CreateClient(IIdentityServerConfiguration configuration, IBrowser browser);
}
