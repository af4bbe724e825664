/*
 * Lifecycle states of a download: not started, running, or one of three end states.
 */
namespace Pelberia.Asset.DownloadClient
{
    public enum DownloadStatus
    {
        NotStarted,
        InProgress,
        Completed,
        Canceled,
        Failed
    }
}
