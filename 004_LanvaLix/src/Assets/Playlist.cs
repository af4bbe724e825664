using System.Collections.Generic;

namespace LanvaLix.Assets
{

    /// <summary>
    /// Represents a playlist of assets (Clip assets)     
    /// </summary>
    [System.Obsolete("Use PagedResponse<PlaylistClip> instead")]
    public class Playlist
    {
        public List<PlaylistClip> Clips { get; set; }
        public int TotalClips { get; set; }
        /// <summary>
        /// Dynamic values make the shape unchecked at compile time.
        /// </summary>
        public Dictionary<string, dynamic> Data { get; set; }
    }
}
