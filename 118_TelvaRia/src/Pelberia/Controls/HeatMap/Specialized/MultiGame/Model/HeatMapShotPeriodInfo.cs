/*
 * Describes one period of a game: its label, 1-based index, clock bounds and start offset from the
 * beginning of the game.
 */
using System;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
    public class HeatMapShotPeriodInfo
    {
        public HeatMapShotPeriodInfo(string name, uint index, TimeSpan minTime, TimeSpan maxTime, TimeSpan absoluteStartTime)
        {
            Name = name;
            Index = index;
            MinTime = minTime;
            MaxTime = maxTime;
            AbsoluteStartTime = absoluteStartTime;
        }

        public HeatMapShotPeriodInfo()
        {
        }

        public string Name { get; set; }
        public uint Index { get; set; }
        public TimeSpan MinTime { get; set; }
        public TimeSpan MaxTime { get; set; }
        public TimeSpan AbsoluteStartTime { get; set; }

        /// <summary>
        /// Makes a shallow copy. Every member is a string or a value type, so changing the copy
        /// does not affect the source.
        /// </summary>
        public HeatMapShotPeriodInfo Clone()
        {
            return MemberwiseClone() as HeatMapShotPeriodInfo;
        }
    }
}
