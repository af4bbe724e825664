/*
 * Declares the enums that describe a sync job: media type, state, priority and download target.
 * Many state names are aliases for the same number, so Cached, Completed and Ended all equal Done.
 */
using System.Reactive.Subjects;
using Serilog;
using Pelberia.Client.Data;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Telemetry;
using ReactiveUI;

namespace Pelberia.Client.Media;

public enum MediaSyncJobType
{
    Unknown = 0,
    Image = 1,
    Video = 2
}

public enum MediaSyncJobState
{
    Unknown = 0,
    Pending = 1,
    InProgress = 2,
    Done = 3,
    Error = 4,
    Failed = 5,
    Reverted = 6,
    Canceled = 7,
    /// <summary>
    /// Aliased members share one value, so a switch on Done also matches these names, and ToString
    /// on such a value may print any of the names that share it.
    /// </summary>
    Cached = Done,
    FailedToCache = Failed,
    NoDownloadNeeded = 10,
    Pausing = 11,
    Finalizing = 12,
    Completed = Done,
    Ended = Done,
    Failure = Failed,
    Downloading = InProgress,
    Processing = InProgress,
    Queued = Pending,
    NotStarted = Unknown,
    TimedOut = Error
}

public enum SyncJobPriority
{
    /// <summary>
    /// Each priority is four times the one before (1, 4, 16, 64), and VeryHigh is only another name
    /// for High.
    /// </summary>
    Low = 1,
    Normal = 4,
    High = 16,
    VeryHigh = High,
    Critical = 64
}

public enum DownloadTarget
{
    /// <summary>
    /// Kiosk proxy cache storage
    /// </summary>
    Cache = 0,
    
    /// <summary>
    /// Managed by sync service client storage
    /// </summary>
    Permanent = 1
}

internal static class MediaSyncJobProperties
{
    public const string GroupIdentifier = "GroupId";
}
