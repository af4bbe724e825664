/*
 * Callback signature receiving the playlist item that has finished playing backwards.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void MediaEndedReverseDelegate(PlaylistItem playlistItem);
}
