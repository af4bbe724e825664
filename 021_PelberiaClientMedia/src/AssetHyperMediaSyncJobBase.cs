/*
 * Base for jobs bound to one asset: it holds the asset id and telemetry, numbers each job in
 * creation order, and keys cache patterns and job identity on the asset.
 */
using Pelberia.Client.Media.Sync.TelemetryEvents;

namespace Pelberia.Client.Media;

public abstract class AssetHyperMediaSyncJobBase : HyperMediaSyncJobBase
{
    public AssetHyperMediaSyncJobBase(string assetId, Guid? id = null, TelemetryVideoMetadata? telemetryVideoMetadata = null) : base(id)
    {
        AssetId = assetId;
        TelemetryVideoMetadata = telemetryVideoMetadata;
        Seq = Interlocked.Increment(ref _seqNum);
    }

    private static long _seqNum; 
    public string AssetId { get; }
    public TelemetryVideoMetadata? TelemetryVideoMetadata { get; }

    public long Seq { get; }
    public virtual bool CanUploadLive => false;

    public override string[] CacheMediaPatterns => new[] { AssetId };

    public override int GetJobIdentifier()
    {
        // Two jobs of the same runtime type for one asset get equal identifiers.
        return HashCode.Combine(GetType(), AssetId.GetHashCode());
    }
}
