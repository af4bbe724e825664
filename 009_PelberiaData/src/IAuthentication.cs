/*
 * Login flows against an identity server: interactive through an OidcClient browser with an
 * optional site, by credentials with cancellation, or through the exchange-token login from
 * credentials. Also covers browser logout and code verification that yields an access token.
 */
using Duende.IdentityModel.OidcClient.Browser;
using LanvaLix;
using LanvaLix.Security;
using System.Threading;

namespace Pelberia.Data;

public interface IAuthentication
{
	Task<IAuthenticationResult> Login(IBrowser browser, IIdentityServerConfiguration serverConfiguration, SynergySite? site);

	Task<IAuthenticationResult> Login(IUserCredentials credentials, IIdentityServerConfiguration serverConfiguration, CancellationToken cancellationToken);

	Task<IAuthenticationResult> LoginWithExchangeToken(IUserCredentials credentials, IIdentityServerConfiguration serverConfiguration);

	Task Logout(IUserContext user, IBrowser browser, IIdentityServerConfiguration configuration);

	Task<AccessToken> VerifyCode(VerifyCode verifyCode);
}
