namespace LanvaLix.Editor;

public enum MediaSourceType
{
    /// <summary>
    /// Values are implicit, and HyperAsset is the default (0).
    /// </summary>
    HyperAsset,
    MP4,
    WMV,
    ISM,
    TS,
    MP4Segment,
    Silverlight,
    Flash,
    Segment,
    File,
    Stream,
    Image,
    Unknown,
    Video,
    // The asset's stream as the stream clips name it: the hyper asset source a clip of the asset stores.
    Archive = HyperAsset
}
