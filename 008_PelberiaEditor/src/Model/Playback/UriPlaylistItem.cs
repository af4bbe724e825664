/*
 * Playlist item played from a URI string, which can start with live preview.
 */
namespace Pelberia.Editor.Model.Playback;

public class UriPlaylistItem : PlaylistItem
{
    public string Uri { get; set; }

    public bool StartWithLivePreview { get; set; }
}
