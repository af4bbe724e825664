/*
 * Builds a download or upload job for an asset view model and hands it to the media sync service.
 * Both paths go through ScheduleAsync. Only when the service accepts the job does it add an event
 * to the asset and register the job with the asset's operations monitor. A refused job leaves the
 * asset untouched, and the returned task still completes without error.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media.Primitives;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.Media.Sync;

/// <summary>
/// Schedules download and upload jobs of an asset on the media sync service and lets the asset's
/// operations monitor follow them.
/// </summary>
public class AssetSyncProvider : IAssetSyncProvider
{
    private readonly IMediaSyncService _mediaSyncService;

    public AssetSyncProvider(IMediaSyncService mediaSyncService)
    {
        _mediaSyncService = mediaSyncService ?? throw new ArgumentNullException(nameof(mediaSyncService));
    }

    public Task DownloadAssetAsync(AssetViewModel asset, DownloadTarget target, VideoQuality preferredVideoQuality)
    {
        // The lookup carries only the asset id; the preferred quality and the download target pass
        // straight to the job.
        var job = new DownloadFullHyperMediaSyncJob(new HyperAssetLookup { AssetID = asset.AssetId },
            preferredVideoQuality, target);
        return ScheduleAsync(asset, job, "Download Scheduled ...");
    }

    public Task UploadAssetAsync(AssetViewModel asset)
    {
        var job = new UploadHyperMediaSyncJob(asset.AssetId, asset.Name);
        return ScheduleAsync(asset, job, "Upload Scheduled ...");
    }

    private async Task ScheduleAsync(AssetViewModel asset, MediaSyncJob job, string message)
    {
        if (_mediaSyncService.RegisterJob(job))
        {
            await asset.AddEvent(message);
            asset.AssetOperationsMonitor.RegisterJob(job);
        }
    }
}
