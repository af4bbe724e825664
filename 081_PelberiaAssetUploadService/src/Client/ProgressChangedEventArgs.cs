/*
 * Reports an upload's byte counts and derives the fraction and whole percent done.
 */
#nullable enable
namespace Pelberia.Asset.UploadService.Client
{
    using global::System;

    public record ProgressChangedEventArgs
    (
        IAssetUpload Upload,
        long TotalBytes,
        long BytesUploaded
    )
    {
        public double Progress => BytesUploaded / (double)TotalBytes;
        /// <summary>
        /// Floors, so 999 of 1000 bytes gives 99, not 100.
        /// </summary>
        public int ProgressPercent => (int)Math.Floor(Progress * 100);
    }
}
