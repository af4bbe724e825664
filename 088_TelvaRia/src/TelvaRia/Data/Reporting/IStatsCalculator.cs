/*
 * Declares basketball rate formulas that each return a double. Most take a count over possessions
 * or attempts, while three read a PossessionReport instead.
 */
using LanvaLix.Basketball;

namespace TelvaRia.Data.Reporting
{
    public interface IStatsCalculator
    {
        /// <summary>
        /// Possession counts are doubles, so fractional estimates can be passed, while made,
        /// attempted and game counts stay integers.
        /// </summary>
        double PointsPerPossession(int points, double possessions);
        double ScorePercentage(int score, double possessions);
        double TurnoverPercentage(int turnovers, double possessions);
        double FieldGoalsPercentage(int shotsMade, int shotsAttempts);
        double AdjustedFieldGoalsAttemptedPercentage(int pointsMade, int ftMade, int shotAttempts);
        double AssistToTurnovers(PossessionReport report);
        double StealPercentage(PossessionReport report);
        double BlockPercentage(PossessionReport report);
        double Shot2Percentage(int shot2Made, int shot2Attempt);
        double Shot3Percentage(int shot3Made, int shot3Attempt);
        double FreeThrowsPercentage(int ftMade, int ftAttempt);
        double ShootingFoulPercentage(int shotFouls, double possessions);
        double PlusOnePercentage(int plusOne, double possessions);
        double PossessionsPerGame(int totalPossessions, int gamesPlayed);
    }
}
