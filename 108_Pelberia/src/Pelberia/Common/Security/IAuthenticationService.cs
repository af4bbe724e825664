using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common.Security
{
    public interface IAuthenticationService
    {
        /// <summary>
        /// While true, callers can tell the service to work without reaching the sign-in server.
        /// </summary>
        bool Offline { get; set; }

        /// <summary>
        /// Represents the authorization state after which token refresh can be attempted
        /// </summary>
        bool CanTryAutoLogin { get; }

        /// <summary>
        /// Holds the cause of the most recent failure, so a false result from Login or Refresh can
        /// be explained to the user.
        /// </summary>
        AuthenticationError Error { get; }

        /// <summary>
        /// Combined with AccessToken, lets callers renew ahead of time instead of waiting for
        /// AccessTokenExpired.
        /// </summary>
        DateTimeOffset AccessTokenExpiration { get; }

        string AccessToken { get; }

        /// <summary>
        /// True while the user is signed in, that is while an access token is held.
        /// </summary>
        bool IsAuthenticated => !string.IsNullOrEmpty(AccessToken);

        /// <summary>
        /// Occurs when the token refresh process starts or completes so additional logging measures can be taken
        /// in case the refresh process results in unauthenticated state
        /// </summary>
        /// <remarks>
        /// The token refresh process can take some time after wake up from sleep due to network availability delays, 
        /// and because the access token has been refreshed in the background, it may occur that the auth token set by the app 
        /// before app went to sleep is already expired and therefore the active token needs to be refreshed. This leads to 
        /// "inexplicable" logouts after wake up. Applications may need to re-attempt the refresh process a few times without 
        /// logging out the user or an error.
        /// </remarks>
        bool IsRefreshingAccessTokenAfterWakeUpFromSleep { get; }

        /// <summary>
        ///  Prompts the user to log in. If <see cref="CanTryAutoLogin"/> is true and <see cref="Refresh()"/> has succeeded earlier, 
        ///  implementations should return <c>true</c> in most cases without actually displaying the login form.
        /// </summary>
        /// <param name="rememberMe">Value indicating whether the login information should be cached so that subsearquent login attempts can be done by calling <see cref="IAuthenticationService.Refresh()"/></param>
        /// <param name="cancellationToken">Ends a login still waiting for the user, e.g. for the browser to come back.</param>
        /// <returns><c>true</c> if the authentication was successful.</returns>
        Task<bool> Login(bool rememberMe, CancellationToken cancellationToken = default);

        /// <summary>
        /// Destroys the current authentication token. If <paramref name="forceLogout"/> is <c>true</c>, the token is 
        /// destroyed without showing any confirmation dialogs, otherwise the application should prompt for such confirmation before proceeding.
        /// </summary>
        /// <param name="forceLogout"></param>
        /// <returns><c>true</c> if the token was destroyed</returns>
        Task<bool> Logout(bool forceLogout);

        /// <summary>
        /// Attemps to silently refresh the authentication token if possible.
        /// </summary>
        /// <returns><c>true</c> if the refresh was successful and a new authentication token is avialable</returns>
        Task<bool> Refresh();

        /// <summary>
        /// Raised whenever the token is replaced; the event args carry the reason, so subscribers
        /// can tell a login from a renewal.
        /// </summary>
        event EventHandler<AccessTokenChangeEventArgs> AccessTokenChanged;

        /// <summary>
        /// Raised once the current token is no longer valid; Refresh can then attempt a silent
        /// renewal before the user has to sign in again.
        /// </summary>
        event EventHandler AccessTokenExpired;

        /// <summary>
        /// Registers a callback that runs during token refresh; disposing the returned handle
        /// removes the callback.
        /// </summary>
        IDisposable InterceptRefresh(Func<RefreshAccessTokenEventArgs, Task> callback);

        /// <summary>
        ///     If authentication service caches and persists auth token data to disk, use this to clear it.
        /// </summary>
        void ClearRefreshToken();
    }
}
