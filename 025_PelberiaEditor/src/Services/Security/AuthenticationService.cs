/*
 * Signs the editor user in by one of three routes: an interactive browser login, the stored
 * credentials of the last user, or a token exchange. Every successful online result passes through
 * SafeDoCommonPostAuthenticationSteps, which saves the credentials, loads the profile
 * configuration for the email, sets the session, saves the current profile and computes
 * authorization. It then logs the granted permissions, raises PermissionsChanged and starts a
 * background fingerprint send. A stored-credential login that comes back offline is rebuilt from
 * the last saved profile instead. Logout clears the session, credential and profile stores before
 * raising Logout, and Refresh reloads session details and raises NoPermissions when authorization
 * is gone.
 */
using Polly;
using Serilog;
using Pelberia.Client.Data.Authentication;
using Pelberia.Client.Security;
using Pelberia.Client.Security.Authentication;
using Pelberia.Client.Security.Store;
using Pelberia.Data;
using Pelberia.Data.Authentication;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Infrastructure.Editor.Utilities;
using LanvaLix;
using LanvaLix.Security;
using LanvaLix.Sport;
using System.Collections.Immutable;

namespace Pelberia.Editor.Services.Security
{
	using Logger = Pelberia.Data.Logger;

	public class AuthenticationService : ServiceBase, IAuthenticationService
	{
		private readonly SynergySite _site;
		private readonly IAuthentication _authentication;

		private readonly ICredentialStore _credentialStore;

		private readonly IUserProfileStore _profileStore;

		private readonly IUserContext _user;

		private readonly ISessionManager _sessionManager;

		private readonly IDataProvider _dataProvider;

		private readonly IDataAggregator _dataAggregator;

		private readonly IScopeAccessProvider _scopeAccess;

		private readonly IIdentityServerConfiguration _identityServerConfiguration;

		public AuthenticationService(
			ICredentialStore credentialStore,
			IUserProfileStore profileStore,
			IUserContext user,
			IScopeAccessProvider scopeAccess,
			IAuthentication authentication,
			ISessionManager sessionManager,
			IDataProvider dataProvider,
			IDataAggregator dataAggregator,
			IIdentityServerConfiguration identityServerConfiguration)
		{
			_authentication = authentication;
			_credentialStore = credentialStore;
			_profileStore = profileStore;
			_user = user;
			_scopeAccess = scopeAccess;
			_sessionManager = sessionManager;
			_dataProvider = dataProvider;
			_dataAggregator = dataAggregator;
			_identityServerConfiguration = identityServerConfiguration;

			// The site is fixed to Editor here and is sent with the interactive login and with
			// each code verification.
			_site = SynergySite.Editor;
		}

		public event Action? Logout;

		public event Action? NoPermissions;

		public event Action? PermissionsChanged;

		public async Task<ILoginResult> LogInAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			// This check sits outside the try, so a null browser throws to the caller instead of
			// becoming a failed LoginResult.
			ArgumentNullException.ThrowIfNull(browser);

			try
			{
				var result = await _authentication.Login(
					browser,
					_identityServerConfiguration,
					_site);

				return await SafeDoCommonPostAuthenticationSteps(result);
			}
			catch (Exception e)
			{
				Logger.Warning(e, "Error while logging in");
				return new LoginResult("Authentication failed");
			}
		}

		/// <summary>
		/// Returns a failure without contacting the server when nothing was stored; otherwise
		/// replays the saved tokens and branches on whether the result is offline.
		/// </summary>
		public async Task<ILoginResult> LogInLastUserAsync()
		{
			try
			{
				var userCredentials = await _credentialStore.LoadCredentials()
					.ConfigureAwait(false);

				if (userCredentials == null)
				{
					return new LoginResult("No credentials from previous session.");
				}

				var result = await _authentication.Login(
					userCredentials,
					_identityServerConfiguration,
					CancellationToken.None);

				// An offline result skips saving credentials and building a session from tokens;
				// the session comes from the profile saved by an earlier online login or refresh.
				if (result.IsOffline)
				{
					return await LogInOfflineAsync(result!);
				}

				return await SafeDoCommonPostAuthenticationSteps(result);
			}
			catch (Exception e)
			{
				Logger.Warning(e, "Error while logging in");
				return new LoginResult("Authentication failed");
			}
		}

