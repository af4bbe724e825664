/*
 * Playlist item played from an asset id, which can start with live preview.
 */
namespace Pelberia.Editor.Model.Playback;

public class HlsPlaylistItem : PlaylistItem
{
    public string AssetId { get; set; }
    public bool StartWithLivePreview { get; set; }
}
