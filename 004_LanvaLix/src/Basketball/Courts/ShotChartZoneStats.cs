/*
 * Shot chart statistics grouped by court zone name, with a debugger view listing the zone and its
 * totals.
 */
using System.Diagnostics;

namespace LanvaLix.Basketball.Courts
{
    [DebuggerDisplay("Zone: {ZoneName}, TotalShots: {TotalShots}, FgMade: {FgMade}, FgPercentage: {FgPercentage}, FgPercentageEffective: {FgPercentageEffective}, AverageShotQuality: {AverageShotQuality}")]
    public class ShotChartZoneStats : ShotChartStats
    {
        public string ZoneName { get; set; }
    }
}
