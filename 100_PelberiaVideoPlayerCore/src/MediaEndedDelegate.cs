/*
 * Callback signature receiving the playlist item whose forward playback has finished.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void MediaEndedDelegate(PlaylistItem playlistItem);
}
