/*
 * Enumerates authentication failure kinds; None, value zero, is the default.
 */
namespace Pelberia.Common.Security
{
    public enum AuthenticationError
    {
        None,
        Failed,
        Response,
        AccessDenied,
        InvalidState,
        AccessToken,
        TokenNotYetValid,
        TokenExpired,
        NoPermissions
    }
}
