namespace Pelberia.Asset.DownloadClient.CdnStat
{
    /// <summary>
    /// Kinds of content requested, HLS playlists and segments told apart, and video and audio media.
    /// </summary>
    public enum ContentDeliveryMediaTypes
    {
        HLSPlaylist,
        HLSSegment,
        Other,
        Video,
        Audio
    }
}
