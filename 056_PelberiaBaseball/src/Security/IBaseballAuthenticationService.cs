/*
 * The login surface the app uses, built on the lower-level authentication service.
 */
using Pelberia.Baseball.Model;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.Security
{
    public interface IBaseballAuthenticationService
    {
        bool Offline { get; set; }

        bool CanTryAutoLogin { get; }

        string? AccessToken { get; }

        AuthenticationError Error { get; }

        /// <summary>
        /// Returns the user and whether that login was completed offline. forceOnline lets callers
        /// ask implementations to skip any offline shortcut.
        /// </summary>
        Task<(User user, bool offline)> Login(bool rememberMe, bool forceOnline = false);

        Task Logout();

        event EventHandler? AccessTokenExpired;

        void ClearRefreshToken();
    }
}
