/*
 * Bridges the authentication service's plain .NET events to application-wide Prism-style events
 * while forwarding every call unchanged. In the constructor it subscribes once to the inner
 * service. Logout and NoPermissions both raise ApplicationLogoutEvent, told apart by the boolean
 * argument (false and true), and PermissionsChanged raises ApplicationPermissionsChangedEvent.
 */
using Pelberia.Client.Security.Authentication;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using LanvaLix.Security;

namespace Pelberia.Editor.Services.Security
{
	public class AuthenticationServicePrismEventsAdapter : IAuthenticationService
	{
		private readonly IAuthenticationService _authenticationService;
		private readonly IEventManager _eventManager;

		public AuthenticationServicePrismEventsAdapter(IAuthenticationService authenticationService, IEventManager eventManager)
		{
			_eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));
			_authenticationService = authenticationService ?? throw new ArgumentNullException(nameof(authenticationService));

			// These handlers are never removed, so they stay attached for as long as the inner
			// service lives.
			_authenticationService.Logout += () => _eventManager.Raise<ApplicationLogoutEvent, ApplicationLogoutEventArgs>(new ApplicationLogoutEventArgs(false));
			_authenticationService.NoPermissions += () => _eventManager.Raise<ApplicationLogoutEvent, ApplicationLogoutEventArgs>(new ApplicationLogoutEventArgs(true));
			_authenticationService.PermissionsChanged += () => _eventManager.Raise<ApplicationPermissionsChangedEvent>();
		}

		/// <summary>
		/// Handlers added here are attached straight to the inner service, so they fire alongside
		/// the event-manager forwarding set up in the constructor.
		/// </summary>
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

		/// <summary>
		/// Forwarding methods add no behaviour; events come from the inner service as it raises
		/// them.
		/// </summary>
		public Task<ILoginResult> LogInAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			return _authenticationService.LogInAsync(browser);
		}

		public Task<ILoginResult> LogInLastUserAsync()
		{
			return _authenticationService.LogInLastUserAsync();
		}

		public Task<ILoginResult> LoginWithExchangeToken(string sourceAccessToken, string userName)
		{
			return _authenticationService.LoginWithExchangeToken(sourceAccessToken, userName);
		}

		public Task<bool> LogOutAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			return _authenticationService.LogOutAsync(browser);
		}

		public Task<bool> Refresh()
		{
			return _authenticationService.Refresh();
		}

		public Task<bool> VerifyCode(string confirmationCode, TwoFactorAuthType authType)
		{
			return _authenticationService.VerifyCode(confirmationCode, authType);
		}
	}
}
