/*
 * Event data for a token refresh, with the reason fixed at construction and settable flags that
 * handlers use to report back.
 */
using System;

namespace Pelberia.Common.Security
{
    public class RefreshAccessTokenEventArgs : EventArgs
    {
        /// <summary>
        /// Starts true, while Success and Handled start false.
        /// </summary>
        public Boolean Retry { get; set; } = true;

        public RefreshAccessTokenEventArgs(RefreshAccessTokenReason reason)
        {
            Reason = reason;
        }

        public RefreshAccessTokenReason Reason
        {
            get;
        }

        public Boolean Success
        {
            get;
            set;
        }

        public Boolean Handled
        {
            get;
            set;
        }
    }
}
