/*
 * Callback signature carrying the failed playlist item, its exception and a MediaErrors category.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public delegate void MediaFailedDelegate(PlaylistItem playlistItem, Exception error, MediaErrors reason);
}
