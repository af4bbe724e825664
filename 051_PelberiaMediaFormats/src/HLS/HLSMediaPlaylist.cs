/*
 * Models a media playlist as header values plus an ordered segment list that the constructor
 * creates empty. IsFinal and TotalDuration are plain settable properties and are not derived from
 * the segments here.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Media.Formats.HLS
{
    public class HLSMediaPlaylist : HLSPlaylist
    {
        public int TargetDuration { get; set; }
        public int MediaSequence { get; set; }
        public HLSMediaPlaylistType MediaPlaylistType { get; set; }
        public List<HLSMediaSegment> Segments { get; set; }

        public bool IsFinal { get; set; }
        public TimeSpan TotalDuration { get; set; }

        public HLSMediaPlaylist()
        {
            Segments = new List<HLSMediaSegment>();
        }
    }
}
