using LanvaLix.Security;

namespace Pelberia.Editor.Services.Security
{
	/// <summary>
	/// The Editor's sign-in service: interactive, last-user and exchange-token logins, logout,
	/// token refresh and two-factor verification, with events for logout and permission changes.
	/// </summary>
	public interface IAuthenticationService
	{
		event Action? Logout;

		event Action? NoPermissions;

		event Action? PermissionsChanged;

		Task<ILoginResult> LogInAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser);

		Task<ILoginResult> LogInLastUserAsync();

		Task<ILoginResult> LoginWithExchangeToken(string sourceAccessToken, string userName);

		Task<bool> LogOutAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser);

		Task<bool> Refresh();

		Task<bool> VerifyCode(string confirmationCode, TwoFactorAuthType authType);
	}
}
