/*
 * Decides which tag report columns let the user jump to the video player, using a fixed allow-list
 * of columns.
 */
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;


namespace TelvaRia.Core.Extensions;

public static class TagReportsExtensions
{
    /// <summary>
    /// Shows whether column allows to navigate to video player
    /// </summary>
    public static bool CanNavigateToVideoPlayer(this TagReportsColumn reportsColumn) =>
        reportsColumn switch
        {
            TagReportsColumn.TotalRebound
                or TagReportsColumn.DefensiveRebound
                or TagReportsColumn.OffensiveRebound
                or TagReportsColumn.Assist
                or TagReportsColumn.Blocked
                or TagReportsColumn.Block
                or TagReportsColumn.Steal
                or TagReportsColumn.Stolen
                or TagReportsColumn.FtAttempt
                or TagReportsColumn.FtMade
                or TagReportsColumn.FtMiss
                or TagReportsColumn.Possessions
                or TagReportsColumn.Turnover
                or TagReportsColumn.PointsMade
                or TagReportsColumn.ShotAttempt
                or TagReportsColumn.ShotMade
                or TagReportsColumn.ShotMiss
                or TagReportsColumn.Shot2Attempt
                or TagReportsColumn.Shot2Made
                or TagReportsColumn.Shot2Miss
                or TagReportsColumn.Shot3Attempt
                or TagReportsColumn.Shot3Made
                or TagReportsColumn.Shot3Miss
                or TagReportsColumn.PlusOne
                or TagReportsColumn.Foul => true,

            _ => false
        };
}
