/*
 * Describes a failed cache download with a reason enum, a handler delegate, and event args that
 * carry the exception, HTTP status, cancel flag, reason and URI.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public enum CacheDownloadFailedReasons {
        Unknown = 0,
        Canceled = 1,
        RequestError = 2,
        RequestFailed = 3,
        DownloadFailed = 4,
        DownloadFailedOutOfDiskSpace = 5
    }

    public delegate void CacheDownloadFailedDelegate(CacheDownloadFailedEventArgs args);

    /// <summary>
    /// Every property has its own setter, and nothing ties IsCanceled to Reason.
    /// </summary>
    public class CacheDownloadFailedEventArgs: EventArgs
    {
        public Exception Exception { get; set; }
        public int HTTPStatusCode { get; set; }
        public bool IsCanceled { get; set; }
        public CacheDownloadFailedReasons Reason { get; set; }
        public Uri FailedUri { get; set; }
    }
}
