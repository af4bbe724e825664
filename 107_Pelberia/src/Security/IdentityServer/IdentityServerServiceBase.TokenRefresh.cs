using System;
using System.Threading.Tasks;
using Pelberia.Common.Security;

namespace Pelberia.Security.IdentityServer;

public abstract partial class IdentityServerServiceBase
{
    /// <summary>
    /// How long before its expiry the access token is renewed.
    /// </summary>
    protected static readonly TimeSpan RenewBeforeExpiration = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Renews the access token when it is near or past its expiry. True while a valid token is
    /// held (renewed or still fresh). A failed renewal of an expired token ends the session
    /// (AccessTokenExpired) unless suppressExpired is set, as while retrying after wake-up.
    /// </summary>
    protected async Task<bool> TryRefreshTokenIfNeeded(bool suppressExpired = false)
    {
        var expiration = _accessTokenExpiration;
        if (expiration == default)
        {
            return false;
        }

        var now = DateTimeOffset.Now;
        if (expiration - now > RenewBeforeExpiration)
        {
            return true;
        }

        var expired = expiration <= now;
        var result = await Refresh(RefreshAccessTokenReason.RenewAccessToken);
        if (result.success)
        {
            AccessTokenChanged?.Invoke(this, new AccessTokenChangeEventArgs(
                expired ? AccessTokenChangeReason.RenewAfterExpire : AccessTokenChangeReason.RenewBeforeExpire));
            return true;
        }

        if (expired && !suppressExpired)
        {
            OnAccessTokenExpired();
        }

        return false;
    }
}
