/*
 * Callback signature receiving the playlist item that has opened successfully.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void MediaOpenedDelegate(PlaylistItem playlistItem);
}
