/*
 * Asset download job carrying the asset lookup, a start and end range, preferred quality and
 * target; its identity and a ready-made finished job build on AssetHyperMediaSyncJobBase.
 */
using Pelberia.Asset.DownloadClient;

namespace Pelberia.Client.Media;

public class DownloadHyperMediaSyncJob : AssetHyperMediaSyncJobBase
{
    public override string Description => "Download from Synergy Cloud";

    public DownloadTaskBase? Download { get; internal set; }
    public IAssetLookup Asset { get; }
    public ulong Start { get; }
    public ulong End { get; }
    public VideoQuality PreferredVideoQuality { get; }
    public DownloadTarget Target { get; }

    public DownloadHyperMediaSyncJob(IAssetLookup assetInfo,
        ulong start,
        ulong end,
        VideoQuality preferredVideoQuality,
        DownloadTarget target = DownloadTarget.Cache,
        Guid? jobId = null) : base(assetInfo.AssetID, jobId)
    {
        Asset = assetInfo;
        Start = start;
        End = end;
        PreferredVideoQuality = preferredVideoQuality;
        Target = target;
    }

    public override int GetJobIdentifier()
    {
        // Adding Start and End keeps two ranges of the same asset from sharing an identifier.
        return HashCode.Combine(base.GetJobIdentifier(), Start, End);
    }

    /// <summary>
    /// Returns a job already at Done with progress 100, using range zero to zero and the highest
    /// quality.
    /// </summary>
    public static MediaSyncJob CompletedJob(IAssetLookup assetInfo)
    {
        return new DownloadHyperMediaSyncJob(assetInfo, 0, 0, VideoQuality.Highest)
        {
            Progress = 100,
            State = MediaSyncJobState.Done,
        };
    }
}
