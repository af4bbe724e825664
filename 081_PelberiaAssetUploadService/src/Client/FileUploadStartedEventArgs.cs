namespace Pelberia.Asset.UploadService.Client;
/// <summary>
/// Reports one file of Upload starting, with the id the service gave it.
/// </summary>
public record FileUploadStartedEventArgs(IAssetUpload Upload, string FileUploadId, string SourceFilename, string DestinationRelativePath, long Length);
