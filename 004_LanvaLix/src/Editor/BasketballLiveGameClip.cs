/*
 * Holds one basketball live-game clip: its side, period, clock, running scores, shot coordinates
 * and play-by-play entries, on top of LiveGameClip.
 */
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public class BasketballLiveGameClip : LiveGameClip
    {
        public bool IsHome { get; set; }
        public int Period { get; set; }
        public int Clock { get; set; }
        public int HomeScore { get; set; }
        public int AwayScore { get; set; }
        public int ShotX { get; set; }
        public int ShotY { get; set; }
        public BasketballLiveGamePbp[] Pbps { get; set; }
    }
}
