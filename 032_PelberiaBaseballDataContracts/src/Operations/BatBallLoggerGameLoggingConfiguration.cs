/*
 * Per-game logger setup holding separate home and away team configurations, so the two sides can
 * differ.
 */
namespace Pelberia.Baseball.DataContracts.Operations
{
    public class BatBallLoggerGameLoggingConfiguration
    {
        public BatBallLoggerTeamConfiguration HomeTeam { get; set; }
        public BatBallLoggerTeamConfiguration AwayTeam { get; set; }
    }
}
