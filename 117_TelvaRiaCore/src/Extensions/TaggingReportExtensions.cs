/*
 * Converts and combines tagging report data. It splits a report by generation stage, maps a view
 * option to a possession option, turns custom reports into play type and shot stats with a share
 * of total possessions, and merges per-game entries of one report into another.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;


namespace TelvaRia.Core.Extensions;

public static class TaggingReportExtensions
{
    /// <summary>
    /// Returns work-stage tags from tagging report
    /// </summary>
    /// <param name="taggingReport"></param>
    /// <returns></returns>
    public static IEnumerable<KeyValuePair<TagPlaceholder, List<CustomReport>>> GetDefaultStageTagReports(
        this TaggingReport taggingReport) => 
        taggingReport.Where(p => p.Key.GenerationStageType.HasFlag(ReportGenerationStageType.Default));
    
    /// <summary>
    ///  Returns post-stage tags from tagging report
    /// </summary>
    public static IEnumerable<KeyValuePair<TagPlaceholder, List<CustomReport>>> GetPostStageTagReports(
        this TaggingReport taggingReport) => 
        taggingReport.Where(p => p.Key.GenerationStageType.HasFlag(ReportGenerationStageType.Post));
    /// <summary>
    /// Any option other than PerGame maps to total possessions.
    /// </summary>
    public static PossessionOptions ToPossessionOption(this ReportsViewOption column) =>
        column == ReportsViewOption.PerGame
            ? PossessionOptions.PerGamePossessions
            : PossessionOptions.TotalPossessions;

    /// <summary>
    /// Share example: 12 possessions of 48 total gives 12.0 / 48 * 100 = 25. The double cast keeps
    /// the division fractional, and a zero total yields infinity or NaN rather than an exception.
    /// </summary>
    public static PlayTypeStat ToPlayTypeStat(this CustomReport customReport, int totalPossessions) =>
        new(customReport.id, customReport.possessions, (double)customReport.possessions / totalPossessions * 100,
            customReport.ppp);

    public static ShotStat ToShotStat(this CustomReport customReport, int totalPossessions) =>
        new(customReport.id, customReport.possessions, (double)customReport.possessions / totalPossessions * 100,
            customReport.AdjustedFieldGoalPercentage);
    
    public static TaggingReport MergeGamesReports(this TaggingReport targetReport, TaggingReport sourceReport)
    {
        // Keys from both reports are cast to GameTagPlaceholder, so a key of another placeholder
        // type throws, and duplicate game ids in the target also throw.
        var gamesEntriesDict = targetReport.ToDictionary(r => ((GameTagPlaceholder)r.Key).GameId,
            r => r.Value);

        foreach (var (gameIdPlaceholder, tagReports) in sourceReport
                     .Select(i => (Key: (GameTagPlaceholder)i.Key, Value: i.Value))
                     .Where(i => gamesEntriesDict.ContainsKey(i.Key.GameId)))
        {
            // Appends into the target's own lists, so targetReport is changed in place, and source
            // games absent from the target are dropped.
            gamesEntriesDict[gameIdPlaceholder.GameId].AddRange(tagReports);
        }

        return targetReport;
    }
}
