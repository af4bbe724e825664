/*
 * Exception type that only passes its message on to the base Exception.
 */
using System;

namespace BelvoTo.Synergy.Shared.DeepLink
{
    public class SpacePreviewUnavailableException : Exception
    {
        public SpacePreviewUnavailableException(string message) : base(message)
        {
        }
    }
}
