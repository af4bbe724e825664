using System;
using System.IO;
using Pelberia.Asset.UploadService.Client;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Serilog;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;

/// <summary>
/// On start, removes the saved upload definitions (UploadId.json in the upload work folder) of
/// uploads that have completed, so finished uploads are not restored again.
/// </summary>
public class UploadedAssetsCleanupService : IUploadedAssetsCleanupService
{
    private readonly UploadManager _uploadManager;

    public UploadedAssetsCleanupService(UploadManager uploadManager)
    {
        _uploadManager = uploadManager ?? throw new ArgumentNullException(nameof(uploadManager));
    }

    public void Start()
    {
        foreach (var upload in _uploadManager.GetUploads())
        {
            if (upload.Status != AssetUploadStatus.Completed)
            {
                continue;
            }

            var path = Path.Combine(_uploadManager.Options.WorkDir, upload.Definition.UploadId + ".json");
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Removing finished upload {UploadId} failed", upload.Id);
            }
        }
    }
}
