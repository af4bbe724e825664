/*
 * Describes a basketball clip in a playlist: its side, length, clock, period, zone flag, scores
 * and shot position, plus play-by-play records typed by BasketballIntegration.
 */
using LanvaLix.Sport;

namespace LanvaLix.Editor
{
    public class BasketballPlaylistClip : PlaylistClip
    {
        public bool IsHome { get; set; }
        public int Duration { get; set; }
        public int Clock { get; set; }
        public int Period { get; set; }
        public bool IsZone { get; set; }
        public int HomeScore { get; set; }
        public int AwayScore { get; set; }
        public int ShotX { get; set; }
        public int ShotY { get; set; }
        public BasketballIntegration.PlayByPlayInfo[] Pbps { get; set; }
    }
}
