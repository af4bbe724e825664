/*
 * Three chart flags for a game that keep away and home pitch charts apart from ingested charts.
 */
namespace Pelberia.Video.Express.Models
{
    public class GameTrackerWorkflowFlags
    {
        public bool HasAwayTeamPitchCharts { get; set; }
        public bool HasHomeTeamPitchCharts { get; set; }
        public bool HasIngestedCharts { get; set; }
    }
}
