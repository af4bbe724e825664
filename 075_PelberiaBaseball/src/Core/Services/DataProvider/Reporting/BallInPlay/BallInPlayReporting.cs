/*
 * Builds the query expressions for a ball-in-play report, sends them to the BipReport service and
 * turns the results into report rows. BuildExpression joins the current filter's expression with
 * zone and pitch-kind clauses into one ordered list of twelve queries, and GetReportData sends
 * that list in a single call. FillReportModel reads each result's Idd as its position in that
 * list: it merges the fastball and unknown groups into single kinds, then for each kind builds a
 * summary line and four rows per zone slot (counts, average, BABIP, slugging). GetPitchAssets
 * looks up a result's query by the same Idd position and pages through a playlist to collect video
 * assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BallInPlay;

public class BallInPlayReporting : DataReport<BallInPlayReport, BipReportResult>, IReportMultiExpressionBuilder
{
    #region Consts

    /// <summary>
    /// Inclusive positions 6 to 8 in the expression list, where the three fastball queries sit.
    /// FillReportModel uses them to spot those results.
    /// </summary>
    private const int BipFastballFirstRowIndex = 6;
    private const int BipFastballLastRowIndex = 8;

    /// <summary>
    /// Inclusive positions 9 to 11, where the three unknown-kind queries sit.
    /// </summary>
    private const int BipUnknownFirstRowIndex = 9;
    private const int BipUnknownLastRowIndex = 11;

    /// <summary>
    /// DivZoneAvg is the number of zone slots per group (all, in zone, out of zone), and Idd %
    /// DivZoneAvg gives a result's slot: for example, Idd 7 % 3 = 1 means in zone. TakeZoneAvg
    /// names slot 2, the out-of-zone slot.
    /// </summary>
    private const int TakeZoneAvg = 2;
    private const int DivZoneAvg = 3;

    #endregion

    #region Fields

    /// <summary>
    /// Clause matching pitches whose zone value is among those mapped to InZoneOption.InZone. It is
    /// built once per instance and reused in every in-zone query.
    /// </summary>
    private readonly string _inZoneExp = DataFilterStringExpression.Build("zone", InZoneFilter.ZoneOptionMap[InZoneOption.InZone].Cast<int>().ToArray());

    /// <summary>
    /// Same as the in-zone clause, but for the zones mapped to OutOfZone.
    /// </summary>
    private readonly string _outZoneExp = DataFilterStringExpression.Build("zone", InZoneFilter.ZoneOptionMap[InZoneOption.OutOfZone].Cast<int>().ToArray());

    #endregion

    #region Ctor

    public BallInPlayReporting(DataFilter filter,
        IProgress<string> progressReporter,
        ISynergyClient client,
        ITimeZonesProvider timeZonesProvider)
        : base(filter, progressReporter, client, timeZonesProvider)
    {
    }

    #endregion

    /// <summary>
    /// Returns one inner list whose order is a contract. Each group of three is ordered all, in
    /// zone, out of zone, so a result's Idd both indexes this list and gives its zone slot through
    /// Idd % 3. Inserting or reordering entries would shift the row ranges used by FillReportModel
    /// and the lookup in GetPitchAssets.
    /// </summary>
    public List<List<string>> BuildExpression()
    {
        // Every query starts from the filter's own expression, so all twelve queries stay within
        // the user's selection.
        var exp = Filter.GetStringExpression();
        return
        [
            new()
            {
                //0 - all pitches by types
                $"{exp}",

                //1 - all pitches by Inzone
                $"{exp} and {_inZoneExp}",

                //2 - all pitches by Outzone
                $"{exp} and {_outZoneExp}",

                //0 - By Type All
                $"{exp} and {"pitchkind"} nin [{BipFastballFirstRowIndex},{BipFastballLastRowIndex},15,1,0] group {"pitchkind"}",

                //1- By Type InZone
                $"{exp} and {_inZoneExp} and {"pitchkind"} nin [{BipFastballFirstRowIndex},{BipFastballLastRowIndex},15,1,0] group {"pitchkind"}",

                //2- By Type OutZone
                $"{exp} and {_outZoneExp} and {"pitchkind"} nin [{BipFastballFirstRowIndex},{BipFastballLastRowIndex},15,1,0] group {"pitchkind"}",

                //0 - Fastball Avg All
                $"{exp} and {"pitchkind"} in [{BipFastballFirstRowIndex},{BipFastballLastRowIndex},15]",

                //1- Fastball Avg InZone
                $"{exp} and {_inZoneExp} and {"pitchkind"} in [{BipFastballFirstRowIndex},{BipFastballLastRowIndex},15]",

                //2- Fastball Avg OutZone
                $"{exp} and {_outZoneExp} and {"pitchkind"} in [{BipFastballFirstRowIndex},{BipFastballLastRowIndex},15]",

                //0 - Unknown Avg All
                $"{exp} and {"pitchkind"} in [1,0]",

                //1- Unknown Avg InZone
                $"{exp} and {_inZoneExp} and {"pitchkind"} in [1,0]",

                //2- Unknown Avg OutZone
                $"{exp} and {_outZoneExp} and {"pitchkind"} in [1,0]",
            }
        ];
    }

    #region GetReportData

    public override async Task<List<BipReportResult>> GetReportData()
    {
        // When pitch events (balls in play among them) are not selected the report is empty and
        // no request is sent.
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
        {
            return await Task.FromResult(new List<BipReportResult>());
        }

        // Sends the whole list, which is the only inner list, in one request. The service results
        // come back without any change.
        var result = await Client.Baseball.BipReport
            .GenerateReport(BuildExpression().First(), Filter.DataSourceType.ToSynergyClient());
        return result;
    }

    #endregion

    /// <summary>
    /// Builds the report model from the raw results. Results in the fastball and unknown ranges are
    /// relabelled first, so that grouping by kind merges them. Each distinct kind then gets one
    /// summary line followed by three zone slots of four rows each.
    /// </summary>
    public override BallInPlayReport FillReportModel(List<BipReportResult> reports)
    {
        var item = new BallInPlayReport(Filter);

        // Rows 6 to 8 come from the fastball expressions, which merge several pitch kinds into one
        // query, so the kind is overwritten here to give them a single Fastball line instead of
        // whatever kind the service returned.
        foreach (var r in reports.Where(w => w.Id.Idd >= BipFastballFirstRowIndex && w.Id.Idd <= BipFastballLastRowIndex).ToList())
        {
            r.Kind = PitchKind.Fastball;
            r.Id.Kind = (int)PitchKind.Fastball;
        }

        // Same relabelling for positions 9 to 11, so their rows collect under the Unknown kind.
        foreach (var r in reports.Where(w => w.Id.Idd >= BipUnknownFirstRowIndex && w.Id.Idd <= BipUnknownLastRowIndex).ToList())
        {
            r.Kind = PitchKind.Unknown;
            r.Id.Kind = (int)PitchKind.Unknown;
        }

        // Distinct kinds are taken after relabelling, so the three fastball results give one
        // Fastball kind, not one entry per kind the service returned.
        var pitchTypes = reports.Select(x => x.Id.Kind).Distinct();
        foreach (var pitchType in pitchTypes)
        {
            // The summary line uses the first result found for the kind, in whatever order the
            // service returned them. Later results of the same kind add only to the zone rows.
            var r = reports.FirstOrDefault(x => x.Id.Kind == pitchType);
            var line = new BallInPlayReportResult((ReportPitchType)pitchType, r?.Id);
            var lineValue = FillBallInPlayReportResult(line, r);
            item.Results.Add(lineValue);

            // All three zone slots are walked, so each kind gets breakdowns for all, in-zone and
            // out-of-zone pitches; each call adds a count row plus rate, BABIP and slugging rows.
            foreach (var zoneAvg in Enumerable.Range(0, DivZoneAvg))
            {
                // All results of this kind are passed, and FillBallInPlayReportResultAll picks the
                // one for the current slot.
                var lines = reports.Where(x => x.Id.Kind == pitchType).ToList();
                var itemResult = FillBallInPlayReportResultAll(lines, pitchType, zoneAvg);
                item.Results.AddRange(itemResult);
            }
        }

        return item;
    }

    #region FillBallInPlayReportResult

    /// <summary>
    /// Copies every count from the service result. When the total pitch count is positive, each
    /// value's Percentage is set through PCT against that total, for example PCT(40, 200) for 40
    /// ground balls out of 200 pitches. A zero total or a null result leaves the percentages
    /// untouched, and a null result leaves the counts untouched too.
    /// </summary>
    private BallInPlayReportResult FillBallInPlayReportResult(BallInPlayReportResult line, BipReportResult? r)
    {
        if (r != null)
        {
            line.AllPitches.Count = r.TotalPitches;
            line.PitchTypeSpeedAvg = r.AverageSpeed ?? 0;
            line.Pitches.Count = r.Pitches.Count;
            line.BIP.Count = r.Bip.Count;
            line.GroundBall.Count = r.GroundBall.Count;
            line.LineDrive.Count = r.LineDrive.Count;
            line.FlyBall.Count = r.FlyBall.Count;
            line.Flare.Count = r.Flare.Count;
            line.PopUp.Count = r.PopUp.Count;
            line.Bunt.Count = r.Bunt.Count;
            line.BIPSafe.Count = r.BipSafe.Count;
            line.H.Count = r.H.Count;
            line.FirstB.Count = r.Single.Count;
            line.SecondB.Count = r.Double.Count;
            line.ThirdB.Count = r.Triple.Count;
            line.HR.Count = r.Hr.Count;
            line.ROE.Count = r.Roe.Count;
            line.FCSafe.Count = r.FcSafe.Count;
            line.BipSafeOther.Count = r.BipSafeOther.Count;
            line.BIPOut.Count = r.BipOut.Count;
            line.Out.Count = r.Out.Count;
            line.FCOut.Count = r.FcOut.Count;
            line.SAC.Count = r.Sac.Count;
            line.SF.Count = r.Sf.Count;
            line.DoublePlay.Count = r.DoublePlay.Count;
            line.BipOutOther.Count = r.BipOutOther.Count;

            if (line.AllPitches.Count > 0)
            {
                foreach (var dataReportValue in line.AllValues)
                {
                    dataReportValue.Percentage = PCT(dataReportValue.Count, line.AllPitches.Count);
                }
            }
        }

        return line;
    }

    #endregion

    #region FillBallInPlayReportResultAll

    /// <summary>
    /// Produces four rows for one kind and one zone slot, in a fixed order: counts, average, BABIP
    /// and slugging. Every row carries the same zone marker so they can be shown together.
    /// </summary>
    private IEnumerable<BallInPlayReportResult> FillBallInPlayReportResultAll(List<BipReportResult> lines, int pitchType, int zoneAvg)
    {
        var result = new List<BallInPlayReportResult>();
        // Slot 0 is the all-pitches slot; slots 1 and 2 mark their rows as in zone and out of zone.
        var isZoneAll = zoneAvg == (int)ZoneAvg.None;
        // Slot 2 is never treated as all pitches, whatever ZoneAvg.None equals.
        if (zoneAvg == TakeZoneAvg)
        {
            isZoneAll = false;
        }

        // Picks the result whose Idd falls in this slot, for example Idd 4 or 7 for slot 1.
        // SingleOrDefault throws if two results of this kind share a slot, and returns null if
        // none do. In that case every row below is left empty but is still added.
        var r = lines.SingleOrDefault(x => x.Id.Idd % DivZoneAvg == zoneAvg);
        var line = new BallInPlayReportResult((ReportPitchType)pitchType, (ZoneAvg)zoneAvg, r?.Id);
        if (r != null)
        {
            line.AllPitches.Count = r.TotalPitches;
            line.Pitches.Count = r.Pitches.Count;
            line.BIP.Count = r.Bip.Count;
            line.GroundBall.Count = r.GroundBall.Count;
            line.LineDrive.Count = r.LineDrive.Count;
            line.FlyBall.Count = r.FlyBall.Count;
            line.Flare.Count = r.Flare.Count;
            line.PopUp.Count = r.PopUp.Count;
            line.Bunt.Count = r.Bunt.Count;
            line.BIPSafe.Count = r.BipSafe.Count;
            line.H.Count = r.H.Count;
            line.FirstB.Count = r.Single.Count;
            line.SecondB.Count = r.Double.Count;
            line.ThirdB.Count = r.Triple.Count;
            line.HR.Count = r.Hr.Count;
            line.ROE.Count = r.Roe.Count;
            line.FCSafe.Count = r.FcSafe.Count;
            line.BipSafeOther.Count = r.BipSafeOther.Count;
            line.BIPOut.Count = r.BipOut.Count;
            line.Out.Count = r.Out.Count;
            line.FCOut.Count = r.FcOut.Count;
            line.SAC.Count = r.Sac.Count;
            line.SF.Count = r.Sf.Count;
            line.DoublePlay.Count = r.DoublePlay.Count;
            line.BipOutOther.Count = r.BipOutOther.Count;

            // Same rule as the summary line: percentages are computed only when the slot's total
            // pitch count is positive.
            if (line.AllPitches.Count > 0)
            {
                foreach (var dataReportValue in line.AllValues)
                {
                    dataReportValue.Percentage = PCT(dataReportValue.Count, line.AllPitches.Count);
                }
            }
        }

        // Rows of slot 0 report ZoneAvg.None. Slots 1 and 2 report their own slot value cast to
        // ZoneAvg.
        line.SelectedZone = isZoneAll ? ZoneAvg.None : (ZoneAvg)zoneAvg;
        result.Add(line);

        // The average row is tagged by casting the unknown range's last position to ZoneAvg. The
        // same cast value is used as its SelectedAvgSlgBabip.
        line = new BallInPlayReportResult((ReportPitchType)pitchType, (ZoneAvg)BipUnknownLastRowIndex, r?.Id);
        //% row
        if (r != null)
        {
            // The total pitch count goes into the Percentage slot. Bunt is the only column that
            // also keeps its raw count on this row.
            line.AllPitches.Percentage = r.TotalPitches;
            line.Pitches.Percentage = r.Pitches.Avg;
            line.BIP.Percentage = r.Bip.Avg;
            line.GroundBall.Percentage = r.GroundBall.Avg;
            line.LineDrive.Percentage = r.LineDrive.Avg;
            line.FlyBall.Percentage = r.FlyBall.Avg;
            line.Flare.Percentage = r.Flare.Avg;
            line.PopUp.Percentage = r.PopUp.Avg;
            line.Bunt.Count = r.Bunt.Count;
            line.Bunt.Percentage = r.Bunt.Avg;
            line.BIPSafe.Percentage = r.BipSafe.Avg;
            line.H.Percentage = r.H.Avg;
            line.FirstB.Percentage = r.Single.Avg;
            line.SecondB.Percentage = r.Double.Avg;
            line.ThirdB.Percentage = r.Triple.Avg;
            line.HR.Percentage = r.Hr.Avg;
            line.ROE.Percentage = r.Roe.Avg;
            line.FCSafe.Percentage = r.FcSafe.Avg;
            line.BipSafeOther.Percentage = r.BipSafeOther.Avg;
            line.BIPOut.Percentage = r.BipOut.Avg;
            line.Out.Percentage = r.Out.Avg;
            line.FCOut.Percentage = r.FcOut.Avg;
            line.SAC.Percentage = r.Sac.Avg;
            line.SF.Percentage = r.Sf.Avg;
            line.DoublePlay.Percentage = r.DoublePlay.Avg;
            line.BipOutOther.Percentage = r.BipOutOther.Avg;
        }

        // Every cell of the average row is marked as a fraction cell, which the count row above
        // never is.
        foreach (var psRx in line.AllValues)
        {
            psRx.ReportCellType = ReportCellType.Fraction;
        }

        line.SelectedZone = isZoneAll ? ZoneAvg.None : (ZoneAvg)zoneAvg;
        line.SelectedAvgSlgBabip = (ZoneAvg)BipUnknownLastRowIndex;
        result.Add(line);

        // The BABIP row is filled in the same way as the average row, with each statistic's BaBip
        // value in the Percentage slot.
        line = new BallInPlayReportResult((ReportPitchType)pitchType, ZoneAvg.Babip, r?.Id);
        //BaBips
        if (r != null)
        {
            line.AllPitches.Percentage = r.TotalPitches;
            line.Pitches.Percentage = r.Pitches.BaBip;
            line.BIP.Percentage = r.Bip.BaBip;
            line.GroundBall.Percentage = r.GroundBall.BaBip;
            line.LineDrive.Percentage = r.LineDrive.BaBip;
            line.FlyBall.Percentage = r.FlyBall.BaBip;
            line.Flare.Percentage = r.Flare.BaBip;
            line.PopUp.Percentage = r.PopUp.BaBip;
            line.Bunt.Count = r.Bunt.Count;
            line.Bunt.Percentage = r.Bunt.BaBip;
            line.BIPSafe.Percentage = r.BipSafe.BaBip;
            line.H.Percentage = r.H.BaBip;
            line.FirstB.Percentage = r.Single.BaBip;
            line.SecondB.Percentage = r.Double.BaBip;
            line.ThirdB.Percentage = r.Triple.BaBip;
            line.HR.Percentage = r.Hr.BaBip;
            line.ROE.Percentage = r.Roe.BaBip;
            line.FCSafe.Percentage = r.FcSafe.BaBip;
            line.BipSafeOther.Percentage = r.BipSafeOther.BaBip;
            line.BIPOut.Percentage = r.BipOut.BaBip;
            line.Out.Percentage = r.Out.BaBip;
            line.FCOut.Percentage = r.FcOut.BaBip;
            line.SAC.Percentage = r.Sac.BaBip;
            line.SF.Percentage = r.Sf.BaBip;
            line.DoublePlay.Percentage = r.DoublePlay.BaBip;
            line.BipOutOther.Percentage = r.BipOutOther.BaBip;
        }

        foreach (var psRx in line.AllValues)
        {
            psRx.ReportCellType = ReportCellType.Fraction;
        }

        line.SelectedZone = isZoneAll ? ZoneAvg.None : (ZoneAvg)zoneAvg;
        line.SelectedAvgSlgBabip = ZoneAvg.Babip;
        result.Add(line);

        // On the slugging row the total pitch count goes into Count rather than Percentage. Each
        // statistic's Slg value fills the Percentage slot.
        line = new BallInPlayReportResult((ReportPitchType)pitchType, ZoneAvg.Slg, r?.Id);
        //Slgs
        if (r != null)
        {
            line.AllPitches.Count = r.TotalPitches;
            line.Pitches.Percentage = r.Pitches.Slg;
            line.BIP.Percentage = r.Bip.Slg;
            line.GroundBall.Percentage = r.GroundBall.Slg;
            line.LineDrive.Percentage = r.LineDrive.Slg;
            line.FlyBall.Percentage = r.FlyBall.Slg;
            line.Flare.Percentage = r.Flare.Slg;
            line.PopUp.Percentage = r.PopUp.Slg;
            line.Bunt.Count = r.Bunt.Count;
            line.Bunt.Percentage = r.Bunt.Slg;
            line.BIPSafe.Percentage = r.BipSafe.Slg;
            line.H.Percentage = r.H.Slg;
            line.FirstB.Percentage = r.Single.Slg;
            line.SecondB.Percentage = r.Double.Slg;
            line.ThirdB.Percentage = r.Triple.Slg;
            line.HR.Percentage = r.Hr.Slg;
            line.ROE.Percentage = r.Roe.Slg;
            line.FCSafe.Percentage = r.FcSafe.Slg;
            line.BipSafeOther.Percentage = r.BipSafeOther.Slg;
            line.BIPOut.Percentage = r.BipOut.Slg;
            line.Out.Percentage = r.Out.Slg;
            line.FCOut.Percentage = r.FcOut.Slg;
            line.SAC.Percentage = r.Sac.Slg;
            line.SF.Percentage = r.Sf.Slg;
            line.DoublePlay.Percentage = r.DoublePlay.Slg;
            line.BipOutOther.Percentage = r.BipOutOther.Slg;
        }

        // As with the average and BABIP rows, the slugging cells are marked as fractions.
        foreach (var psRx in line.AllValues)
        {
            psRx.ReportCellType = ReportCellType.Fraction;
        }

        line.SelectedZone = isZoneAll ? ZoneAvg.None : (ZoneAvg)zoneAvg;
        line.SelectedAvgSlgBabip = ZoneAvg.Slg;
        result.Add(line);

        return result;
    }

    #endregion

    #region GetPitchAssets

    /// <summary>
    /// Gets the video for one report cell. The arguments must be a BallInPlayReportResult and a
    /// BallInPlayReportColumn, and the casts throw otherwise. The row's Idd selects the same query
    /// that produced it, so the playlist covers the same pitches as the cell.
    /// </summary>
    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        var item = (BallInPlayReportResult)result;
        var reportColumn = (BallInPlayReportColumn)column;

        var pitchReportId = (PitchReportId)item.PitchReportId;
        var expressions = BuildExpression();

        // This relies on Idd being a position in BuildExpression's list. A value outside 0 to 11
        // throws when the list is indexed.
        var zoneIndex = (int)pitchReportId.Idd;
        var exp = expressions.First()[zoneIndex];

        // The descriptor pairs the row id with the statistic picked by the column, so the playlist
        // is narrowed to that column's events within the query.
        var descriptor = new BipReportPlaylistDescriptor(pitchReportId,
            reportColumn.ToBipReportStatistic(),
            exp);

        // GetAll supplies the Skip and Take values for each page request. The pages are gathered
        // into one set before being turned into assets.
        var data = await Client.GetAll(l => Client.Baseball.BipPlaylist.GeneratePlaylist(
            descriptor,
            Filter.DataSourceType.ToSynergyClient(),
            l.Skip,
            l.Take));
        return await data.ToAssets();
    }

    #endregion
}
