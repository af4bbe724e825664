/*
 * V3 copy of the status values; InProgress is the default value.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public enum UploadStatus
    {
        InProgress,
        Finished,
        Canceled
    }
}
