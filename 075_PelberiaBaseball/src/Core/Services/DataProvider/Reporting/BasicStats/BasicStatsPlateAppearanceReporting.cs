/*
 * Requests a plate-appearance report for the current filter, copies the first returned result into
 * one pitches-table row of a basic stats report, and builds video playlists for a chosen cell of
 * that row. BuildExpression supplies the single filter expression used both by GetReportData and
 * by GetPitchAssets, so the report and its playlists query with the same expression and the same
 * selected event types. FillReportModel reads only the first element of the list it gets, and a
 * null or empty list still yields a report holding one empty pitches row.
 */
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Data;
using static Pelberia.Baseball.UIModel.PitchStats;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using PlateAppearanceReportResult = LanvaLix.Baseball.Consolidated.Reports.PlateAppearanceReportResult;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats;

/// <summary>
/// Report over PlateAppearanceReportResult items; Filter and Client used below are not declared
/// here and come from DataReport, which receives all four constructor arguments.
/// </summary>
public class BasicStatsPlateAppearanceReporting(
    DataFilter filter,
    IProgress<string> progressReporter,
    ISynergyClient client,
    ITimeZonesProvider timeZonesProvider)
    : DataReport<BasicStatsReport, PlateAppearanceReportResult>(filter, progressReporter, client, timeZonesProvider),
        IReportOneExpressionBuilder
{
    /// <summary>
    /// Returns a one-element list; GetPitchAssets takes its first element, and GetReportData sends
    /// the whole list as the report expression.
    /// </summary>
    public List<string> BuildExpression()
    {
        var stringExpression = Filter.GetStringExpression();
        return [stringExpression];
    }

    public override BasicStatsReport FillReportModel(List<PlateAppearanceReportResult> reports)
    {
        var result = new BasicStatsReport(Filter);
        // Null and empty lists both take the else branch, so either way exactly one row is added
        // to the report.
        if (reports != null && reports.Any())
        {
            // Only the first result is read; its Id is passed to the row's constructor as the
            // row's id.
            var individualResult = new BasicStatsReportResult(DistributionTable.Pitches, reports.First().Id);

            // These four cells are marked Fraction before the share loop, which skips Fraction
            // cells, so they keep the ratio values assigned after it.
            individualResult.PitchesRes.PitchesAvg.ReportCellType =
                individualResult.PitchesRes.PitchesObp.ReportCellType =
                    individualResult.PitchesRes.PitchesSlg.ReportCellType =
                        individualResult.PitchesRes.PitchesOps.ReportCellType = ReportCellType.Fraction;

            var plateAppearanceStats = reports.First();
            // TP is the denominator for every count-based share computed below.
            var pitches = plateAppearanceStats.TP;

            individualResult.PitchesRes.Pitches.Count = plateAppearanceStats.TP;
            individualResult.PitchesRes.PitchesG.Count = plateAppearanceStats.G;
            individualResult.PitchesRes.PitchesPabf.Count = plateAppearanceStats.BF;
            individualResult.PitchesRes.PitchesAb.Count = plateAppearanceStats.AB;
            individualResult.PitchesRes.PitchesBip.Count = plateAppearanceStats.BIP;
            individualResult.PitchesRes.PitchesR.Count = plateAppearanceStats.R;
            individualResult.PitchesRes.PitchesH.Count = plateAppearanceStats.H;
            individualResult.PitchesRes.PitchesFirstB.Count = plateAppearanceStats.Single;
            individualResult.PitchesRes.PitchesSecondB.Count = plateAppearanceStats.Double;
            individualResult.PitchesRes.PitchesThirdB.Count = plateAppearanceStats.Triple;
            individualResult.PitchesRes.PitchesHr.Count = plateAppearanceStats.HR;
            individualResult.PitchesRes.PitchesRbi.Count = plateAppearanceStats.RBI;
            individualResult.PitchesRes.PitchesRoe.Count = plateAppearanceStats.ROE;
            individualResult.PitchesRes.PitchesBb.Count = plateAppearanceStats.BB;
            individualResult.PitchesRes.PitchesIbb.Count = plateAppearanceStats.IBB;
            individualResult.PitchesRes.PitchesK.Count = plateAppearanceStats.K;
            individualResult.PitchesRes.PitchesHbp.Count = plateAppearanceStats.HBP;
            individualResult.PitchesRes.PitchesSh.Count = plateAppearanceStats.SH;
            individualResult.PitchesRes.PitchesSf.Count = plateAppearanceStats.SF;


            // Each non-Fraction cell's Percentage is its Count as a rounded share of TP; for
            // example, Count 12 with TP 48 gives 100 * 12 / 48 = 25.
            foreach (var t in individualResult.AllValues)
            {
                if (t.ReportCellType != ReportCellType.Fraction)
                {
                    // When there are zero pitches every share is shown as zero, since the
                    // division would give NaN or infinity rather than throwing.
                    t.Percentage = pitches == 0 ? 0 : Math.Round(100.0 * t.Count / pitches);
                }
            }


            // These Percentage values are the ratios themselves, not shares of TP; OPS is computed
            // by PAStats.OPS from OBP and SLG rather than read from the result.
            individualResult.PitchesRes.PitchesAvg.Percentage = plateAppearanceStats.AVG;
            individualResult.PitchesRes.PitchesObp.Percentage = plateAppearanceStats.OBP;
            individualResult.PitchesRes.PitchesSlg.Percentage = plateAppearanceStats.SLG;
            individualResult.PitchesRes.PitchesOps.Percentage =
                PAStats.OPS(plateAppearanceStats.OBP, plateAppearanceStats.SLG);

            result.Results.Add(individualResult);
        }
        else
        {
            // With no data, the row has a null id and unset cells, so the pitches table still
            // appears.
            var individualResult = new BasicStatsReportResult(DistributionTable.Pitches, null);
            result.Results.Add(individualResult);
        }

        return result;
    }

    /// <summary>
    /// Sends the one-expression list with the data source converted for the client and the selected
    /// event types mapped with ToEventType.
    /// </summary>
    public override async Task<List<PlateAppearanceReportResult>> GetReportData() =>
        await Client.Baseball.PlateAppearanceReport.GenerateReport(BuildExpression(), Filter.DataSourceType.ToSynergyClient(),
                Filter.EventTypesFilter.Selected.Select(s => s.ToEventType()).ToArray());

    /// <summary>
    /// result and column arrive as object and are cast to BasicStatsReportResult and
    /// BasicStatsReportColumn; a value of any other type throws InvalidCastException.
    /// </summary>
    public override async Task<IEnumerable<Baseball.Model.Games.VideoAsset>> GetPitchAssets(object result, object column)
    {
        // Filter must be present before BuildExpression and the event-type selection dereference
        // it.
        if (Filter == null)
        {
            throw new ArgumentNullException(nameof(Filter));
        }

        var model = (BasicStatsReportResult)result;
        var statisticToAssemble = (BasicStatsReportColumn)column;


        var expression = BuildExpression().First();
        // The row's stored id selects which plate-appearance set the playlist covers.
        var allPA = (PitchReportId)model.PitchReportId;


        // The descriptor names the pitch event and carries the selected event types, as the
        // report request does.
        PlateAppearancePlaylistDescriptor descriptorPlateApp = new(
            allPA,
            statisticToAssemble.ToPlateAppearanceInBasicStatsReportStatistic(),
            expression,
            LanvaLix.Baseball.Consolidated.Source.EventType.Pitch)
        {
            EventTypes = [.. Filter.EventTypesFilter.Selected.Select(s => s.ToEventType())]
        };
        // Client.GetAll receives a callback that passes its Skip and Take values to the playlist
        // generator; the collected result is converted to video assets.
        var assets = await Client.GetAll((l) => Client.Baseball.PlateAppearancePlaylist.GeneratePlaylist(descriptorPlateApp, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));
        return await DataReportBuilder.ToAssets(assets);
    }
}
