/*
 * Lists the columns of the Averages report. None is 0 and the rest count up in declaration order,
 * so Total is 1 and DoublePlay is 17.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Represents columns in the Averages report.
    /// </summary>
    public enum AveragesReportColumn
    {
        None = 0,
        Total,
        OnBasePercentage,
        OPS,
        Walks,
        HBP,
        Sacrifice,
        AtBat,
        BattingAverage,
        StrikeOuts,
        Hits,
        FirstBase,
        SecondBase,
        ThirdBase,
        HomeRun,
        SluggingAverage,
        RBI,
        DoublePlay,
    }
}
