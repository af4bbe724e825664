/*
 * Reports an upload's status transition, carrying both new and previous status.
 */
#nullable enable
namespace Pelberia.Asset.UploadService.Client
{
    public record StatusChangedEventArgs
    (
        IAssetUpload Upload,
        AssetUploadStatus NewStatus,
        AssetUploadStatus OldStatus
    );
}