		/// <summary>
		/// Only the access token and user name are put into the credentials; no other token fields
		/// are set before the exchange.
		/// </summary>
		public async Task<ILoginResult> LoginWithExchangeToken(string sourceAccessToken, string userName)
		{
			var credentials = new UserCredentials
			{
				UserName = userName,
				Tokens = new LoginTokenSet
				{
					AccessToken = sourceAccessToken
				}
			};

			try
			{
				var result = await _authentication.LoginWithExchangeToken(
				credentials,
				_identityServerConfiguration);

				return await SafeDoCommonPostAuthenticationSteps(result);
			}
			catch (Exception e)
			{
				Logger.Warning(e, "Error while logging in with exchange token");
				return new LoginResult("Authentication failed");
			}
		}

		/// <summary>
		/// Builds an offline session from the last saved profile and the configuration keyed by the
		/// result's email. IsOffline is forced true whatever the result says, and
		/// ConfigLoadedSuccessfull is false when no configuration was found.
		/// </summary>
		private async Task<ILoginResult> LogInOfflineAsync(IAuthenticationResult authenticationResult)
		{
			if (authenticationResult == null)
			{
				throw new ArgumentNullException(nameof(authenticationResult));
			}

			var offlineUser = await _profileStore.LoadProfile().ConfigureAwait(false);
			var profileConfig = await _profileStore.LoadProfileConfiguration(authenticationResult.Email).ConfigureAwait(false);

			await _sessionManager.Set(offlineUser, profileConfig).ConfigureAwait(false);

			var success = new LoginResult(authenticationResult)
			{
				IsAuthorized = CheckAuthorization(_scopeAccess),
				ConfigLoadedSuccessfull = profileConfig != null,
				IsOffline = true,
			};

			// A failed team lookup is only logged inside UpdateTeamInformation, so it never fails
			// the offline login.
			await UpdateTeamInformation().ConfigureAwait(false);

			UpdateLoggingContextAndRaisePermissionsChanged();
			return success;
		}

		/// <summary>
		/// Returns false only when something other than an HttpRequestException escapes the server
		/// logout. In that case OnLogout does not run and the local stores keep their data.
		/// </summary>
		public async Task<bool> LogOutAsync(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			try
			{
				await EnsureLogout(browser)
					.ConfigureAwait(false);

				OnLogout();
				return true;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while logging out");
				return false;
			}
		}

		private async Task EnsureLogout(Duende.IdentityModel.OidcClient.Browser.IBrowser browser)
		{
			try
			{
				await _authentication
					.Logout(_user, browser, _identityServerConfiguration)
					.ConfigureAwait(false);
			}
			catch (HttpRequestException httpRequestException)
			{
				// HTTP failures are swallowed so the local logout in OnLogout still runs when the
				// server cannot be reached.
				Logger.Error(httpRequestException, "Exception on logout");
			}
		}

		/// <summary>
		/// The flag and all three stores are cleared before Logout is raised, so handlers already
		/// see a signed-out state.
		/// </summary>
		private void OnLogout()
		{
			Pelberia.Editor.Infrastructure.Events.EventManagerExtensions.AppInitialized = false;
			_sessionManager.Clear();
			_credentialStore.Clear();
			_profileStore.Clear();

			Logout?.Invoke();
		}

		/// <summary>
		/// Succeeds whenever the verify call returns a non-null object. Exceptions are not caught
		/// here and reach the caller.
		/// </summary>
		public async Task<bool> VerifyCode(string confirmationCode, TwoFactorAuthType authType)
		{
			var verifyResult = await _authentication.VerifyCode(
					new VerifyCode
					{
						Code = confirmationCode,
						Provider = authType,
						Site = _site
					})
				.ConfigureAwait(false);

			return verifyResult != null;
		}

		/// <summary>
		/// Returns false when no user is authenticated, when the refresh throws, or when the
		/// refreshed session lacks authorization.
		/// </summary>
		public async Task<bool> Refresh()
		{
			if (!_user.IsAuthenticated)
			{
				return false;
			}

			try
			{
				return await RefreshCoreAsync();
			}
			catch (Exception e)
			{
				Logger.Warning(e, "Error while logging in");
				return false;
			}
		}

		private async Task<bool> RefreshCoreAsync()
		{
			if (!_user.IsAuthenticated)
			{
				return false;
			}

			var session = await _dataProvider.User.GetSessionDetails()
				.ConfigureAwait(false);

			// The session manager is updated and the profile saved before the same session is
			// applied to the current user and authorization is checked.
			_sessionManager.Update(session);

			// save the last known session for editor and editor-skeleton, for quick startup and offline startup.
			await _profileStore.SaveProfile(_user.Current)
				.ConfigureAwait(false);

			_user.Current.Setup(session);

			var isAuthorized = CheckAuthorization(_scopeAccess);

			if (!isAuthorized)
			{
				// Raised on every refresh that ends unauthorized, not only on a change; the Prism
				// adapter turns it into a logout event.
				NoPermissions?.Invoke();
			}

			return isAuthorized;
		}

