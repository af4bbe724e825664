using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel;
public enum DataPanelReports
{
    None = 0,
    Count = 1,
    PlateAppearance = 2,
    Averages = 3,
    PickoffAttempt = 4,
    Pitch = 5,
    HittingApproach = 6,
    PlateDiscipline = 7,
    BallInPlay = 8,
    Fielding = 9,
    Throwing = 10,
    Baserunning = 11,
    BuntAttempts = 12,
    BasicStats = 13,
    PitchSummary = 14,
    /// <summary>
    /// Default is an alias of BasicStats, not a separate report. Both have value 13.
    /// </summary>
    Default = BasicStats,

    // Named by the multi-game view models of 075 (All stands for every report and is turned into
    // HR for a chart; Game is the report type of a chart saved without report data). HR, a new
    // chart's report type, and Game are no data panel reports: the data panel keeps its selected
    // report for them.
    All = 15,
    HR = None,
    MultiGameList = 17,
    Game = None,
}
