/*
 * Immutable event data naming an upload, its source filename and destination relative path.
 */
namespace Pelberia.Asset.UploadService.Client;
public record FileAddedEventArgs(IAssetUpload Upload, string SourceFilename, string DestinationRelativePath);
