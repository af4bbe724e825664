using System.Threading;
using System.Threading.Tasks;
using static Synergy.SynergyAppState.SynergyUserState;

namespace Pelberia.Common.UserManagement
{
    /// <summary>
    /// Interface that defines functions every authentication provider needs to have.
    /// </summary>
    public interface BaseAuthenticationProvider
    {
        /// <summary>
        /// Authentication steps, required to find if the user is logged in or not.
        /// </summary>
        /// <returns>Can return error value if the user is not logged in</returns>
        Task<LoginError> TryLoginWithRefreshToken(CancellationToken cancellationToken);

        /// <summary>
        /// Ends the session with the provider.
        /// </summary>
        Task Logout();

        /// <summary>
        /// Task that retrieves an access token from the authentication provider.
        /// </summary>
        Task<string> GetAccessTokenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Tells whether the user has to sign in again.
        /// </summary>
        bool IsReLoginRequired();
        
        /// <summary>
        /// Returns if the user can delete its own user account.
        /// </summary>
        /// <returns>true if the user can delete its own account.</returns>
        bool CanDeleteCurrentLoggedInUser();
        
        /// <summary>
        /// Task to delete the currently logged in user account.
        /// </summary>
        Task DeleteCurrentLoggedInUser();
    }
}
