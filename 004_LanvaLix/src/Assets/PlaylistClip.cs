/*
 * One clip in a playlist: title, comments, order and timestamps, the sport event, and the game,
 * player and video angles it comes from.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Assets
{
    public class PlaylistClip
    {
        public string Title { get; set; }
        public string Comments { get; set; }
        public uint Order { get; set; }
        public DateTime Added { get; set; }
        public DateTime Updated { get; set; }
        public bool IsHighlighted { get; set; }

        public SportEventRef Event { get; set; }
        /// <summary>
        /// Values are dynamic, so member access on them is resolved only at runtime.
        /// </summary>
        public Dictionary<string, dynamic> EventData { get; set; }

        //Asset information
        public GameRef Game { get; set; }
        public PlayerRef Player { get; set; }
        public List<VideoAngle> Angles { get; set; }
    }
}
