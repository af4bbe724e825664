// ReSharper disable once CheckNamespace
#pragma warning disable 1591

namespace LanvaLix.Basketball.Courts
{
    /// <summary>
    /// Shot totals for one player on a shot chart, with the player's reference and an optional
    /// player number.
    /// </summary>
    public class ShotChartPlayerStats
    {
        public BasicMonikerRef Player { get; set; }

        public int? PlayerNumber { get; set; }

        public uint TotalShots { get; set; }

        public uint PointsScored { get; set; }

        public uint FgAttempt { get; set; }

        public uint FgMade { get; set; }

        public uint FgMiss { get; set; }

        public uint Fg2Made { get; set; }

        public uint Fg3Made { get; set; }

        /// <summary>
        /// Shot quality figures are nullable, unlike the unsigned shot counts above, so they can be
        /// absent for a player.
        /// </summary>
        public double? ShotQualityTotal { get; set; }

        public uint? ShotQualityAttempt { get; set; }

        public uint? LowShotQualityAttempt { get; set; }

        public uint? HighShotQualityAttempt { get; set; }
    }
}
