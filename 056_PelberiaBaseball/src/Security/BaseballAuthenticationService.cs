/*
 * Adapts an IAuthenticationService to the baseball login API and keeps the client's access token
 * in step with it. The constructor subscribes to the inner token events: a changed token is pushed
 * into the client, and an expiry is re-raised as this class's own AccessTokenExpired. Login runs
 * the inner login. InitializeAfterLogin then sets the client token, fetches the me user through
 * the overridable GetMeUser and maps it to the app's User. Subclasses override both methods to add
 * a local, offline path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Common.Security;
using Pelberia.Client;

namespace Pelberia.Baseball.Security
{
    public abstract class BaseballAuthenticationService : IBaseballAuthenticationService
    {
        protected readonly IAuthenticationService _authenticationService;
        private readonly ISynergyClient _client;

        protected BaseballAuthenticationService(IAuthenticationService authenticationService, ISynergyClient client)
        {
            _authenticationService = authenticationService;
            _client = client;

            // When the inner service is an OfflineAuthenticationService, these handlers fire only
            // while it is online.
            _authenticationService.AccessTokenChanged += this.OnAccessTokenChanged;
            _authenticationService.AccessTokenExpired += this.OnAccessTokenExpired;
        }

        ~BaseballAuthenticationService()
        {
            _authenticationService.AccessTokenChanged -= this.OnAccessTokenChanged;
            _authenticationService.AccessTokenExpired -= this.OnAccessTokenExpired;
        }

        #region IBaseballAuthenticationService

        public bool Offline
        {
            get => _authenticationService.Offline;
            set => _authenticationService.Offline = value;
        }

        public bool CanTryAutoLogin => _authenticationService.CanTryAutoLogin;

        public string? AccessToken => _authenticationService.AccessToken;

        public AuthenticationError Error => _authenticationService.Error;

        public virtual async Task<(User user, bool offline)> Login(bool rememberMe, bool forceOnline = false)
        {
            if (!await _authenticationService.Login(rememberMe))
            {
                // A false result becomes an exception that carries the inner service's Error, so
                // callers never receive a user from a failed login.
                throw new LoginFailedException(_authenticationService.Error, null);
            }

            var user = await this.InitializeAfterLogin(false);

            // The base class has no offline path, so the second value is always false here.
            return (user, false);
        }

        public async Task Logout()
        {
            await _authenticationService.Logout(false);

            // Runs only after the inner logout completes. If that call throws, the client keeps
            // its old token.
            _client.SetAccessToken(String.Empty);
        }

        public event EventHandler? AccessTokenExpired;

        #endregion

        protected virtual async Task<LanvaLix.Security.User> GetMeUser(bool offline)
        {
            // An offline lookup needs a local store that this class does not have, so overrides
            // supply it.
            if (offline) throw new InvalidOperationException();

            var response = await _client.Security.Users.GetMeUser();
            response.ThrowIfFailed();
            return response.Result;
        }

        protected virtual async Task<User> InitializeAfterLogin(bool offline)
        {
            if (!offline)
            {
                // Set before GetMeUser so that the client's me-user request goes out with the
                // fresh token. When offline, the client is left untouched.
                _client.SetAccessToken(_authenticationService.AccessToken);
            }

            var dbUser = await this.GetMeUser(offline);

            // The me user must have a Team. Only the team's Sport may be null, and then SportId
            // stays null.
            if (dbUser == null) throw new LoginFailedException();

            var user = new User(new EntityId(dbUser.Id, dbUser.Iid), dbUser.Username, new EntityId(dbUser.Team.Id, dbUser.Team.Iid))
            {
                FirstName = dbUser.First,
                LastName = dbUser.Last,
                SportId = dbUser.Team.Sport?.Id
            };

            user.Scopes.AddRange(dbUser.Scope);

            // Standard maps to ExternalCustomer and Admin to Administrator; any other type aborts the login with
            // NotSupportedException.
            switch (dbUser.Type)
            {
                case LanvaLix.Security.UserType.Standard:
                    user.Role = UserRole.ExternalCustomer;
                    break;
                case LanvaLix.Security.UserType.Admin:
                    user.Role = UserRole.Administrator;
                    break;
                default:
                    throw new NotSupportedException<LanvaLix.Security.UserType>(dbUser.Type);
            }

            // IsAdmin comes from the separate Admin flag and is independent of the Role chosen
            // from Type above, so the two can differ.
            user.IsAdmin = dbUser.Admin;

            return user;
        }

        /// <summary>
        /// A new access token is available so update the token associated with the client.
        /// </summary>
        private void OnAccessTokenChanged(object? sender, EventArgs e)
        {
            _client.SetAccessToken(_authenticationService.AccessToken);
        }

        /// <summary>
        /// Notifies anyone interested that our access token has expired.
        /// </summary>
        private void OnAccessTokenExpired(object? sender, EventArgs e)
        {
            this.AccessTokenExpired?.Invoke(this, EventArgs.Empty);
        }

        public void ClearRefreshToken() => _authenticationService.ClearRefreshToken();
    }
}
