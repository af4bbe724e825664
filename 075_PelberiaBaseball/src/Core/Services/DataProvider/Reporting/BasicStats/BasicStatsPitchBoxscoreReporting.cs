/*
 * Builds a pitch boxscore report. One request sends eighteen filter expressions, and each is the
 * user's filter narrowed by a pitch-kind set, a pitch-result set or the out-of-zone condition. The
 * server returns one result row per expression, or one row per pitch kind for grouped expressions.
 * FillReportModel splits the rows by their Idd into pitch-type rows (0 to 3), pitch-result rows (4
 * to 13) and out-of-zone rows (14 to 17), then fills counts and percentages. GetPitchAssets calls
 * BuildExpression again and indexes it by a row's Idd to fetch the video behind one cell, so both
 * methods depend on the list's order.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats;

/// <summary>
/// Serves both as the data report for the basic stats pitch table and as the builder of its
/// expression list.
/// </summary>
public class BasicStatsPitchBoxscoreReporting : DataReport<BasicStatsReport, PitchBoxscoreReportResult>, IReportOneExpressionBuilder
{
    #region members
    /// <summary>
    /// Marks a row that is not split by pitch kind or result. Rows from ungrouped expressions carry
    /// this Kind, and null input produces placeholder rows cast from it.
    /// </summary>
    private const int AnyKind = -1;

    /// <summary>
    /// These index constants equal positions in the list returned by BuildExpression, which is how
    /// a result's Idd maps back to its expression. Reordering that list without updating these
    /// constants breaks both FillReportModel and GetPitchAssets.
    /// </summary>
    private const uint PitchTypeFirstRowIndex = 0;
    private const uint PitchTypeLastRowIndex = 3;
    private const uint PitchTypeFastballIndex = 2;
    private const uint PitchTypeUnknownIndex = 3;

    /// <summary>
    /// Converts a pitch-result Idd to its PitchResult value: Idd 5 gives 1 and Idd 13 gives 9. Idd
    /// 4 is the overall row and uses AnyKind instead.
    /// </summary>
    private const int RowShift = 4;
    private const uint PitchResultFirstRowIndex = 4;
    private const uint PitchResultlastRowIndex = 13;

    private const uint PitchTypeFirstOfOutOfZonesRowIndex = 14;
    private const uint PitchTypeLastOfOutOfZonesRowIndex = 17;
    private const uint PitchTypeOverallOfOutOfZonesIndex = 14;
    private const uint PitchTypeGroupOfOutOfZonesIndex = 15;
    private const uint PitchTypeFastballOfOutOfZonesIndex = 16;
    private const uint PitchTypeUnknownOfOutOfZonesIndex = 17;

    private readonly string _outOfZoneExp = DataReportBuilder.GetOutOfZonesExpression();
    /// <summary>
    /// The group set excludes exactly the kinds listed in the fastball and unknown sets, so the
    /// three sets are disjoint and together cover every kind.
    /// </summary>
    private readonly string _pitchTypeGroupExp = "pitchkind nin [8,15,6,1,0]";
    private readonly string _pitchTypeFastballExp = "pitchkind in [8,15,6]";
    private readonly string _pitchTypeUnknownExp = "pitchkind in [1,0]";

    private readonly string _pitchResultBallExp = "pitchtype in [2,3,4,15,18,12]";
    private readonly string _pitchResultFoulExp = "pitchtype in [7,8,9]";
    private readonly string _pitchResultBipExp = "pitchtype in [13,14]";
    private readonly string _pitchResultStrikeTakenExp = "pitchtype in [19,5,6]";
    private readonly string _pitchResultStrikeSwingingExp = "pitchtype in [10,11,16,20,21]";
    private readonly string _pitchResultAutoBallExp = "pitchtype eq 0 and pitchresultmodifier eq 1";
    private readonly string _pitchResultAutoStrikeExp = "pitchtype eq 0 and pitchresultmodifier eq 2";
    private readonly string _pitchResultIllegalPitchExp = "pitchtype eq 0 and pitchresultmodifier eq 5";
    /// <summary>
    /// Takes only the modifier values not claimed by the auto ball, auto strike and illegal pitch
    /// rows, so a pitch with pitchtype 0 falls into at most one of those four rows.
    /// </summary>
    private readonly string _pitchResultUnknownExp = "pitchtype in [1,17,0] and pitchresultmodifier nin [1,2,5]";

    public BasicStatsPitchBoxscoreReporting(DataFilter filter, IProgress<string> progressReporter, IPelberiaClient client, ITimeZonesProvider timeZonesProvider) :
        base(filter, progressReporter, client, timeZonesProvider)
    {
    }
    #endregion

    /// <summary>
    /// Each string's position is its row index: 0 is overall, 1 is grouped by kind, 2 is fastball
    /// and 3 is unknown. Index 4 is a second overall query used as the pitch-result total, 5 to 13
    /// are the result sets, and 14 to 17 repeat the four pitch-type queries restricted to
    /// out-of-zone pitches. Entries ending in "group pitchkind" return one row per kind rather than
    /// a single row.
    /// </summary>
    public List<string> BuildExpression()
    {
        var expression = Filter.GetStringExpression();

        return new List<string>
        {
            expression,
            $"{expression} and {this._pitchTypeGroupExp} group pitchkind",
            $"{expression} and {this._pitchTypeFastballExp}",
            $"{expression} and {this._pitchTypeUnknownExp}",

            $"{expression}",
            $"{expression} and {this._pitchResultBallExp}",
            $"{expression} and {this._pitchResultFoulExp}",
            $"{expression} and {this._pitchResultBipExp}",
            $"{expression} and {this._pitchResultStrikeTakenExp}",
            $"{expression} and {this._pitchResultStrikeSwingingExp}",
            $"{expression} and {this._pitchResultAutoBallExp}",
            $"{expression} and {this._pitchResultAutoStrikeExp}",
            $"{expression} and {this._pitchResultIllegalPitchExp}",
            $"{expression} and {this._pitchResultUnknownExp}",

            $"{expression} and {this._outOfZoneExp}",
            $"{expression} and {this._pitchTypeGroupExp} and {this._outOfZoneExp} group pitchkind",
            $"{expression} and {this._pitchTypeFastballExp} and {this._outOfZoneExp}",
            $"{expression} and {this._pitchTypeUnknownExp} and {this._outOfZoneExp}"
        };
    }

    /// <summary>
    /// Null input yields one empty placeholder row per section, while an empty list yields no rows
    /// at all.
    /// </summary>
    public override BasicStatsReport FillReportModel(List<PitchBoxscoreReportResult>? reports)
    {
        var result = new BasicStatsReport(this.Filter);

        if (reports != null)
        {
            // Rows are picked by Idd range rather than by list position, so the three sections may
            // be interleaved in the input.
            var basicPitchTypesReportResults = reports.Where(w => w.Id.Idd >= PitchTypeFirstRowIndex && w.Id.Idd <= PitchTypeLastRowIndex).ToArray();
            var basicOutOfZonePitchTypesReportResults = reports.Where(w => w.Id.Idd >= PitchTypeFirstOfOutOfZonesRowIndex && w.Id.Idd <= PitchTypeLastOfOutOfZonesRowIndex).ToArray();

            // Holds the chase denominator, the out-of-zone total matching the current row. It is
            // declared outside the loop and starts at 0, so when there are no out-of-zone rows
            // every chase percentage is computed against 0.
            var totalPitchesInOutOfZonesWithNullPitchType = 0;
            if (basicPitchTypesReportResults.Any())
            {
                // The pitch-share denominator is the Total of the first row in this section, which
                // is expected to be the overall row at Idd 0. For example, a row with Total 30
                // under an overall Total of 120 gets PCT(30, 120).
                var totalPitches = basicPitchTypesReportResults.First().Total;
                foreach (var itemPitchType in basicPitchTypesReportResults)
                {
                    var brsrRow = new BasicStatsReportResult((PitchTypeBS)itemPitchType.Id.Kind, DistributionTable.PitchType, itemPitchType.Id);

                    if (basicOutOfZonePitchTypesReportResults.Any() && itemPitchType.Id.Idd != PitchTypeFastballOfOutOfZonesIndex && itemPitchType.Id.Idd != PitchTypeUnknownOfOutOfZonesIndex)
                    {
                        // A grouped row with a real kind is matched to the out-of-zone grouped row
                        // of the same kind at Idd 15, and an AnyKind row to the overall
                        // out-of-zone row at Idd 14. SingleOrDefault throws if two rows match.
                        if (itemPitchType.Id.Kind != AnyKind)
                        {
                            totalPitchesInOutOfZonesWithNullPitchType = basicOutOfZonePitchTypesReportResults.SingleOrDefault(sd => sd.Id.Idd == PitchTypeGroupOfOutOfZonesIndex && sd.Id.Kind == itemPitchType.Id.Kind)?.Total ?? 0;
                        }
                        else
                        {
                            totalPitchesInOutOfZonesWithNullPitchType = basicOutOfZonePitchTypesReportResults.SingleOrDefault(sd => sd.Id.Idd == PitchTypeOverallOfOutOfZonesIndex && sd.Id.Kind == itemPitchType.Id.Kind)?.Total ?? 0;
                        }
                    }

                    if (basicOutOfZonePitchTypesReportResults.Any() && itemPitchType.Id.Idd == PitchTypeOverallOfOutOfZonesIndex && itemPitchType.Id.Kind == AnyKind)
                    {
                        totalPitchesInOutOfZonesWithNullPitchType = basicOutOfZonePitchTypesReportResults.SingleOrDefault(sd => sd.Id.Idd == PitchTypeOverallOfOutOfZonesIndex)?.Total ?? 0;
                    }

                    // The fastball and unknown queries are not grouped, so their rows come back
                    // with AnyKind. They are relabelled by Idd here and paired with their
                    // out-of-zone counterparts at Idd 16 and 17.
                    if (itemPitchType.Id.Idd == PitchTypeFastballIndex && itemPitchType.Id.Kind == AnyKind)
                    {
                        brsrRow = new BasicStatsReportResult(PitchTypeBS.Fastball, DistributionTable.PitchType, itemPitchType.Id);
                        if (basicOutOfZonePitchTypesReportResults.Any())
                        {
                            totalPitchesInOutOfZonesWithNullPitchType = basicOutOfZonePitchTypesReportResults.SingleOrDefault(sd => sd.Id.Idd == PitchTypeFastballOfOutOfZonesIndex)?.Total ?? 0;
                        }
                    }

                    if (itemPitchType.Id.Idd == PitchTypeUnknownIndex && itemPitchType.Id.Kind == AnyKind)
                    {
                        brsrRow = new BasicStatsReportResult(PitchTypeBS.Unknown, DistributionTable.PitchType, itemPitchType.Id);

                        if (basicOutOfZonePitchTypesReportResults.Any())
                        {
                            totalPitchesInOutOfZonesWithNullPitchType = basicOutOfZonePitchTypesReportResults.SingleOrDefault(sd => sd.Id.Idd == PitchTypeUnknownOfOutOfZonesIndex)?.Total ?? 0;
                        }
                    }

                    // Only the Pct cells are marked as percentages; the count cells keep their
                    // default cell type while still carrying a percentage.
                    brsrRow.PitchTypeRes.PitchTypePct.ReportCellType = ReportCellType.Percentage;
                    brsrRow.PitchTypeRes.PitchTypeBallPct.ReportCellType = ReportCellType.Percentage;
                    brsrRow.PitchTypeRes.PitchTypeStrikePct.ReportCellType = ReportCellType.Percentage;
                    brsrRow.PitchTypeRes.PitchTypeSwingPct.ReportCellType = ReportCellType.Percentage;
                    brsrRow.PitchTypeRes.PitchTypeMissPct.ReportCellType = ReportCellType.Percentage;
                    brsrRow.PitchTypeRes.PitchTypeChasePct.ReportCellType = ReportCellType.Percentage;

                    // A missing average speed is shown as 0.
                    brsrRow.PitchTypeRes.PitchTypeSpeedAvg = itemPitchType.AverageSpeed ?? 0;

                    brsrRow.PitchTypeRes.PitchTypeTotal.Count = itemPitchType.Total;
                    brsrRow.PitchTypeRes.PitchTypeTotal.Percentage = PCT(itemPitchType.Total, totalPitches);
                    brsrRow.PitchTypeRes.PitchTypePct.Percentage = PCT(itemPitchType.Total, totalPitches);

                    brsrRow.PitchTypeRes.PitchTypeBall.Count = itemPitchType.Ball;
                    brsrRow.PitchTypeRes.PitchTypeBall.Percentage = PCT(itemPitchType.Ball, itemPitchType.Total);
                    brsrRow.PitchTypeRes.PitchTypeBallPct.Percentage = PCT(itemPitchType.Ball, itemPitchType.Total);

                    brsrRow.PitchTypeRes.PitchTypeStrike.Count = itemPitchType.Strike;
                    brsrRow.PitchTypeRes.PitchTypeStrike.Percentage = PCT(itemPitchType.Strike, itemPitchType.Total);
                    brsrRow.PitchTypeRes.PitchTypeStrikePct.Percentage = PCT(itemPitchType.Strike, itemPitchType.Total);

                    brsrRow.PitchTypeRes.PitchTypeSwing.Count = itemPitchType.Swing;
                    brsrRow.PitchTypeRes.PitchTypeSwing.Percentage = PCT(itemPitchType.Swing, itemPitchType.Total);
                    brsrRow.PitchTypeRes.PitchTypeSwingPct.Percentage = PCT(itemPitchType.Swing, itemPitchType.Total);

                    brsrRow.PitchTypeRes.PitchTypeMiss.Count = itemPitchType.Miss;
                    // Miss is measured per swing, not per pitch, so its denominator is Swing.
                    brsrRow.PitchTypeRes.PitchTypeMiss.Percentage = PCT(itemPitchType.Miss, itemPitchType.Swing);
                    brsrRow.PitchTypeRes.PitchTypeMissPct.Percentage = PCT(itemPitchType.Miss, itemPitchType.Swing);

                    brsrRow.PitchTypeRes.PitchTypeChase.Count = itemPitchType.Chase;
                    // Chase is measured against the out-of-zone pitches for the same kind, taken
                    // from the lookups above.
                    brsrRow.PitchTypeRes.PitchTypeChase.Percentage = PCT(itemPitchType.Chase, totalPitchesInOutOfZonesWithNullPitchType);
                    brsrRow.PitchTypeRes.PitchTypeChasePct.Percentage = PCT(itemPitchType.Chase, totalPitchesInOutOfZonesWithNullPitchType);

                    result.Results.Add(brsrRow);
                }
            }
        }
        else
        {
            // Placeholder row with a null Id and no counts, added only when the input list is
            // null.
            var zeroBasicStatsReportResult = new BasicStatsReportResult((PitchTypeBS)AnyKind, DistributionTable.PitchType, null);
            result.Results.Add(zeroBasicStatsReportResult);
        }

        if (reports != null)
        {
            var basicPitchResultReportResults = reports.Where(w => w.Id.Idd >= PitchResultFirstRowIndex && w.Id.Idd <= PitchResultlastRowIndex).ToArray();
            if (basicPitchResultReportResults.Any())
            {
                // This follows the same convention as the pitch-type section: the first row, the
                // overall query at Idd 4, supplies the total that every result row is divided by.
                var totalPitches = basicPitchResultReportResults.First().Total;
                foreach (var itemPitchResult in basicPitchResultReportResults)
                {
                    // The first row is the overall row and gets AnyKind; every other row's
                    // PitchResult is derived from its Idd through RowShift.
                    var brsrRow = itemPitchResult.Equals(basicPitchResultReportResults.First())
                        ? new BasicStatsReportResult((Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult)AnyKind, DistributionTable.PitchResult, itemPitchResult.Id)
                        : new BasicStatsReportResult((Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult)(int)(itemPitchResult.Id.Idd - RowShift), DistributionTable.PitchResult, itemPitchResult.Id);

                    brsrRow.PitchResultRes.Pct.ReportCellType = ReportCellType.Percentage;

                    brsrRow.PitchResultRes.Total.Count = itemPitchResult.Total;
                    brsrRow.PitchResultRes.Total.Percentage = PCT(itemPitchResult.Total, totalPitches);
                    brsrRow.PitchResultRes.Pct.Percentage = PCT(itemPitchResult.Total, totalPitches);

                    result.Results.Add(brsrRow);
                }
            }
        }
        else
        {
            // Placeholder for the pitch-result section, matching the one added for pitch types
            // when the input is null.
            BasicStatsReportResult basicStatsReportResult = new ((Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult)AnyKind, DistributionTable.PitchResult, null);
            result.Results.Add(basicStatsReportResult);
        }

        return result;
    }

    public override async Task<List<PitchBoxscoreReportResult>> GetReportData()
    {
        // Pitch data is requested only when the pitch event type is selected. Otherwise an empty
        // list is returned, so FillReportModel produces no rows.
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
        {
            return await Task.FromResult(new List<PitchBoxscoreReportResult>());
        }

        // All eighteen expressions go out in one request, and the returned rows carry the Idd that
        // FillReportModel uses to split them.
        var expressions = BuildExpression();
        return await Client.Baseball.PitchBoxScoreReport.GenerateReport(expressions, Filter!.DataSourceType.ToSynergyClient());
    }

    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        if (this.Filter == null)
        {
            throw new ArgumentNullException(nameof(Filter));
        }

        // These direct casts throw InvalidCastException if the caller passes a row or column of
        // another type.
        var report = (BasicStatsReportResult)result;
        var basicStatsColumn = (BasicStatsReportColumn)column;

        var pitchReportId = (PitchBoxscoreId)report.PitchReportId!;
        // The row's Idd selects the same expression that produced its counts, so the playlist
        // covers the pitches behind that row. The column then picks which statistic within it.
        var outOfZoneExpression = BuildExpression()[(int)pitchReportId.Idd];

        var descriptor = new PitchBoxscorePlaylistDescriptor(pitchReportId, basicStatsColumn.ToPitchBoxscoreStatistic(), outOfZoneExpression);

        // The playlist is fetched in pages through Client.GetAll, whose callback receives each
        // page's Skip and Take, and the collected entries are converted to video assets.
        return await DataReportBuilder.ToAssets(await Client.GetAll((l) => Client.Baseball.PitchBoxScorePlaylist.GeneratePlaylist(descriptor, Filter!.DataSourceType.ToSynergyClient(), l.Skip, l.Take)));
    }
}
