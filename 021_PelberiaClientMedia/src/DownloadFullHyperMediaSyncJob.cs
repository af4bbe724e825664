/*
 * Download job built with zero start and end, passing every other argument through to
 * DownloadHyperMediaSyncJob.
 */
using Pelberia.Asset.DownloadClient;

namespace Pelberia.Client.Media;

public class DownloadFullHyperMediaSyncJob : DownloadHyperMediaSyncJob
{
    public DownloadFullHyperMediaSyncJob(IAssetLookup assetInfo, VideoQuality preferredVideoQuality, DownloadTarget target = DownloadTarget.Cache, Guid? jobId = null) : base(assetInfo,0,0,preferredVideoQuality, target, jobId)
    {
    }
}
