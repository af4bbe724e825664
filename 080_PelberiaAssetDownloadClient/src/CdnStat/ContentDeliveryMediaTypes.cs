namespace Pelberia.Asset.DownloadClient.CdnStat
{
    /// <summary>
    /// Kinds of content requested, HLS playlists and segments told apart.
    /// </summary>
    public enum ContentDeliveryMediaTypes
    {
        HLSPlaylist,
        HLSSegment,
        Other
    }
}
