/*
 * Combines a local and a web authentication behind one interface. Each operation awaits the local
 * implementation first, then tries the web implementation through the online helper. For the login
 * and code-verification methods, a successful web result replaces the local one, and an
 * unsuccessful web attempt leaves the local result as the answer. Because the local call is
 * awaited before the web attempt, an exception from it ends the method before any server call is
 * made.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.OidcClient.Browser;
using Pelberia.Data.Web;
using Pelberia.Data.Utils;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Data.Composition.OfflineSupport
{
	public class Authentication : IAuthentication
	{
		public Authentication(IAuthentication localAuthentication,
			IAuthentication webAuthentication,
			IOnline online)
		{
			_localAuthentication = localAuthentication;
			_webAuthentication = webAuthentication;
			_online = online ?? throw new ArgumentNullException(nameof(online));
		}

		/// <summary>
		/// Example: when webResult.Success is false the caller gets the local login result; when it
		/// is true, webResult.Result is returned instead, whatever the local login produced.
		/// </summary>
		public async Task<IAuthenticationResult> Login(IBrowser browser, IIdentityServerConfiguration configuration, SynergySite? site)
		{
			var authenticationResult = await _localAuthentication.Login(browser, configuration, site);
			// ignoreServiceState: true is passed on every server call in this class, so the server is
			// tried even when the last known service state is unavailable.
			var webResult = await _online
				.TryQuery<IAuthenticationResult?>(async () => await _webAuthentication.Login(browser, configuration, site), ignoreServiceState: true);

			if (webResult.Success)
				authenticationResult = webResult.Result;

			return authenticationResult;
		}

		public async Task<IAuthenticationResult> Login(IUserCredentials credentials,
			IIdentityServerConfiguration configuration, CancellationToken cancellationToken)
		{
			// The cancellation token goes to both the local and the web login, whereas the other
			// methods here take no token.
			var authenticationResult = await _localAuthentication.Login(credentials, configuration, cancellationToken);
			var webResult = await _online
				.TryQuery<IAuthenticationResult?>(async () => await _webAuthentication.Login(credentials, configuration, cancellationToken), ignoreServiceState: true);

			if (webResult.Success)
				authenticationResult = webResult.Result;

			return authenticationResult;
		}

		public async Task<IAuthenticationResult> LoginWithExchangeToken(IUserCredentials credentials,
			IIdentityServerConfiguration serverConfiguration)
		{
			var authenticationResult = await _localAuthentication.LoginWithExchangeToken(credentials, serverConfiguration);
			var webResult = await _online
				.TryQuery<IAuthenticationResult?>(async () => await _webAuthentication
					.LoginWithExchangeToken(credentials, serverConfiguration), ignoreServiceState: true);

			if (webResult.Success)
				authenticationResult = webResult.Result;

			return authenticationResult;
		}

		/// <summary>
		/// Local logout runs first. The outcome of the web logout attempt is never inspected, so an
		/// unsuccessful server logout does not change what the caller sees.
		/// </summary>
		public async Task Logout(IUserContext user, IBrowser? browser, IIdentityServerConfiguration configuration)
		{
			await _localAuthentication.Logout(user, browser, configuration);
			await _online.TryCommand(async () => await _webAuthentication.Logout(user, browser, configuration), ignoreServiceState: true);
		}

		public async Task<AccessToken?> VerifyCode(VerifyCode verifyCode)
		{
			var result = await _localAuthentication.VerifyCode(verifyCode);
			var webResult = await _online.TryQuery<AccessToken>(async ()  => await _webAuthentication.VerifyCode(verifyCode), ignoreServiceState: true);
			if (webResult.Success)
				result = webResult.Result;

			return result;
		}

		private readonly IAuthentication _localAuthentication;
		private readonly IAuthentication _webAuthentication;
		private readonly IOnline _online;
	}
}
