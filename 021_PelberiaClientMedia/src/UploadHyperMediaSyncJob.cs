/*
 * Upload job for one asset with its title and transfer handle; because it may start offline,
 * ShouldStart and ShouldRetry skip the connectivity check.
 */
using Pelberia.Asset.UploadService.Client;
using Pelberia.Client.Media.Sync.TelemetryEvents;

namespace Pelberia.Client.Media;

public class UploadHyperMediaSyncJob : AssetHyperMediaSyncJobBase
{
    public override string Description => "Upload to Synergy Cloud";

    public string AssetTitle { get; }
    public IAssetUpload? Transfer { get; internal set; }
    protected override bool CanStartWhenOffline => true;

    public UploadHyperMediaSyncJob(string assetId, string assetTitle, Guid? jobId = null,
        TelemetryVideoMetadata? telemetryVideoMetadata = null) : base(assetId, jobId, telemetryVideoMetadata)
    {
        AssetTitle = assetTitle;
    }
}
