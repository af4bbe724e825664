/*
 * Describes how a process ended: when built from a flag, Error stays null; when built from an
 * error, Success stays false.
 */
using Pelberia.Vid.Sdk.Model.Common;
using System;

namespace Pelberia.Asset.EncodeClient
{
    public class ExitedEventArgs : EventArgs
    {
        public bool Success { get; }
        public Error Error { get; }

        public ExitedEventArgs(bool success)
        {
            Success = success;
        }

        public ExitedEventArgs(Error error)
        {
            Error = error;
        }
    }
}
