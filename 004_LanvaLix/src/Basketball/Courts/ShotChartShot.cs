/*
 * One shot on a shot chart: the game and event it belongs to, the shooter and an optional
 * secondary player, period and clock, points attempted and scored, distance, shot quality, and
 * where it was taken as grid cell, zone name and coordinates.
 */
using System;

namespace LanvaLix.Basketball.Courts
{
    public class ShotChartShot
    {
        public string EventId { get; set; }
        public string GameId { get; set; }
        public BasicMonikerRef Player { get; set; }
        public int? PlayerNumber { get; set; }
        public BasicMonikerRef SecondaryPlayer { get; set; }
        public int? SecondaryPlayerNumber { get; set; }
        public string GameName { get; set; }
        public DateTime GameDate { get; set; }
        public uint PointsAttempted { get; set; }
        public uint PointsScored { get; set; }
        public string Description { get; set; }
        public int Period { get; set; }
        public int Clock { get; set; }
        public int ShotDistance { get; set; }
        public double? ShotQuality { get; set; }
        /// <summary>
        /// The level is a non-nullable enum, so it always holds a value, the enum's default if
        /// unset, even when ShotQuality is null.
        /// </summary>
        public ShotQualityLevelType ShotQualityLevel { get; set; }
        public CourtCell Cell { get; set; }
        public string ZoneName { get; set; }

        public Point Coordinates { get; set; }
    }
}
