/*
 * Status shared by uploads, files and chunks; InProgress is the zero value, so an unset status
 * reads as in progress.
 */
namespace Pelberia.Asset.UploadService.Models
{
    public enum UploadStatus
    {
        InProgress,
        Finished,
        Canceled
    }
}
