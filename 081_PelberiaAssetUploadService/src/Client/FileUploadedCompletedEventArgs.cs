namespace Pelberia.Asset.UploadService.Client;
/// <summary>
/// Reports one file of Upload finished; bytes of an earlier session count as restored.
/// </summary>
public record FileUploadedCompletedEventArgs(IAssetUpload Upload, string FileUploadId, string SourceFilename, string DestinationRelativePath, long Length, long RestoredUploadBytes, long UploadedBytes)
{
    public long TotalBytesUploaded => RestoredUploadBytes + UploadedBytes;
}
