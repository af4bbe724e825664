/*
 * Wraps another authentication service so that logging in, logging out and refreshing each show a
 * busy indicator for the whole call. Event subscriptions are passed straight to the inner service.
 */
using Pelberia.Client.Security.Authentication;
using Pelberia.Editor.Infrastructure;
using LanvaLix.Security;

namespace Pelberia.Editor.Services.Security
{
	internal class BusyDispatcherAuthenticationService : IAuthenticationService
	{
		private readonly BusyDispatcher _busy;

		private readonly IAuthenticationService _authenticationService;

		public event Action? Logout
		{
			add
			{
				_authenticationService.Logout += value;
			}
			remove
			{
				_authenticationService.Logout -= value;
			}
		}

		public event Action? NoPermissions
		{
			add
			{
				_authenticationService.NoPermissions += value;
			}
			remove
			{
				_authenticationService.NoPermissions -= value;
			}
		}

		public event Action? PermissionsChanged
		{
			add
			{
				_authenticationService.PermissionsChanged += value;
			}
			remove
			{
				_authenticationService.PermissionsChanged -= value;
			}
		}

		public BusyDispatcherAuthenticationService(
			BusyDispatcher busyDispatcher,
			IAuthenticationService authenticationService)
		{
			_busy = busyDispatcher;
			_authenticationService = authenticationService;
		}

		public async Task<ILoginResult> LogInAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			// The busy scope is disposed when the awaited call finishes or throws, so the
			// indicator is cleared on both paths.
			using (_busy.Begin("Logging in"))
			{
				return await _authenticationService.LogInAsync(browser).ConfigureAwait(false);
			}
		}

		public async Task<ILoginResult> LogInLastUserAsync()
		{
			using (_busy.Begin("Logging in"))
			{
				return await _authenticationService.LogInLastUserAsync().ConfigureAwait(false);
			}
		}

		public async Task<ILoginResult> LoginWithExchangeToken(string sourceAccessToken, string userName)
		{
			using (_busy.Begin("Logging in"))
			{
				return await _authenticationService.LoginWithExchangeToken(sourceAccessToken, userName).ConfigureAwait(false);
			}
		}

		public async Task<bool> LogOutAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			using (_busy.Begin("Logout"))
			{
				return await _authenticationService.LogOutAsync(browser).ConfigureAwait(false);
			}
		}

		public async Task<bool> Refresh()
		{
			using (_busy.Begin("Refreshing user session"))
			{
				return await _authenticationService.Refresh().ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Code verification is not wrapped in a busy scope and shows no indicator.
		/// </summary>
		public async Task<bool> VerifyCode(string confirmationCode, TwoFactorAuthType authType)
		{
			return await _authenticationService.VerifyCode(confirmationCode, authType).ConfigureAwait(false);
		}
	}
}
