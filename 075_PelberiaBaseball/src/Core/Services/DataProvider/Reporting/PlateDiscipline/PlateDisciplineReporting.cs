/*
 * Builds the plate-discipline report from one batch of twelve filter expressions sent to the API.
 * The expressions come in four triples: all pitches, each remaining pitch kind grouped, kinds
 * [6,8,15] and kinds [1,0], each as all, in-zone and out-of-zone. Each returned row's Id.Idd is
 * treated as the position of the expression that produced it. FillReportModel relies on that
 * position to relabel rows, group them by kind and pick zone rows by Idd modulo 3. GetPitchAssets
 * uses it to recover the query behind a clicked line for the video playlist request.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using System.Threading.Tasks;
using DataFilterExpressions = Pelberia.Baseball.Model.DataFilters.Expressions;
using ApiPlateDisciplineReportResult = LanvaLix.Baseball.Consolidated.Reports.PlateDisciplineReportResult;
using LanvaLix.Baseball;
using Pelberia.Baseball.Data;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateDiscipline;

public class PlateDisciplineReporting:DataReport<PlateDisciplineReport, ApiPlateDisciplineReportResult>, IReportMultiExpressionBuilder
{
    /// <summary>
    /// Rows 6 to 8 come from the three pitchkind in [6,8,15] queries, and rows 9 to 11 from the
    /// three pitchkind in [1,0] queries.
    /// </summary>
    private const int PlateDisciplineFastballFirstRowIndex = 6;
    private const int PlateDisciplineFastballLastRowIndex = 8;
    private const int PlateDisciplineUnknownFirstRowIndex = 9;
    private const int PlateDisciplineUnknownLastRowIndex = 11;
    /// <summary>
    /// Used both as the number of zone slots iterated (1 and 2) and as the out-of-zone slot value.
    /// </summary>
    private const int TakeZoneAvg = 2;
    /// <summary>
    /// Each pitch group spans three consecutive expressions, so Idd % 3 gives the slot: 0 all, 1
    /// in-zone, 2 out-of-zone. For example, Idd 10 gives 1, the in-zone [1,0] query.
    /// </summary>
    private const int DivZoneAvg = 3;
    /// <summary>
    /// The zone numbers the in-zone and out-of-zone options map to are turned into one zone filter
    /// each, built once per instance.
    /// </summary>
    private readonly string _inZoneExp = DataFilterExpressions.DataFilterStringExpression.Build("zone", InZoneFilter.ZoneOptionMap[InZoneOption.InZone].Cast<int>().ToArray());
    private readonly string _outZoneExp = DataFilterExpressions.DataFilterStringExpression.Build("zone", InZoneFilter.ZoneOptionMap[InZoneOption.OutOfZone].Cast<int>().ToArray());

    public PlateDisciplineReporting(DataFilter filter, IProgress<string> progressReporter, IPelberiaClient client,ITimeZonesProvider timeZonesProvider) : base(filter, progressReporter, client, timeZonesProvider)
    {
    }

    public List<List<string>> BuildExpression()
    {
        // Can be null; only position 0 falls back to an empty string.
        var sExp = Filter.GetStringExpression();

        // The order of these strings is the contract for Idd, so adding or moving one shifts every
        // row index and the constants above.
        return new List<List<string>>
        {
            new()
            {
                sExp ?? "",
                $"{sExp} and {_inZoneExp}",
                $"{sExp} and {_outZoneExp}",
                $"{sExp} and pitchkind nin [6,8,15,1,0] group pitchkind",
                $"{sExp} and {_inZoneExp} and pitchkind nin [6,8,15,1,0] group pitchkind",
                $"{sExp} and {_outZoneExp} and pitchkind nin [6,8,15,1,0] group pitchkind",
                $"{sExp} and pitchkind in [6,8,15]",
                $"{sExp} and {_inZoneExp} and pitchkind in [6,8,15]",
                $"{sExp} and {_outZoneExp} and pitchkind in [6,8,15]",
                $"{sExp} and pitchkind in [1,0]",
                $"{sExp} and {_inZoneExp} and pitchkind in [1,0]",
                $"{sExp} and {_outZoneExp} and pitchkind in [1,0]"
            }
        };
    }

    public override async Task<List<ApiPlateDisciplineReportResult>> GetReportData()
    {
        // Without pitch events, no API call is made; FillReportModel then gets an empty list and
        // produces a report with no lines.
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
        {
            return await Task.FromResult(new List<ApiPlateDisciplineReportResult>());
        }

        // The outer list holds a single inner list, so First() sends all twelve expressions in one
        // request.
        return await Client.Baseball.PlateDisciplineReport.GenerateReport(BuildExpression().First(),Filter.DataSourceType.ToSynergyClient());
    }

    public override PlateDisciplineReport FillReportModel(List<ApiPlateDisciplineReportResult> reports)
    {
        var result = new PlateDisciplineReport(Filter);

            // Tagging both Kind and Id.Kind as Fastball makes the three rows group as one pitch
            // type in the loop below.
            foreach (var plateDisciplineReportResult in reports.Where(w => PlateDisciplineFastballFirstRowIndex <= w.Id.Idd && w.Id.Idd <= PlateDisciplineFastballLastRowIndex).ToList())
            {
                plateDisciplineReportResult.Kind = PitchKind.Fastball;
                plateDisciplineReportResult.Id.Kind = (int)PitchKind.Fastball;
            }

            // The same merge for the [1,0] rows, under PitchKind.None.
            foreach (var plateDisciplineReportResult in reports.Where(w => PlateDisciplineUnknownFirstRowIndex <= w.Id.Idd && w.Id.Idd <= PlateDisciplineUnknownLastRowIndex).ToList())
            {
                plateDisciplineReportResult.Kind = PitchKind.None;
                plateDisciplineReportResult.Id.Kind = (int)PitchKind.None;
            }

            // Each distinct kind adds nine lines: one summary line, then four lines for each of
            // the two zone slots.
            foreach (var pitchType in reports.Select(x => x.Id.Kind).Distinct())
            {
                // Takes the first row the API returned for this kind, whatever its zone slot.
                var reportPitch= reports.FirstOrDefault(x => x.Id.Kind == pitchType);
                var line = new PlateDisciplineReportResult((ReportPitchType)pitchType, reportPitch?.Id);
                var fillLine = FillPlateDisciplineReportResult(line, reportPitch);
                result.Results.Add(fillLine);

                // Slots 1 and 2 are the in-zone and out-of-zone rows; slot 0, all pitches, is the
                // summary row above.
                foreach (var zoneAvg in Enumerable.Range(1, TakeZoneAvg))
                {
                    var r = reports.Where(x => x.Id.Kind == pitchType).ToList();
                    var lines = FillPlateDisciplineReportResultAll(r, pitchType, zoneAvg);
                    result.Results.AddRange(lines);
                }
            }
        return result;
    }

    /// <summary>
    /// When r is null, the line keeps the values its constructor gave it and only the selections
    /// are reset.
    /// </summary>
    private PlateDisciplineReportResult FillPlateDisciplineReportResult(PlateDisciplineReportResult line, ApiPlateDisciplineReportResult? r)
    {
        if (r != null)
        {
            line.AllPitches.Count = r.TotalPitches;
            line.PitchTypeSpeedAvg = r.AverageSpeed ?? 0;
            line.Pitches.Count = r.Pitches.Count;
            line.NoSwing.Count = r.NoSwing.Count;
            line.TakeBall.Count = r.Ball.Count;
            line.TakeStrike.Count = r.Strike.Count;
            line.Swing.Count = r.Swing.Count;
            line.SwingMiss.Count = r.SwingAndMiss.Count;
            line.Foul.Count = r.Foul.Count;
            line.BIP.Count = r.Bip.Count;

            // Skips percentages when the total is zero, so PCT is never called with a zero total.
            if (line.AllPitches.Count > 0)
            {
                foreach (var v in line.AllValues)
                {
                    v.Percentage = PCT(v.Count, line.AllPitches.Count);
                }
            }
        }

        // Zero in both selections marks this as the summary line, as opposed to the zone lines
        // built below.
        line.SelectedZone = 0;
        line.SelectedAvgSlgBabip = 0;
        return line;
    }

    private IEnumerable<PlateDisciplineReportResult> FillPlateDisciplineReportResultAll(
        List<ApiPlateDisciplineReportResult> lines, int pitchType, int zoneAvg)
    {
        var result = new List<PlateDisciplineReportResult>();
        // Slot 1 means in-zone. Slot 2 (TakeZoneAvg) forces out-of-zone, which is also what any
        // other value gets.
        var defZone = zoneAvg == 1;

        if (zoneAvg == TakeZoneAvg)
        {
            defZone = false;
        }

        // Picks this kind's row for the zone slot. For Fastball, slot 1 matches Idd 7 and slot 2
        // matches Idd 8. SingleOrDefault throws if two rows of the kind share a residue.
        var gs = lines.SingleOrDefault(x => x.Id.Idd % DivZoneAvg == zoneAvg);
        // First of four lines: raw counts with their share of all pitches.
        var lineAvg = new PlateDisciplineReportResult((ReportPitchType)pitchType, (ZoneAvg)zoneAvg, gs?.Id);

        if (gs != null)
        {
            lineAvg.AllPitches.Count = gs.TotalPitches;
            lineAvg.Pitches.Count = gs.Pitches.Count;
            lineAvg.NoSwing.Count = gs.NoSwing.Count;
            lineAvg.TakeBall.Count = gs.Ball.Count;
            lineAvg.TakeStrike.Count = gs.Strike.Count;
            lineAvg.Swing.Count = gs.Swing.Count;
            lineAvg.SwingMiss.Count = gs.SwingAndMiss.Count;
            lineAvg.Foul.Count = gs.Foul.Count;
            lineAvg.BIP.Count = gs.Bip.Count;

            if (lineAvg.AllPitches.Count > 0)
            {
                foreach (var av in lineAvg.AllValues)
                {
                    av.Percentage = PCT(av.Count, lineAvg.AllPitches.Count);
                }
            }
        }

        // All four lines carry the same zone selection so they can be filtered together.
        lineAvg.SelectedZone = defZone ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
        result.Add(lineAvg);

        // The Avg line stores rate values in Percentage. AllPitches.Percentage holds the total
        // pitch count instead.
        lineAvg = new PlateDisciplineReportResult((ReportPitchType)pitchType, ZoneAvg.Avg, gs?.Id);
        if (gs != null)
        {
            lineAvg.AllPitches.Percentage = gs.TotalPitches;
            lineAvg.Pitches.Percentage = gs.Pitches.Avg;
            lineAvg.NoSwing.Percentage = gs.NoSwing.Avg;
            lineAvg.TakeBall.Percentage = gs.Ball.Avg;
            lineAvg.TakeStrike.Percentage = gs.Strike.Avg;
            lineAvg.Swing.Percentage = gs.Swing.Avg;
            lineAvg.SwingMiss.Percentage = gs.SwingAndMiss.Avg;
            lineAvg.Foul.Percentage = gs.Foul.Avg;
            lineAvg.BIP.Percentage = gs.Bip.Avg;
        }

        // The cell type is set even when gs is null, so empty lines still render as percentage
        // cells.
        foreach (var av in lineAvg.AllValues)
        {
            av.ReportCellType = ReportCellType.Percentage;
        }

        lineAvg.SelectedZone = defZone ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
        lineAvg.SelectedAvgSlgBabip = ZoneAvg.Avg;
        result.Add(lineAvg);

        // The Babip line follows the same pattern as the Avg line, using each bucket's BaBip
        // value.
        lineAvg = new PlateDisciplineReportResult((ReportPitchType)pitchType, ZoneAvg.Babip, gs?.Id);
        if (gs != null)
        {
            lineAvg.AllPitches.Percentage = gs.TotalPitches;
            lineAvg.Pitches.Percentage = gs.Pitches.BaBip;
            lineAvg.NoSwing.Percentage = gs.NoSwing.BaBip;
            lineAvg.TakeBall.Percentage = gs.Ball.BaBip;
            lineAvg.TakeStrike.Percentage = gs.Strike.BaBip;
            lineAvg.Swing.Percentage = gs.Swing.BaBip;
            lineAvg.SwingMiss.Percentage = gs.SwingAndMiss.BaBip;
            lineAvg.Foul.Percentage = gs.Foul.BaBip;
            lineAvg.BIP.Percentage = gs.Bip.BaBip;
        }

        foreach (var av in lineAvg.AllValues)
        {
            av.ReportCellType = ReportCellType.Percentage;
        }

        lineAvg.SelectedZone = defZone ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
        lineAvg.SelectedAvgSlgBabip = ZoneAvg.Babip;
        result.Add(lineAvg);

        // The Slg line follows the same pattern, using each bucket's Slg value.
        lineAvg = new PlateDisciplineReportResult((ReportPitchType)pitchType, ZoneAvg.Slg, gs?.Id);

        if (gs != null)
        {
            lineAvg.AllPitches.Percentage = gs.TotalPitches;
            lineAvg.Pitches.Percentage = gs.Pitches.Slg;
            lineAvg.NoSwing.Percentage = gs.NoSwing.Slg;
            lineAvg.TakeBall.Percentage = gs.Ball.Slg;
            lineAvg.TakeStrike.Percentage = gs.Strike.Slg;
            lineAvg.Swing.Percentage = gs.Swing.Slg;
            lineAvg.SwingMiss.Percentage = gs.SwingAndMiss.Slg;
            lineAvg.Foul.Percentage = gs.Foul.Slg;
            lineAvg.BIP.Percentage = gs.Bip.Slg;
        }

        foreach (var av in lineAvg.AllValues)
        {
            av.ReportCellType = ReportCellType.Percentage;
        }

        lineAvg.SelectedZone = defZone ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
        lineAvg.SelectedAvgSlgBabip = ZoneAvg.Slg;
        result.Add(lineAvg);
        // Returns the lines in the order counts, Avg, Babip, Slg.
        return result;
    }

    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        if (Filter == null)
        {
            throw new ArgumentNullException(nameof(Filter));
        }

        // Both casts throw InvalidCastException if the caller passes any other line or column
        // type.
        var lineResult = (PlateDisciplineReportResult)result;
        var lineColumn = (PlateDisciplineReportColumn)column;

        var id = (PitchReportId)lineResult.PitchReportId;
        // Re-runs BuildExpression and indexes it by Idd, so the playlist uses exactly the query
        // that produced this line. An Idd outside 0 to 11 throws.
        var expression = BuildExpression().First()[(int)id.Idd];

        var descriptor = new PlateDisciplineReportPlaylistDescriptor(id,lineColumn.ToPlateDisciplineReportStatistic(), expression);
        // GetAll pages through the playlist with Skip and Take. The collected items are then
        // converted to video assets.
        return await (await Client.GetAll(l =>
            Client.Baseball.PlateDisciplinePlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take))).ToAssets();
    }
}
