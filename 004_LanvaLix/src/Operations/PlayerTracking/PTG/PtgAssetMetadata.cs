/*
 * Adds to AssetMetadata a video URL that is empty, not null, by default.
 */
using LanvaLix.Operations.GameWorkQueue;

namespace LanvaLix.Operations.PlayerTracking.PTG;

public class PtgAssetMetadata : AssetMetadata
{
    public string VideoUrl { get; set; } = string.Empty;
}
