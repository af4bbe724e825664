/*
 * Telemetry event names and property keys for three video flows: MP4 import, package import and
 * local capture. Each flow has initiated, succeeded, failed and cancelled names shaped like
 * video.mp4.failed, plus a Properties class of keys. The values are static readonly strings, not
 * const, so they cannot serve as switch case labels or attribute arguments, and other assemblies
 * read them at run time.
 */
namespace Pelberia.SourceManager.VMS.Services.TelemetryEvents;

public static class Video
{
    public static class Mp4
    {
        public static readonly string Initiated = "video.mp4.initiated";
        public static readonly string Succeeded = "video.mp4.succeeded";
        public static readonly string Failed = "video.mp4.failed";
        public static readonly string Cancelled = "video.mp4.cancelled";

        public static class Properties
        {
            public static readonly string File = "file";
            public static readonly string AssetId = "assetId";
            public static readonly string Error = "error";
            public static readonly string ShouldOpenEdit = "shouldOpenEdit";
            public static readonly string PushToCloud = "pushToCloud";
            public static readonly string GameType = "gameType";
        }
    }

    public static class Import
    {
        public static readonly string Initiated = "video.import.initiated";
        public static readonly string Succeeded = "video.import.succeeded";
        public static readonly string Failed = "video.import.failed";
        public static readonly string Cancelled = "video.import.cancelled";
        /// <summary>
        /// Import keys differ from Mp4's: Package and VideoFile replace File, and there is no
        /// ShouldOpenEdit or GameType.
        /// </summary>
        public static class Properties
        {
            public static readonly string Package = "package";
            public static readonly string VideoFile = "videoFile";
            public static readonly string AssetId = "assetId";
            public static readonly string Error = "error";
            public static readonly string PushToCloud = "pushToCloud";
        }
    }

    public static class LocalCapture
    {
        public static readonly string Initiated = "video.localCapture.initiated";
        public static readonly string Succeeded = "video.localCapture.succeeded";
        public static readonly string Failed = "video.localCapture.failed";
        public static readonly string Cancelled = "video.localCapture.cancelled";
        /// <summary>
        /// The same keys as Mp4 except that there is no File key.
        /// </summary>
        public static class Properties
        {
            public static readonly string AssetId = "assetId";
            public static readonly string Error = "error";
            public static readonly string ShouldOpenEdit = "shouldOpenEdit";
            public static readonly string PushToCloud = "pushToCloud";
            public static readonly string GameType = "gameType";
        }
    }
}
