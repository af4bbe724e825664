/*
 * Builds the pickoff-attempt report from counts computed on the server. BuildExpression joins the
 * filter's query with twelve pickoff-type clauses, and GetReportData sends them in one request to
 * the pickoff count report. FillReportModel maps the returned results onto PickoffAttemptRow
 * entries by id and derives percentages. GetPitchAssets reuses the same list, indexed by a row's
 * report id, to fetch the video playlist behind a cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PickoffAttempt;

public class PickoffAttemptReporting : DataReport<PickoffAttemptReport, PickoffCountReportResult>,
    IReportMultiExpressionBuilder
{
    /// <summary>
    /// Each outcome group has two forms: a comma-joined all-bases form used inside an "in [...]"
    /// clause, and one single-base form per base. This group holds the pickoff attempts.
    /// </summary>
    private readonly string _pickoffAttemptAllBaseExp = $"{PitchOutcome.PickoffAttempt1stBase}," +
                                                        $"{PitchOutcome.PickoffAttempt2ndBase}," +
                                                        $"{PitchOutcome.PickoffAttempt3rdBase}";


    private readonly string _pickoffAttempt1BExp = $" {PitchOutcome.PickoffAttempt1stBase}";
    private readonly string _pickoffAttempt2BExp = $"{PitchOutcome.PickoffAttempt2ndBase}";
    private readonly string _pickoffAttempt3BExp = $"{PitchOutcome.PickoffAttempt3rdBase}";
    
    /// <summary>
    /// Caught-stealing pickoff outcomes, in the same all-bases and per-base layout.
    /// </summary>
    private readonly string _pickoffAllBaseExp = $"{PitchOutcome.PickOffCaughtStealing1stBase}," +
                                                 $"{PitchOutcome.PickOffCaughtStealing2ndBase}," +
                                                 $"{PitchOutcome.PickOffCaughtStealing3rdBase}";

    private readonly string _pickoff1BExp = $"{PitchOutcome.PickOffCaughtStealing1stBase}";
    private readonly string _pickoff2BExp = $"{PitchOutcome.PickOffCaughtStealing2ndBase}";
    private readonly string _pickoff3BExp = $"{PitchOutcome.PickOffCaughtStealing3rdBase}";
    
    /// <summary>
    /// Pickoff error outcomes, in the same layout.
    /// </summary>
    private readonly string _pickoffErrorAllBaseExp = $"{PitchOutcome.PickOffAttemptPickedOffError1stBase}," +
                                                      $"{PitchOutcome.PickOffAttemptPickedOffError2ndBase}," +
                                                      $"{PitchOutcome.PickOffAttemptPickedOffError3rdBase}";

    private readonly string _pickoffError1BExp = $"{PitchOutcome.PickOffAttemptPickedOffError1stBase}";
    private readonly string _pickoffError2BExp = $"{PitchOutcome.PickOffAttemptPickedOffError2ndBase}";
    private readonly string _pickoffError3BExp = $"{PitchOutcome.PickOffAttemptPickedOffError3rdBase}";

    public PickoffAttemptReporting(
        DataFilter filter,
        IProgress<string> progressReporter,
        IPelberiaClient client,
        ITimeZonesProvider timeZonesProvider)
        : base(filter, progressReporter, client, timeZonesProvider)
    {
    }

    /// <summary>
    /// Returns one inner list of twelve queries whose positions matter, because GetPitchAssets
    /// picks a query by a row's report id. The order is all bases, then first, second and third
    /// base, each as attempts, caught-stealing pickoffs and errors, so index 4 is the first-base
    /// caught-stealing query.
    /// </summary>
    public List<List<string>> BuildExpression()
    {
        string stringExpression = Filter.GetStringExpression();
        // When the main player is a catcher, every query also excludes events with no recorded
        // catcher.
        if (Filter.MainPlayerFilter.IsCatcher())
        {
            stringExpression += " and catcher ne <null>";
        }

        return new List<List<string>>
        {
            new()
            {
                $"{stringExpression} and pickofftype in [{_pickoffAttemptAllBaseExp}]",
                $"{stringExpression} and pickofftype in [{_pickoffAllBaseExp}]",
                $"{stringExpression} and pickofftype in [{_pickoffErrorAllBaseExp}]",
                $"{stringExpression} and pickofftype in [{_pickoffAttempt1BExp}]",
                $"{stringExpression} and pickofftype eq {_pickoff1BExp}",
                $"{stringExpression} and pickofftype eq {_pickoffError1BExp}",
                $"{stringExpression} and pickofftype in [{_pickoffAttempt2BExp}]",
                $"{stringExpression} and pickofftype eq {_pickoff2BExp}",
                $"{stringExpression} and pickofftype eq {_pickoffError2BExp}",
                $"{stringExpression} and pickofftype in [{_pickoffAttempt3BExp}]",
                $"{stringExpression} and pickofftype eq {_pickoff3BExp}",
                $"{stringExpression} and pickofftype eq {_pickoffError3BExp}",
            }
        };
    }

    public override async Task<List<PickoffCountReportResult>> GetReportData()
    {
        // If the pickoff-attempt event type is not selected in the filter, no request is made and
        // the report gets an empty list.
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.PickOffAttempt))
        {
            return await Task.FromResult(new List<PickoffCountReportResult>());
        }

        // All twelve queries go to the server in one request, in BuildExpression's order.
        var reportData = await Client.Baseball.PickoffCountReport.GenerateReport(
                BuildExpression().First(),
                Filter.DataSourceType.ToSynergyClient())
            .ConfigureAwait(false);
        return reportData;
    }

    public override PickoffAttemptReport FillReportModel(List<PickoffCountReportResult> reports)
    {
        var report = new PickoffAttemptReport(Filter);
        foreach (var id in Enum.GetValues(typeof(PickoffAttemptRow)))
        {
            var rowId = (PickoffAttemptRow)id;

            // Server results are matched to enum rows by integer id. A row with no match keeps a
            // null id and unset counts, and SingleOrDefault throws if two server results share an
            // id.
            var serverReport = reports.SingleOrDefault(x => x.Id.Idd == (int)rowId);

            var result = new PickoffAttemptReportResult(
                rowId,
                serverReport?.Id);

            if (serverReport != null)
            {
                var reportTotal = serverReport.Total;

                // Copies the server's figures for all pitches, outs, ball-strike counts, count
                // leads and two-strike situations into the matching cells.
                result.AllPitches.Count = serverReport.Total;

                result.Outs.Outs0.Count = serverReport.ZeroOut;
                result.Outs.Out1.Count = serverReport.OneOut;
                result.Outs.Outs2.Count = serverReport.TwoOut;

                result.Counts.Count00.Count = serverReport.ZeroZero;
                result.Counts.Count01.Count = serverReport.ZeroOne;
                result.Counts.Count02.Count = serverReport.ZeroTwo;

                result.Counts.Count10.Count = serverReport.OneZero;
                result.Counts.Count11.Count = serverReport.OneOne;
                result.Counts.Count12.Count = serverReport.OneTwo;

                result.Counts.Count20.Count = serverReport.TwoZero;
                result.Counts.Count21.Count = serverReport.TwoOne;
                result.Counts.Count22.Count = serverReport.TwoTwo;

                result.Counts.Count30.Count = serverReport.ThreeZero;
                result.Counts.Count31.Count = serverReport.ThreeOne;
                result.Counts.Count32.Count = serverReport.ThreeTwo;

                result.Lead.Even.Count = serverReport.Even;
                result.Lead.HitterAhead.Count = serverReport.HitterAhead;
                result.Lead.PitcherAhead.Count = serverReport.PitcherAhead;
                result.Lead.HittersCount.Count = serverReport.HittersCount;

                result.Strikes.Strikes2.Count = serverReport.TwoStrikes;
                result.Strikes.Strikes2Excluding32.Count = serverReport.TwoStrikesExcludingThreeTwo;

                // Percentages are computed only for a positive total, so PCT never gets a zero
                // denominator. Each cell is measured against the row total; for example, a Count
                // of 3 with a total of 12 is passed as PCT(3, 12).
                if (reportTotal > 0)
                {
                    foreach (var value in result.AllValues)
                    {
                        value.Percentage = PCT(value.Count, reportTotal);
                    }
                }
            }

            report.Results.Add(result);
        }

        return report;
    }
    
    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        // The filter is needed to rebuild the query and to choose the data source.
        if (Filter == null)
        {
            throw new System.ArgumentNullException(nameof(Filter));
        }

        // The caller must pass a PickoffAttemptReportResult and a PickoffAttemptReportColumn, or
        // these casts throw InvalidCastException.
        var reportResult = (PickoffAttemptReportResult)result;
        var reportColumn = (PickoffAttemptReportColumn)column;

        var reportId = (PickoffReportId)reportResult.PitchReportId;
        // The row's id selects the query that produced its counts, so the playlist matches the
        // numbers shown; an id of 4 selects the first-base caught-stealing query.
        var expression = BuildExpression().First()[(int)reportId.Idd];

        var descriptor = new PickoffReportPlaylistDescriptor(
            reportId,
            reportColumn.ToPickoffReportStatistic(),
            expression);
        // GetAll calls the playlist endpoint with the Skip and Take values it supplies, and the
        // gathered events are then converted to video assets.
        var pitchesAssets = await Client.GetAll<BaseballEventEntity>(
            (l) => Client.Baseball.PickoffCountPlaylist.GeneratePlaylist(
                descriptor,
                Filter.DataSourceType.ToSynergyClient(),
                l.Skip,
                l.Take));
        return await DataReportBuilder.ToAssets(pitchesAssets);
    }
}
