/*
 * Thrown when a transmux download finishes without reaching 100% progress.
 */
namespace Pelberia.VideoExpress.Services
{
    using System;

    public class DownloadHLSTransmuxException : Exception
    {
    }
}
