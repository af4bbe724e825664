namespace Pelberia.Common.Security
{
    /// <summary>
    /// Tells AccessTokenChanged handlers why the token was replaced, so a renewal can be handled
    /// differently from a fresh login.
    /// </summary>
    public enum AccessTokenChangeReason
    {
        /// <summary>
        /// Default value, used when no specific cause applies.
        /// </summary>
        None,

        /// <summary>
        /// Access token was set before the login
        /// </summary>
        LogIn,

        /// <summary>
        /// Access token was set because the login was renewed before token expiration
        /// </summary>
        RenewBeforeExpire,

        /// <summary>
        /// Access token was set because the login was renewed after token expiration
        /// </summary>
        RenewAfterExpire
    }
}
