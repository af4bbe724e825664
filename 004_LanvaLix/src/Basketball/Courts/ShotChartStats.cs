/*
 * Abstract base for the cell and zone shot chart variants, holding shot count, made field goals,
 * and nullable percentages and average shot quality.
 */
using System.Diagnostics;

namespace LanvaLix.Basketball.Courts
{
    [DebuggerDisplay("TotalShots: {TotalShots}, FgMade: {FgMade}, FgPercentage: {FgPercentage}, FgPercentageEffective: {FgPercentageEffective}, AverageShotQuality: {AverageShotQuality}")]
    public abstract class ShotChartStats
    {
        public uint TotalShots { get; set; }

        public uint FgMade { get; set; }

        public double? FgPercentage { get; set; }

        public double? FgPercentageEffective { get; set; }

        public double? AverageShotQuality { get; set; }
    }
}
