/*
 * Adds a logout that never throws. Any exception from Logout, such as the offline wrapper refusing
 * it, is logged as a warning and reported as false.
 */
namespace Pelberia.Baseball.Security
{
    public static class Extensions
    {
        public static async Task<bool> TryLogout(this IBaseballAuthenticationService @this)
        {
            try
            {
                await @this.Logout();
                return true;
            }
            catch (Exception ex)
            {
                @this.LogWarning("Authentication", ex, "Failed to log out.");
                return false;
            }
        }
    }
}
