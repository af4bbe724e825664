/*
 * Stands in for both authentication interfaces without any network. Every call succeeds, the
 * access token is a fixed string that never expires, refresh interception does nothing, and
 * neither token event is ever raised. Its Login waits one second and returns an administrator with
 * the full set of required scopes.
 */
using System;
using System.Reactive.Disposables;
using Pelberia.Baseball.Data;

using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.Security
{
    /// <summary>
    /// Provides a fake authentication service to be used while debugging user experience.
    /// </summary>
    public sealed class FakeAuthenticationService : IAuthenticationService, IBaseballAuthenticationService
    {
        /// <summary>
        /// The value is only stored. No member here reads it, so setting it changes nothing.
        /// </summary>
        public bool Offline { get; set; }

        public bool CanTryAutoLogin => true;

        #region IBaseballAuthenticationService

        public async Task<(User user, bool offline)> Login(bool rememberMe, bool forceOnline = false)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));

            var user = new User(new EntityId("user", 0), "user", EntityId.Empty)
            {
                Role = UserRole.Administrator
            };

            user.Scopes.AddRange(DbConstants.Scopes.RequiredUserScopes);
            user.Scopes.AddRange(DbConstants.Scopes.RequiredInternalLoggerScopes);
            user.Scopes.AddRange(DbConstants.Scopes.ExternalLogger.BaseballRequiredScopes);
            user.Scopes.AddRange(DbConstants.Scopes.ExternalLogger.SoftballRequiredScopes);
            user.Scopes.Add("External_Team_Logger_Sync");

            return (user, false);
        }
        public Task Logout() { return Task.CompletedTask; }

        /// <summary>
        /// The explicit implementation keeps a call such as Login(true) unambiguous, since this
        /// overload and the tuple-returning Login would both accept it.
        /// </summary>
        Task<bool> IAuthenticationService.Login(bool rememberMe, CancellationToken cancellationToken) { return Task.FromResult(true); }

        public Task<bool> Logout(bool forceLogout) { return Task.FromResult(true); }

        public Task<bool> Refresh() { return Task.FromResult(true); }

        /// <summary>
        /// Returns Disposable.Empty without storing the callback, so the callback is never invoked.
        /// </summary>
        public IDisposable InterceptRefresh(Func<RefreshAccessTokenEventArgs, Task> callback) => Disposable.Empty;

        public AuthenticationError Error => AuthenticationError.None;

        public DateTimeOffset AccessTokenExpiration => DateTimeOffset.MaxValue;

        public string AccessToken => "FAKE-ACCESS-TOKEN";

        public bool CanLoginWithSavedCredentials => false;

        public bool IsRefreshingAccessTokenAfterWakeUpFromSleep => false;

        #endregion

        public event EventHandler? AccessTokenExpired;
        public event EventHandler<AccessTokenChangeEventArgs>? AccessTokenChanged;

        public void ClearRefreshToken() {}
    }
}
