/*
 * Extends IAssetUpload with callbacks that file uploads feed: byte counters for totals, progress
 * and previous versions, per-file start, progress and completion notices, and a check over named
 * dependency files.
 */
using System.Collections.Generic;

namespace Pelberia.Asset.UploadService.Client.Internal
{
    internal interface IInternalAssetUpload : IAssetUpload
    {
        UploadManagerOptions Options { get; }

        bool CheckDependencies(IReadOnlyList<string> files);

        void AddUploadedBytes(long count, bool restored);

        void AddPreviousFileVersionBytes(long count);

        void AddTotalBytes(long count);

        void OnFileUploadStarted(FileUpload file);

        void OnFileUploadProgressChanged(FileUpload file);

        void OnFileUploadCompleted(FileUpload file);
    }
}
