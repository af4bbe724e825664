/*
 * Averages for one named court zone, where each metric holds an overall average and five value
 * ranges, with null allowed for any value.
 */
namespace LanvaLix.Basketball.Courts
{
    public class CourtZoneAverages
    {
        public string ZoneName { get; set; }
        
        public CourtZoneBucketsValues<double?> PointsPerShot { get; set; }
        
        public CourtZoneBucketsValues<double?> FgPercentage { get; set; }

        public CourtZoneBucketsValues<double?> FgPercentageEffective { get; set; }

        public CourtZoneBucketsValues<double?> AverageShotQuality { get; set; }

        public CourtZoneBucketsValues<double?> AverageShotMaking { get; set; }
    }
}
