/*
 * Event data carrying the reason an access token changed, fixed at construction.
 */
using System;

namespace Pelberia.Common.Security
{
    public sealed class AccessTokenChangeEventArgs : EventArgs
    {
        public AccessTokenChangeEventArgs(AccessTokenChangeReason reason)
        {
            Reason = reason;
        }

        public AccessTokenChangeReason Reason
        {
            get;
        }
    }
}
