/*
 * Enumerates why an access token refresh happens; None, value zero, is the default.
 */
namespace Pelberia.Common.Security
{
    public enum RefreshAccessTokenReason
    {
        None,
        AutoLogin,
        RenewAccessToken,
        Explicit
    }
}
