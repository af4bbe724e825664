/*
 * Builds a pitching report that splits pitches by delivery, mound position, leg kick and arm
 * release angle. BuildExpression turns the current filter into one list of query strings: one for
 * the overall row, then a plain and a grouped expression for each dimension. GetReportData sends
 * that list to the pitching report service. FillReportModel turns the returned results into
 * ordered rows with counts and percentages, and GetPitchAssets reuses the same list to fetch video
 * for one cell. The row index constants are positions in that list, so the list order and the
 * constants must stay in step.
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
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using ReportingExtensions = Pelberia.Baseball.Data.Extensions;
using PitchDelivery = Pelberia.Baseball.Model.Games.PitchDelivery;
using MoundPosition = Pelberia.Baseball.Model.Games.MoundPosition;
using PitcherLegKick = Pelberia.Baseball.Model.Games.PitcherLegKick;
using ArmReleaseAngle = Pelberia.Baseball.Model.Games.ArmReleaseAngle;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiPitching;

/// <summary>
/// Report over pitching results; it also implements the multi-expression builder, which is why
/// BuildExpression is public and returns a list of lists.
/// </summary>
public class DesiPitchReporting : DataReport<DesiPitchingReport, LanvaLix.Baseball.Consolidated.Reports.PitchingReportResult>, IReportMultiExpressionBuilder
{
    /// <summary>
    /// Positions in the list from BuildExpression, and also the Idd values that mark the overall
    /// and header rows in the service results. Overall is at 0, and each dimension's plain
    /// expression is at 1, 3, 5 and 7, with its grouped expression just after it.
    /// </summary>
    private const int DesiPitchRowOverallIndex = 0;
    private const int DesiPitchRowPitchDeliveryIndex = 1;
    private const int DesiPitchRowMoundIndex = 3;
    private const int DesiPitchRowLegKickIndex = 5;
    private const int DesiPitchRowArmReleaseAngleIndex = 7;

    /// <summary>
    /// Passes everything to the base report, which supplies Filter and Client to the methods below.
    /// </summary>
    public DesiPitchReporting(DataFilter filter, IProgress<string> progressReporter, IPelberiaClient client, ITimeZonesProvider timeZonesProvider)
        : base(filter, progressReporter, client, timeZonesProvider)
    {
    }

    /// <summary>
    /// Only one inner list is returned, and callers take it with First(). Every dimension
    /// expression is built from the same parent filter string, so all rows share the user's filter.
    /// </summary>
    public List<List<string>> BuildExpression()
    {
        // Parent expression for the overall row, and the base that each dimension expression adds
        // its field to.
        var parentExpression = Filter.GetStringExpression();

        // The Unknown member (0) is left out so that no row or query is built for an unset delivery.
        var pitchDeliveryValues = Enum.GetValues(typeof(PitchDelivery))
            .Cast<PitchDelivery>()
            .Where(x => x != PitchDelivery.Unknown)
            .Select(x => (int)x)
            .ToArray();
        // Combines the parent filter with the pitchdelivery field and restricts it to the known
        // delivery values.
        var pitchDeliveryExpr = DataFilterStringExpression
            .Build(DataFilterStringExpression.And(parentExpression, "pitchdelivery"), pitchDeliveryValues);
        // Grouped form of the same query, keyed on pitchdelivery, placed just after the plain form
        // in the returned list.
        var pitchDeliveryGroupExpr = DataFilterStringExpression.Group(pitchDeliveryExpr, "pitchdelivery");

        // Same pattern as delivery: every member except Unknown, as integers.
        var moundPositionValues = Enum.GetValues(typeof(MoundPosition)).Cast<MoundPosition>()
            .Where(x => x != MoundPosition.Unknown)
            .Select(x => (int)x).ToArray();

        var moundPositionExpr = DataFilterStringExpression.Build(DataFilterStringExpression.And(parentExpression, "moundposition"),
            moundPositionValues);
        var moundPositionGroupExpr = DataFilterStringExpression.Group(moundPositionExpr, "moundposition");

        // Leg kick values follow the same rule of dropping Unknown.
        var pitcherLegKickValues = Enum.GetValues(typeof(PitcherLegKick))
            .Cast<PitcherLegKick>()
            .Where(x => x != PitcherLegKick.Unknown)
            .Select(x => (int)x)
            .ToArray();

        var pitcherLegKickExpr = DataFilterStringExpression.Build(DataFilterStringExpression.And(parentExpression, "pitcherlegkick"),
            pitcherLegKickValues);
        var pitcherLegKickGroupExpr = DataFilterStringExpression.Group(pitcherLegKickExpr, "pitcherlegkick");

        // Arm release angle values, again without Unknown.
        var armReleaseAngleValues = Enum.GetValues(typeof(ArmReleaseAngle)).Cast<ArmReleaseAngle>()
            .Where(x => x != ArmReleaseAngle.Unknown)
            .Select(x => (int)x).ToArray();

        var armReleaseAngleExpr = DataFilterStringExpression.Build(DataFilterStringExpression.And(parentExpression, "armreleaseangle"),
            armReleaseAngleValues);
        var armReleaseAngleGroupExpr = DataFilterStringExpression.Group(armReleaseAngleExpr, "armreleaseangle");

        // Order matters: index 0 parent, then plain/grouped pairs at 1–2, 3–4, 5–6 and 7–8. The
        // row constants and GetPitchAssets index straight into this order.
        return
        [
            [
                parentExpression, pitchDeliveryExpr, pitchDeliveryGroupExpr, moundPositionExpr, moundPositionGroupExpr,
                pitcherLegKickExpr, pitcherLegKickGroupExpr, armReleaseAngleExpr, armReleaseAngleGroupExpr
            ]
        ];
    }

    /// <summary>
    /// Returns an empty list, without calling the service, when the filter does not include pitch
    /// events. In that case FillReportModel still builds every row, with no counts filled.
    /// </summary>
    public override async Task<List<LanvaLix.Baseball.Consolidated.Reports.PitchingReportResult>> GetReportData()
    {
        // The expression is built before the event type check, so BuildExpression runs even when
        // its result is not used.
        var expression = BuildExpression().First();
        if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
        {
            return await Task.FromResult(new List<LanvaLix.Baseball.Consolidated.Reports.PitchingReportResult>());
        }

        // A single call sends all nine expressions; the results come back as one flat list, told
        // apart by their Id fields.
        var reportResult = await Client.Baseball.PitchingReport
            .GenerateReport(expression, Filter.DataSourceType.ToSynergyClient());
        return reportResult;
    }

    /// <summary>
    /// Adds rows to model.Results in display order: overall, then for each dimension a header row
    /// followed by one row per non-Unknown value. Each lookup uses SingleOrDefault, so a missing
    /// result gives an empty row and two matching results throw.
    /// </summary>
    public override DesiPitchingReport FillReportModel(List<LanvaLix.Baseball.Consolidated.Reports.PitchingReportResult> reports)
    {
        var model = new DesiPitchingReport(Filter);

        // Set Overall report result
        var overallReport = reports.SingleOrDefault(x => x.Id.Idd == DesiPitchRowOverallIndex);
        // The overall result is looked up twice with the same condition, once for its Id and once
        // for its counts; both give the same item.
        var pitchReportResult = new PitchReportResult(PitchDeliveryRow.OVERALL, overallReport?.Id);
        var overallPitchReportResult =
            FillPitchReportResult(pitchReportResult,
                reports.SingleOrDefault(x => x.Id.Idd == DesiPitchRowOverallIndex));
        model.Results.Add(overallPitchReportResult);

        // Set Pitch Delivery report result
        var pitchDeliverySuperHeaderReport = reports.SingleOrDefault(x => x.Id.Idd == DesiPitchRowPitchDeliveryIndex);
        // Header row for deliveries, matched by Idd 1. It is filled with flagOverall left true and
        // no parent row, so its percentages use its own total.
        pitchReportResult = new PitchReportResult(PitchDeliveryRow.PitchDelivery,
            pitchDeliverySuperHeaderReport?.Id);
        var pitchSuperHeaderReportResult =
            FillPitchReportResult(pitchReportResult, pitchDeliverySuperHeaderReport);
        model.Results.Add(pitchSuperHeaderReportResult);

        // Zero is skipped here, as Unknown is skipped in BuildExpression. Both filters must keep
        // dropping the same member, or rows and queries go out of step.
        var pitchDeliveryValues = Enum.GetValues(typeof(PitchDelivery)).Cast<int>().Where(x => x != 0);
        // Values run in the enum's declared order, which sets the order of the rows under the
        // header.
        foreach (var pitchDelivery in pitchDeliveryValues)
        {
            // Value rows are matched on the delivery field of the Id, not on Idd.
            var pitchReport = reports.SingleOrDefault(x => x.Id.PitchDelivery == pitchDelivery);
            pitchReportResult = new PitchReportResult(PitchDeliveryRow.PitchDelivery, (PitchDelivery)pitchDelivery,
                pitchReport?.Id);
            var pitchDeliveryReportResult =
                FillPitchReportResult(pitchReportResult, pitchReport, false, pitchSuperHeaderReportResult);
            model.Results.Add(pitchDeliveryReportResult);
        }

        // Set Mound Position report result
        var moundSuperHeaderReport = reports.SingleOrDefault(x => x.Id.Idd == DesiPitchRowMoundIndex);
        // Mound header, matched by Idd 3; its value rows below use it as their base.
        pitchReportResult = new PitchReportResult(PitchDeliveryRow.MoundPosition, moundSuperHeaderReport?.Id);
        var moundSuperHeaderReportResult =
            FillPitchReportResult(pitchReportResult, moundSuperHeaderReport);
        model.Results.Add(moundSuperHeaderReportResult);

        // Cast straight to int, so each value matches the integer stored in Id.MoundPosition.
        var moundPositionValues = Enum.GetValues(typeof(MoundPosition)).Cast<int>().Where(x => x != 0);
        foreach (var moundPosition in moundPositionValues)
        {
            // Matched on Id.MoundPosition; with no match, the row is still added with its counts
            // unfilled.
            var moundReport = reports.SingleOrDefault(x => x.Id.MoundPosition == moundPosition);
            pitchReportResult = new PitchReportResult(PitchDeliveryRow.MoundPosition, (MoundPosition)moundPosition,
                moundReport?.Id);
            var moundPositionReportResult =
                FillPitchReportResult(pitchReportResult, moundReport, false, moundSuperHeaderReportResult);
            model.Results.Add(moundPositionReportResult);
        }

        // Set Leg Kick report result
        var legKickSuperHeaderReport = reports.SingleOrDefault(x => x.Id.Idd == DesiPitchRowLegKickIndex);
        // Leg kick header, Idd 5, shown under the SlideStepOrLegKick row kind.
        pitchReportResult = new PitchReportResult(PitchDeliveryRow.SlideStepOrLegKick, legKickSuperHeaderReport?.Id);
        var legKickSuperHeaderReportResult =
            FillPitchReportResult(pitchReportResult, legKickSuperHeaderReport);
        model.Results.Add(legKickSuperHeaderReportResult);

        // Values for the leg kick rows, without zero, matched below on Id.PitcherLegKick.
        var legKickValues = Enum.GetValues(typeof(PitcherLegKick)).Cast<int>().Where(x => x != 0);
        foreach (var pitcherLegKick in legKickValues)
        {
            var legKickReport = reports.SingleOrDefault(x => x.Id.PitcherLegKick == pitcherLegKick);
            pitchReportResult = new PitchReportResult(PitchDeliveryRow.SlideStepOrLegKick, (PitcherLegKick)pitcherLegKick,
                legKickReport?.Id);
            var legKickReportResult =
                FillPitchReportResult(pitchReportResult, legKickReport, false, legKickSuperHeaderReportResult);
            model.Results.Add(legKickReportResult);
        }

        // Set Arm Release Angle report result
        var armReleaseAngleSuperHeaderReport = reports.SingleOrDefault(x => x.Id.Idd == DesiPitchRowArmReleaseAngleIndex);
        // Arm release angle header, Idd 7; its value rows are matched on Id.ArmReleaseAngle.
        pitchReportResult = new PitchReportResult(PitchDeliveryRow.ArmReleaseAngle,
            armReleaseAngleSuperHeaderReport?.Id);
        var armReleaseAngleSuperHeaderReportResult =
            FillPitchReportResult(pitchReportResult, armReleaseAngleSuperHeaderReport);
        model.Results.Add(armReleaseAngleSuperHeaderReportResult);

        // Values for the arm release angle rows, without zero, in the enum's declared order.
        var armReleaseAngleValues = Enum.GetValues(typeof(ArmReleaseAngle)).Cast<int>().Where(x => x != 0);
        foreach (var armReleaseAngle in armReleaseAngleValues)
        {
            var armReleaseAngleReport =
                reports.SingleOrDefault(x => x.Id.ArmReleaseAngle == armReleaseAngle);
            pitchReportResult = new PitchReportResult(PitchDeliveryRow.ArmReleaseAngle,
                (ArmReleaseAngle)armReleaseAngle, armReleaseAngleReport?.Id);
            var armReleaseAngleReportResult = FillPitchReportResult(pitchReportResult,
                armReleaseAngleReport, false, armReleaseAngleSuperHeaderReportResult);
            model.Results.Add(armReleaseAngleReportResult);
        }

        // The model holds 1 overall row plus, for each of the four dimensions, 1 header and one
        // row per non-Unknown member.
        return model;
    }

    /// <summary>
    /// Copies counts from r into line and sets each cell's percentage, then returns the same line
    /// object. With r null, line comes back untouched. flagOverall with no subRowOverall marks an
    /// overall or header row. A subRowOverall marks a value row, whose percentages use the matching
    /// cells of that row.
    /// </summary>
    private PitchReportResult FillPitchReportResult(PitchReportResult line,
        LanvaLix.Baseball.Consolidated.Reports.PitchingReportResult? r,
        bool flagOverall = true, PitchReportResult? subRowOverall = null)
    {
        // Without a service result, nothing is copied and no percentage is set.
        if (r != null)
        {
            ///get the overall total count which will be used to calculate the percentages
            var pitchReportDataTotalCount = r.Overall.AllPitches;

            // Fourteen outcome groups, each split into all pitches, fastballs, breaking balls, off
            // speed and other, are copied one to one. Some source and target names differ, as Ball
            // to TakeBall and Strike to TakeStrike.
            line.Overall.AllPitches.Count = r.Overall.AllPitches;
            line.Overall.Fastballs.Count = r.Overall.Fastballs;
            line.Overall.BreakingBalls.Count = r.Overall.BreakingBalls;
            line.Overall.OffSpeed.Count = r.Overall.OffSpeed;
            line.Overall.Other.Count = r.Overall.Other;

            line.TakeBall.AllPitches.Count = r.Ball.AllPitches;
            line.TakeBall.Fastballs.Count = r.Ball.Fastballs;
            line.TakeBall.BreakingBalls.Count = r.Ball.BreakingBalls;
            line.TakeBall.OffSpeed.Count = r.Ball.OffSpeed;
            line.TakeBall.Other.Count = r.Ball.Other;

            line.TakeStrike.AllPitches.Count = r.Strike.AllPitches;
            line.TakeStrike.Fastballs.Count = r.Strike.Fastballs;
            line.TakeStrike.BreakingBalls.Count = r.Strike.BreakingBalls;
            line.TakeStrike.OffSpeed.Count = r.Strike.OffSpeed;
            line.TakeStrike.Other.Count = r.Strike.Other;

            line.Swing.AllPitches.Count = r.Swing.AllPitches;
            line.Swing.Fastballs.Count = r.Swing.Fastballs;
            line.Swing.BreakingBalls.Count = r.Swing.BreakingBalls;
            line.Swing.OffSpeed.Count = r.Swing.OffSpeed;
            line.Swing.Other.Count = r.Swing.Other;

            // SwingAndMiss in the result maps to SwingMiss in the row.
            line.SwingMiss.AllPitches.Count = r.SwingAndMiss.AllPitches;
            line.SwingMiss.Fastballs.Count = r.SwingAndMiss.Fastballs;
            line.SwingMiss.BreakingBalls.Count = r.SwingAndMiss.BreakingBalls;
            line.SwingMiss.OffSpeed.Count = r.SwingAndMiss.OffSpeed;
            line.SwingMiss.Other.Count = r.SwingAndMiss.Other;

            line.Foul.AllPitches.Count = r.Foul.AllPitches;
            line.Foul.Fastballs.Count = r.Foul.Fastballs;
            line.Foul.BreakingBalls.Count = r.Foul.BreakingBalls;
            line.Foul.OffSpeed.Count = r.Foul.OffSpeed;
            line.Foul.Other.Count = r.Foul.Other;

            // Bip in the result maps to BIP, and Bunt further down maps to Bunts.
            line.BIP.AllPitches.Count = r.Bip.AllPitches;
            line.BIP.Fastballs.Count = r.Bip.Fastballs;
            line.BIP.BreakingBalls.Count = r.Bip.BreakingBalls;
            line.BIP.OffSpeed.Count = r.Bip.OffSpeed;
            line.BIP.Other.Count = r.Bip.Other;

            line.GroundBall.AllPitches.Count = r.GroundBall.AllPitches;
            line.GroundBall.Fastballs.Count = r.GroundBall.Fastballs;
            line.GroundBall.BreakingBalls.Count = r.GroundBall.BreakingBalls;
            line.GroundBall.OffSpeed.Count = r.GroundBall.OffSpeed;
            line.GroundBall.Other.Count = r.GroundBall.Other;

            line.LineDrive.AllPitches.Count = r.LineDrive.AllPitches;
            line.LineDrive.Fastballs.Count = r.LineDrive.Fastballs;
            line.LineDrive.BreakingBalls.Count = r.LineDrive.BreakingBalls;
            line.LineDrive.OffSpeed.Count = r.LineDrive.OffSpeed;
            line.LineDrive.Other.Count = r.LineDrive.Other;

            line.FlyBall.AllPitches.Count = r.FlyBall.AllPitches;
            line.FlyBall.Fastballs.Count = r.FlyBall.Fastballs;
            line.FlyBall.BreakingBalls.Count = r.FlyBall.BreakingBalls;
            line.FlyBall.OffSpeed.Count = r.FlyBall.OffSpeed;
            line.FlyBall.Other.Count = r.FlyBall.Other;

            line.Flare.AllPitches.Count = r.Flare.AllPitches;
            line.Flare.Fastballs.Count = r.Flare.Fastballs;
            line.Flare.BreakingBalls.Count = r.Flare.BreakingBalls;
            line.Flare.OffSpeed.Count = r.Flare.OffSpeed;
            line.Flare.Other.Count = r.Flare.Other;

            line.PopUp.AllPitches.Count = r.PopUp.AllPitches;
            line.PopUp.Fastballs.Count = r.PopUp.Fastballs;
            line.PopUp.BreakingBalls.Count = r.PopUp.BreakingBalls;
            line.PopUp.OffSpeed.Count = r.PopUp.OffSpeed;
            line.PopUp.Other.Count = r.PopUp.Other;

            line.Bunts.AllPitches.Count = r.Bunt.AllPitches;
            line.Bunts.Fastballs.Count = r.Bunt.Fastballs;
            line.Bunts.BreakingBalls.Count = r.Bunt.BreakingBalls;
            line.Bunts.OffSpeed.Count = r.Bunt.OffSpeed;
            line.Bunts.Other.Count = r.Bunt.Other;

            line.Other.AllPitches.Count = r.Other.AllPitches;
            line.Other.Fastballs.Count = r.Other.Fastballs;
            line.Other.BreakingBalls.Count = r.Other.BreakingBalls;
            line.Other.OffSpeed.Count = r.Other.OffSpeed;
            line.Other.Other.Count = r.Other.Other;

            ///now calculate the percentages
            if (subRowOverall == null && flagOverall)
            {
                //overall row
                if (line.ResultType == PlayerPitchTypeReportResult.Player &&
                    line.PitchDeliveryRow.Equals(PitchDeliveryRow.OVERALL))
                {
                    // A Player overall row gets 100 on every cell with a nonzero count and 0
                    // elsewhere; PCT is not called.
                    foreach (var report in line.AllValues)
                    {
                        report.Percentage = report.Count > 0 ? 100 : 0;
                    }
                }
                else//subheader row as overall for folowing rows for pitch delivery...
                {
                    // Every other overall or header row divides each cell by the row's own
                    // AllPitches total. For example, a header with 200 pitches and 120 fastballs
                    // gets PCT(120, 200), and its AllPitches cell gets PCT(200, 200).
                    foreach (var report in line.AllValues)
                    {
                        report.Percentage = report.Count > 0 ? PCT(report.Count, pitchReportDataTotalCount) : 0;
                    }
                }
            }
            else
            {
                // Cells are paired by position: the nth cell of line is divided by the nth cell of
                // subRowOverall. This relies on both rows listing AllValues in the same order.
                int index = 0;
                foreach (var pitchType in line.AllValues)
                {
                    // With a header that has 40 swings and a value row that has 10, this passes 10
                    // and 40 to PCT. With no header row, the divisor is 0 and PCT receives 0.
                    pitchType.Percentage = PCT(pitchType.Count,
                        subRowOverall != null ? subRowOverall.AllValues.ElementAt(index).Count : 0);
                    index++;
                }
            }
        }

        // The same instance that was passed in is returned, so callers may use either reference.
        return line;
    }

    /// <summary>
    /// Fetches the video for one report cell. result must be a PitchReportResult and column a
    /// PitchReportColumn, or the casts throw. The row's Idd picks the query from the same list
    /// GetReportData sent.
    /// </summary>
    public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
    {
        if (Filter == null)
        {
            // Stops here when no filter is set, before any cast or service call.
            throw new ArgumentNullException(nameof(Filter));
        }

        var line = (PitchReportResult)result;
        var outputColumn = (PitchReportColumn)column;

        // The row's id must be a PitchingReportId; a row built from a missing result has a null
        // id.
        var pitchingDataId = (PitchingReportId)line.PitchReportId;
        var expression = BuildExpression().First();
        // Idd is used as the position in the expression list, so it must lie within 0–8.
        var queryExpression = expression[(int)pitchingDataId.Idd];

        // The descriptor carries the row id, the statistic for the chosen column and the row's
        // query.
        var descriptor = new PitchingReportPlaylistDescriptor(
            (PitchingReportId)line.PitchReportId,
            ReportingExtensions.ToPitchingReportStatisticc(outputColumn),
            queryExpression);

        // GetAll calls GeneratePlaylist repeatedly with the skip and take values it supplies, and
        // gathers every page of events.
        var allEvents = await Client.GetAll(
            loadOptions => Client.Baseball.PitchingPlaylist.GeneratePlaylist(descriptor,
                Filter.DataSourceType.ToSynergyClient(), loadOptions.Skip, loadOptions.Take));

        // Turns the collected events into video assets for the caller.
        var returnEvents = await allEvents.ToAssets();

        return returnEvents;
    }
}
