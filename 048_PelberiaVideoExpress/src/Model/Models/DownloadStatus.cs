/*
 * Holds a game's video status, upload job ID and server; the extensions use these and a
 * DownloadType to decide which files exist and when the first or last file is ready.
 */
namespace Pelberia.VideoExpress.Model.Models {
    public class DownloadStatus {
        public GameVideoStatus GameVideoStatus { get; set; }
        public int UploadJobID { get; set; }
        public string Server { get; set; }
    }
    
    public static class DownloadTypeExtensions {
        public static bool HasRawFiles(this DownloadType type) => type != DownloadType.GameSegments;
        public static bool HasLiveDownloads(this DownloadType type) =>
            type == DownloadType.GameRaw || type == DownloadType.GameSegments;
        /// <summary>
        /// Either test alone is enough, so any positive UploadJobID makes both the first and the
        /// last file ready.
        /// </summary>
        public static bool IsFirstFileReady(this DownloadType type, DownloadStatus status) =>
            status.GameVideoStatus > GameVideoStatus.Unknown || status.UploadJobID > 0;
        public static bool IsLastFileReady(this DownloadType type, DownloadStatus status) =>
            status.GameVideoStatus == GameVideoStatus.Done || status.UploadJobID > 0;
    }
}
