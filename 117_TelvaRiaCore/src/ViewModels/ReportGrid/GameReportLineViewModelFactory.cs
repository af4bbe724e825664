/*
 * Builds report-grid rows for game reports and swaps the default row model for shot statistics
 * when a row's root id carries a shot value. CreateRootRowModel turns the root items of a
 * placeholder into one shot-stats TagReport. For models that have ShotTypeStats,
 * GetChildrenForRootRow groups the non-root items and builds one shot-stats child row per group.
 * Each shot-stats report combines per-shot-type and per-jumper-distance stats. Each of those two
 * parts computes its shares against the possession total of its own subset. Root and child rows
 * are GameTagReportLineViewModel instances.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Data;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class GameReportLineViewModelFactory : ReportLineViewModelFactory
{
    protected override TagReport CreateRootRowModel(TaggingReport sourceReport,
        KeyValuePair<TagPlaceholder, List<CustomReport>> sourceReportRow)
    {
        // Only rows whose root id has a Shot value take the shot-stats path; every other row gets
        // the base model.
        if (sourceReport.GetRootRow(sourceReportRow.Key).id.Shot.HasValue)
        {
            var nestedRows = sourceReport[sourceReportRow.Key].Where(c => c.id.IsRoot()).ToArray();
            // When ModelBuilder.GetTagReport returns null, the base model is used instead.
            return CreateShotStatsReport(nestedRows) ?? base.CreateRootRowModel(sourceReport, sourceReportRow);
        }

        return base.CreateRootRowModel(sourceReport, sourceReportRow);
    }

    protected override IReportRow CreateRootRow(TagReport tagReportModel, TagPlaceholder tagPlaceholder,
        ReportExpression reportExpression)
    {
        return new GameTagReportLineViewModel(tagReportModel, tagPlaceholder);
    }

    protected override IReportRow CreateChildRow(IReportRow parentRow, TagReport tagReportModel,
        TagPlaceholder tagPlaceholder)
    {
        return GameTagReportLineViewModel.CreateGameSubLine(parentRow, tagReportModel, tagPlaceholder);
    }

    protected override IEnumerable<IReportRow> GetChildrenForRootRow(IEnumerable<CustomReport> nestedRows,
        IReportRow parentRow, TagPlaceholder expression)
    {
        // Models without ShotTypeStats get the base children; only shot-stat models are split into
        // shot-type and distance children.
        if (parentRow.Model.ShotTypeStats == null)
        {
            return base.GetChildrenForRootRow(nestedRows, parentRow, expression);
        }
        else
        {
            return GetShotTypeChildrenForRootRow(nestedRows, parentRow, expression);
        }
    }

    private IEnumerable<IReportRow> GetShotTypeChildrenForRootRow(IEnumerable<CustomReport> nestedRows,
        IReportRow parentRow,
        TagPlaceholder expression)
    {
        // Clearing the shot and distance from each id makes items that differ only in those parts
        // share a key. Each group then holds the shot and distance items of one child line.
        var nestedRowsByShotTypeOrDistance = nestedRows.Where(r => !r.id.IsRoot()).ToLookup(r => r.id.CloneReportIdWithoutShotAndDistance().Key.Value);

        var shotTypeOrDistanceStats = nestedRowsByShotTypeOrDistance.Select(itemsGroup => CreateShotStatsReport(itemsGroup.ToArray())).ToArray();

        return shotTypeOrDistanceStats.Select(tagReport => CreateChildRow(parentRow, tagReport, expression)).ToArray();
    }

    private TagReport? CreateShotStatsReport(IReadOnlyCollection<CustomReport> reportItems)
    {
        var shotTypeStats = CreateShotTypeStats(reportItems);
        var shotDistanceStats = CreateShotDistanceStats(reportItems);

        // First() throws on an empty collection, so callers must pass at least one item. The first
        // item supplies the rest of the report.
        return ModelBuilder.GetTagReport(shotTypeStats, shotDistanceStats, reportItems.First());
    }

    private ShotTypeStats CreateShotTypeStats(IReadOnlyCollection<CustomReport> reportItems)
    {
        var shotTypeStatsReports = reportItems.Where(s => s.id.Shot.HasValue);
        // ToDictionary throws if two items share a Shot value, so each shot id must appear at most
        // once in the collection.
        var shotTypeStatsDict = shotTypeStatsReports.Where(s => s.id.Shot.HasValue)
            .ToDictionary(s => s.id.Shot, s => s);
        // Example: shot items with 30 and 10 possessions give a total of 40, which is passed to
        // every shot-type stat.
        var totalPossessions = shotTypeStatsReports.Sum(s => s.possessions);

        // The six shot ids are read in constructor order; an id missing from the items yields
        // ShotStat.Empty.
        return new ShotTypeStats(
            CreateShotStat(shotTypeStatsDict, 428, totalPossessions),
            CreateShotStat(shotTypeStatsDict, 430, totalPossessions),
            CreateShotStat(shotTypeStatsDict, 427, totalPossessions),
            CreateShotStat(shotTypeStatsDict, 424, totalPossessions),
            CreateShotStat(shotTypeStatsDict, 423, totalPossessions),
            CreateShotStat(shotTypeStatsDict, 406, totalPossessions));
    }

    private ShotDistanceStats CreateShotDistanceStats(IReadOnlyCollection<CustomReport> reportItems)
    {
        var shotDistanceStatsReports = reportItems.Where(s => s.id.JumperDistance.HasValue);
        var shotDistanceStatsDict = shotDistanceStatsReports.Where(s => s.id.JumperDistance.HasValue)
            .ToDictionary(s => s.id.JumperDistance, s => s);
        // This total counts only items that have a JumperDistance, so it is kept separate from the
        // shot-type total.
        var totalPossessions = shotDistanceStatsReports.Sum(s => s.possessions);

        return new ShotDistanceStats(
            CreateShotStat(shotDistanceStatsDict, 3, totalPossessions),
            CreateShotStat(shotDistanceStatsDict, 2, totalPossessions),
            CreateShotStat(shotDistanceStatsDict, 1, totalPossessions));
    }

    private ShotStat CreateShotStat(Dictionary<uint?, CustomReport> statsDictionary, uint statId, int totalPossessions)
    {
        statsDictionary.TryGetValue(statId, out var stats);
        // A missing id or a total of zero or less gives ShotStat.Empty, so ToShotStat never
        // receives a non-positive total.
        if (stats == null || totalPossessions <= 0)
        {
            return ShotStat.Empty;
        }

        return stats.ToShotStat(totalPossessions);
    }
}
