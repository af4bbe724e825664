/*
 * Immutable progress data whose total adds RestoredUploadBytes to UploadedBytes and whose ratios
 * return 0 when Length is not positive.
 */
using System;

namespace Pelberia.Asset.UploadService.Client;
public record FileUploadProgressChangedEventArgs(IAssetUpload Upload, string FileUploadId, string SourceFilename, string DestinationRelativePath, long Length, long RestoredUploadBytes, long UploadedBytes)
{
    public long TotalBytesUploaded => RestoredUploadBytes + UploadedBytes;
    public double Progress => (Length <= 0) ? 0 : (1d * TotalBytesUploaded / Length);
    /// <summary>
    /// The floor means 999 of 1000 bytes reports 99, never 100.
    /// </summary>
    public int ProgressPercent => (Length <= 0) ? 0 : (int)Math.Floor(100m * TotalBytesUploaded / Length);
}