		private async Task<LoginResult> SafeDoCommonPostAuthenticationSteps(IAuthenticationResult authResult)
		{
			try
			{
				// A failed authentication stores nothing and returns a copy of the result with its
				// error and email, marked unauthorized.
				if (!authResult.IsSuccess)
				{
					return new LoginResult(authResult)
					{
						IsAuthorized = false
					};
				}

				var credentials = new UserCredentials()
				{
					Tokens = authResult.Tokens,
					UserName = authResult.Email,
				};

				// Credentials are saved before anything that can fail, and the catch blocks below
				// clear only the session manager, so a later failure leaves them stored.
				await _credentialStore.SaveCredentials(credentials);

				var profileConfig = await _profileStore.LoadProfileConfiguration(authResult.Email).ConfigureAwait(false);
				await _sessionManager.Set(credentials, profileConfig).ConfigureAwait(false);

				// save the last known session for editor and editor-skeleton, for quick startup and offline startup.
				await _profileStore.SaveProfile(_user.Current)
					.ConfigureAwait(false);

				var success = new LoginResult(authResult)
				{
					IsAuthorized = CheckAuthorization(_scopeAccess),
					ConfigLoadedSuccessfull = profileConfig != null,
				};

				UpdateLoggingContextAndRaisePermissionsChanged();

				// The fingerprint is sent on the thread pool and the login does not wait for it;
				// SendFingerprint also logs its own errors.
				Task.Run(SendFingerprint).Forget(ex =>
				{
					Serilog.Log.Warning(ex, "SendFingerprint failed");
				});

				return success;
			}
			catch (Pelberia.Data.Local.LocalDbException ex)
			{
				_sessionManager.Clear();

				Logger.Warning(ex, "Error while logging in");
				return new LoginResult("Authentication failed for inaccessible local database. Please restart Editor.");
			}
			catch (Pelberia.Data.Local.NotSupportedLocalDbException ex)
			{
				_sessionManager.Clear();

				Logger.Warning(ex, "Error while logging in");
				return new LoginResult("Authentication failed for inaccessible local database. Please restart Editor.");
			}
			catch (InvalidUserProfileException ex)
			{
				_sessionManager.Clear();

				Logger.Warning(ex, "Error while logging in");
				return new LoginResult("Authentication failed for incomplete user profile configuration. Please contact Fabrikam Video support.");
			}
			catch (Pelberia.Client.Data.DataException)
			{
				// Rethrown without clearing the session. Every public login method catches
				// Exception around this call, so it still ends as "Authentication failed".
				throw;
			}
			catch (Exception e)
			{
				_sessionManager.Clear();

				Logger.Warning(e, "Error while logging in");
				return new LoginResult("Authentication failed");
			}
		}

		/// <summary>
		/// Pushes the user id and team colour into logging and view state, then logs each
		/// ScopePermissionType value the scope provider grants before raising PermissionsChanged.
		/// </summary>
		private void UpdateLoggingContextAndRaisePermissionsChanged()
		{
			SessionLogEnricher.UserName = _user.Current.UserId;
			Pelberia.Controls.ViewModels.VariantsViewModel.CurrentTeamColor = _user.Current.AssignedTeam?.Color;

			var permissions = Enum.GetValues(typeof(ScopePermissionType))
				.Cast<ScopePermissionType>()
				.Where(feature => _scopeAccess.Can(feature))
				.Select(f => f.ToString());
			Serilog.Log.Information("Successful login. {User} {Permissions}", _user.Current.UserId, permissions);
			PermissionsChanged?.Invoke();
		}

		private async Task UpdateTeamInformation()
		{
			Team? team = null;
			try
			{
				team = await _dataProvider.Common.GetTeam(_user.Current.TeamId);
			}
			catch (Exception e)
			{
				Serilog.Log.Warning(e, "Unable to load team and league information for user: {UserId}, teamId: {TeamId}", _user.Current.UserId, _user.Current.TeamId);
			}

			// Setup runs even when the lookup failed, in which case it receives null.
			_user.Current.Setup(team);
		}

		/// <summary>
		/// Reads IsAuthorized at call time, so callers invoke it only after the session is set or
		/// updated.
		/// </summary>
		private static bool CheckAuthorization(IScopeAccessProvider scopeAccess)
		{
			return scopeAccess.IsAuthorized;
		}

		private async Task SendFingerprint()
		{
			try
			{
				await _dataAggregator.Security.SendFingerprint(
						Constants.Application.Name,
						Constants.Application.Version
					);
			}
			catch (Exception e)
			{
				Serilog.Log.Warning(e, "Fingerprint send error");
			}
		}
	}
}
