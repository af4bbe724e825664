/*
 * Carries the enriched data for one clip, keyed by Iid: angles, start offset and duration, scores,
 * event number, free-throw counts, tactical flags, shot location and play-by-play list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanvaLix.Editor
{
    public sealed class ClipEnhancedData
    {
        public string Id { get; set; }
        public int ActualFtAttempt { get; set; }
        public int ActualFtMade { get; set; }
        public List<Assets.VideoAngle> Angles { get; set; }
        public int AwayScore { get; set; }
        /// <summary>
        /// StartIn is a TimeSpan while Duration is a plain int, so the two must be brought to one
        /// unit before they are combined.
        /// </summary>
        public TimeSpan StartIn { get; set; }
        public int Duration { get; set; }
        public List<int> Roots { get; set; }
        public string Name { get; set; }
        public bool IsHome { get; set; }
        public int HomeScore { get; set; }
        public int EventNum { get; set; }
        public bool FoulShot { get; set; }
        public bool HardDouble { get; set; }
        public uint Iid { get; set; }
        public bool PickAndRoll { get; set; }
        public List<ClipPlayByPlay> PlayByPlays { get; set; }
        public int ShotX { get; set; }
        public int ShotY { get; set; }
        public int Turnover { get; set; }
        /// <summary>
        /// GameDate is nullable, so a clip can arrive with no game date.
        /// </summary>
        public DateTime? GameDate { get; set; }
        public bool Zone { get; set; }
    }
}
