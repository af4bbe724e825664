/*
 * Base for master and media playlists, holding the fields they share. Content is not kept in sync
 * with the other properties here.
 */
using System;

namespace Pelberia.Media.Formats.HLS
{
    public abstract class HLSPlaylist
    {
        public HLSPlaylistType PlaylistType { get; set; }
        public string Content { get; set; }
        public int Version { get; set; }
        public HLSStart Start { get; set; }

        protected HLSPlaylist()
        {
        }

    }
}
