/*
 * Immutable event data pairing an upload with two speed readings in Mbps.
 */
namespace Pelberia.Asset.UploadService.Client;
public record UploadSpeedChangedEventArgs(IAssetUpload Upload, double UploadSpeedMbps, double SessionUploadSpeedMbps);
