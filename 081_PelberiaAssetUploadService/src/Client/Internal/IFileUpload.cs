/*
 * Exposes one file within an asset upload: its source, owning directory and upload, its
 * Queued/InProgress/Finished state, links to a previous version and to dependency files, and an
 * async attempt to read it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client.Internal
{
    internal interface IFileUpload
    {
        string SourceFilename { get; }
        DirectoryUploadDefinition Directory { get; }
        IFileUpload PreviousFileUpload { get; }
        UploadFile RestoredUploadFile { get; set; }
        UploadState State { get; }
        long Length { get; }
        IInternalAssetUpload AssetUpload { get; }
        IReadOnlyList<string> DependsOn { get; set; }
        DateTime? FileContentLockDateTime { get; }
        ValueTask<bool> TryReadFile(CancellationToken cancellationToken); 
    }
}
