/*
 * Holds integer ordering keys for one report row: two settable positions, a display number, an
 * optional arbitrary order, and one int per statistic column. The column block follows the names
 * of IReportRow's ReportValue properties. A key-stats block then adds competition name and, for
 * each shot type and jumper distance, possessions, possession share and adjusted field goal
 * percentage.
 */
namespace TelvaRia.Core.ViewModels.DataPanel
{
    public interface IReportRowOrder
    {
        /// <summary>
        /// OrderNumber and DisplayNumber are the only settable members; every other key is
        /// read-only through this interface.
        /// </summary>
        int OrderNumber { get; set; }
        int DisplayNumber { get; set; }
        int DisplayNumberInternal { get; }
        /// <summary>
        /// This key is nullable, so a row can have no arbitrary order at all, which is distinct
        /// from an order of 0.
        /// </summary>
        int? ArbitraryOrderNumber { get; }

        int Possessions { get; }
        int PossessionsPercentage { get; }
        int PointsMade { get; }
        int Ppp { get; }
        int Turnover { get; }
        int TurnoverPercentage { get; }
        int ShotAttempt { get; }
        int ShotMade { get; }
        int ShotMiss { get; }
        int FieldGoalPercentage { get; }
        int AdjustedFieldGoalPercentage { get; }
        int Shot2Attempt { get; }
        int Shot2Made { get; }
        int Shot2Miss { get; }
        int Shot2Percentage { get; }
        int Shot3Attempt { get; }
        int Shot3Made { get; }
        int Shot3Miss { get; }
        int Shot3Percentage { get; }
        int FtAttempt { get; }
        int FtMade { get; }
        int FtMiss { get; }
        int FtPercentage { get; }
        int Assist { get; }
        int AssistToTurnovers { get; }
        int Steal { get; }
        int Stolen { get; }
        int StealPercentage { get; }
        int Block { get; }
        int Blocked { get; }
        int BlockPercentage { get; }
        int DefReb { get; }
        int OffReb { get; }
        int TotReb { get; }
        int Foul { get; }
        int ShootingFoulPercentage { get; }
        int ScorePercentage { get; }
        int PlusOne { get; }
        int AndOnePercentage { get; }

        // key stats

        int CompetitionName { get; }

        /// <summary>
        /// Key-stat entries come in triples per shot type: possessions, possession percentage, then
        /// adjusted field goal percentage.
        /// </summary>
        int JumperPossessions { get; }
        int JumperPossessionPercentage { get; }
        int JumperAdjustedFGPercentage { get; }
        int FloaterPossessions { get; }
        int FloaterPossessionPercentage { get; }
        int FloaterAdjustedFGPercentage { get; }

        int DunkPossessions { get; }
        int DunkPossessionPercentage { get; }
        int DunkAdjustedFGPercentage { get; }
        int LayupPossessions { get; }
        int LayupPossessionPercentage { get; }
        int LayupAdjustedFGPercentage { get; }

        int TipPossessions { get; }
        int TipPossessionPercentage { get; }
        int TipAdjustedFGPercentage { get; }
        int HookPossessions { get; }
        int HookPossessionPercentage { get; }
        int HookAdjustedFGPercentage { get; }

        /// <summary>
        /// Jumpers are split further into short, medium and long, with the same three keys for
        /// each.
        /// </summary>
        int JumperShortPossessions { get; }
        int JumperShortPossessionPercentage { get; }
        int JumperShortAdjustedFGPercentage { get; }
        int JumperMediumPossessions { get; }
        int JumperMediumPossessionPercentage { get; }
        int JumperMediumAdjustedFGPercentage { get; }
        int JumperLongPossessions { get; }
        int JumperLongPossessionPercentage { get; }
        int JumperLongAdjustedFGPercentage { get; }
    }
}
