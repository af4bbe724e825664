/*
 * Defines a report row in which every statistic column returns the same OrderNumber, so sorting or
 * comparing these rows by any column orders them by OrderNumber alone. DisplayNumber is the only
 * value that notifies bindings when it changes.
 */
using ReactiveUI;

namespace TelvaRia.Core.ViewModels.DataPanel.Games;

/// <summary>
/// Deriving from ReactiveObject supplies the RaiseAndSetIfChanged helper that the DisplayNumber
/// setter relies on.
/// </summary>
public class ReportRowOrder : ReactiveObject, IReportRowOrder
{
    /// <summary>
    /// Plain auto-property that raises no change notification. Updating it after binding notifies
    /// nothing for it or for any of the properties below that read it.
    /// </summary>
    public int OrderNumber { get; set; }
    private int _displayNumber; 
    public int DisplayNumber {
        get { return _displayNumber; } 
        // RaiseAndSetIfChanged stores the value and raises PropertyChanged only when it differs
        // from the current one. Setting 3 twice in a row notifies once.
        set{ this.RaiseAndSetIfChanged(ref _displayNumber, value); } 
    }
    
    /// <summary>
    /// Mirrors OrderNumber, not DisplayNumber, so the two numbers stay independent. Changing
    /// DisplayNumber leaves this value untouched.
    /// </summary>
    public int DisplayNumberInternal => OrderNumber;
    /// <summary>
    /// Declared nullable, but here it always holds OrderNumber and is never null.
    /// </summary>
    public int? ArbitraryOrderNumber => OrderNumber;
    public int Possessions => OrderNumber;
    public int PossessionsPercentage => OrderNumber;
    public int PointsMade => OrderNumber;
    public int Ppp => OrderNumber;
    public int Turnover => OrderNumber;
    public int TurnoverPercentage => OrderNumber;
    public int ShotAttempt => OrderNumber;
    public int ShotMade => OrderNumber;
    public int ShotMiss => OrderNumber;
    public int FieldGoalPercentage => OrderNumber;
    public int AdjustedFieldGoalPercentage => OrderNumber;
    public int Shot2Attempt => OrderNumber;
    public int Shot2Made => OrderNumber;
    public int Shot2Miss => OrderNumber;
    public int Shot2Percentage => OrderNumber;
    public int Shot3Attempt => OrderNumber;
    public int Shot3Made => OrderNumber;
    public int Shot3Miss => OrderNumber;
    public int Shot3Percentage => OrderNumber;
    public int FtAttempt => OrderNumber;
    public int FtMade => OrderNumber;
    public int FtMiss => OrderNumber;
    public int FtPercentage => OrderNumber;
    public int Assist => OrderNumber;
    public int AssistToTurnovers => OrderNumber;
    public int Steal => OrderNumber;
    public int Stolen => OrderNumber;
    public int StealPercentage => OrderNumber;
    public int Block => OrderNumber;
    public int Blocked => OrderNumber;
    public int BlockPercentage => OrderNumber;
    public int DefReb => OrderNumber;
    public int OffReb => OrderNumber;
    /// <summary>
    /// Totals and percentages get no calculation here. With OrderNumber 4, TotReb, Ppp and
    /// FtPercentage each return 4.
    /// </summary>
    public int TotReb => OrderNumber;
    public int Foul => OrderNumber;
    public int ShootingFoulPercentage => OrderNumber;
    public int ScorePercentage => OrderNumber;
    public int PlusOne => OrderNumber;
    public int AndOnePercentage => OrderNumber;
    public int CompetitionName => OrderNumber;
    public int JumperPossessions => OrderNumber;
    public int JumperPossessionPercentage => OrderNumber;
    public int JumperAdjustedFGPercentage => OrderNumber;
    public int FloaterPossessions => OrderNumber;
    public int FloaterPossessionPercentage => OrderNumber;
    public int FloaterAdjustedFGPercentage => OrderNumber;
    public int DunkPossessions => OrderNumber;
    public int DunkPossessionPercentage => OrderNumber;
    public int DunkAdjustedFGPercentage => OrderNumber;
    public int LayupPossessions => OrderNumber;
    public int LayupPossessionPercentage => OrderNumber;
    public int LayupAdjustedFGPercentage => OrderNumber;
    public int TipPossessions => OrderNumber;
    public int TipPossessionPercentage => OrderNumber;
    public int TipAdjustedFGPercentage => OrderNumber;
    public int HookPossessions => OrderNumber;
    public int HookPossessionPercentage => OrderNumber;
    public int HookAdjustedFGPercentage => OrderNumber;
    public int JumperShortPossessions => OrderNumber;
    public int JumperShortPossessionPercentage => OrderNumber;
    public int JumperShortAdjustedFGPercentage => OrderNumber;
    public int JumperMediumPossessions => OrderNumber;
    public int JumperMediumPossessionPercentage => OrderNumber;
    public int JumperMediumAdjustedFGPercentage => OrderNumber;
    public int JumperLongPossessions => OrderNumber;
    public int JumperLongPossessionPercentage => OrderNumber;
    /// <summary>
    /// The last column follows the same rule, so every column ranks rows identically.
    /// </summary>
    public int JumperLongAdjustedFGPercentage => OrderNumber;
}
