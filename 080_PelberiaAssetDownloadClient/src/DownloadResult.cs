/*
 * Outcome of a download: succeeded, cancelled, or ended in error.
 */
namespace Pelberia.Asset.DownloadClient
{
    public enum DownloadResult
    {
        Success,
        Cancelled,
        Error
    }
}
