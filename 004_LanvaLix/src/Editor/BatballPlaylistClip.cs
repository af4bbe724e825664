/*
 * Holds a bat-and-ball playlist clip with the game situation at the pitch and how it ended:
 * pitcher, hitter, inning and half, score, runners, outs and count, then the pitch and
 * ball-in-play results.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Editor
{
    public class BatballPlaylistClip : PlaylistClip
    {
        public VideoGroup VideoGroup { get; set; }
        public string Pitcher { get; set; }
        public string Hitter { get; set; }
        public int Inning { get; set; }
        public bool InningTop { get; set; }
        public int AwayTeamScore { get; set; }
        public int HomeTeamScore { get; set; }
        /// <summary>
        /// Runners on base are kept as one string rather than a structure, so its format is set by
        /// whatever code writes it.
        /// </summary>
        public string RunnersOnBase { get; set; }
        public int Outs { get; set; }
        public Count Count { get; set; }
        public string PitchResult { get; set; }
        public string PitchType { get; set; }
        /// <summary>
        /// Velocity is the only fractional value here, and this type fixes no unit for it.
        /// </summary>
        public double Velocity { get; set; }
        public string BipType { get; set; }
        public string BipResult { get; set; }
        public string NonBipResult { get; set; }
        public string SportId { get; set; }
    }
}
