/*
 * Callback signatures for playlist-item changes and state changes, each passing the old value and
 * then the new one, and for per-player duration changes identified by an index.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public delegate void CurrentPlaylistItemChangedDelegate(PlaylistItem oldPlaylistItem, PlaylistItem newPlaylistItem);

    public delegate void CurrentStateChangedDelegate(VideoState oldState, VideoState newState);

    public delegate void DurationChangedByPlayerDelegate(int playerIndex, TimeSpan duration, TimeSpan totalDuration);
}
