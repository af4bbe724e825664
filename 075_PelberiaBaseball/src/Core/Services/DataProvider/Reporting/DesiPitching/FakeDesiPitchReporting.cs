/*
 * Populates a DesiPitchingReport with generated figures: an overall row, then for each of four
 * delivery groupings (delivery, mound position, leg kick, arm angle) a header row followed by one
 * row per enum value. Each row is filled by FakeFillPitchReportResult, which derives every count
 * from how many pitches came at an even ball-strike count, divided by a divisor built from an
 * integer seed. The running page variable supplies those seeds so that neighbouring rows differ.
 * The filter, pitches and opponent selector go to the base class, which exposes Filter and
 * Pitches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiPitching;

public class FakeDesiPitchReporting : FakeDataReport<DesiPitchingReport>
{
    public FakeDesiPitchReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) : base(filter, pitches, opponentSelector)
    {
    }

    /// <summary>
    /// Seeds come from page: overall 0, delivery header 3, delivery rows 1, 2 and so on, then the
    /// position header, then position rows after a gap of two. Later page resets mean seeds can
    /// repeat across groups.
    /// </summary>
    public override DesiPitchingReport GetReportFakeData()
    {
        int page = 0;
        var report = new DesiPitchingReport(Filter);
        var allPitches = new PitchReportResult(PitchDeliveryRow.OVERALL, null);
        FakeFillPitchReportResult(allPitches, Pitches, page);
        report.Results.Add(allPitches);
        var speedResult = new PitchReportResult(PitchDeliveryRow.PitchDelivery, null);
        FakeFillPitchReportResult(speedResult, Pitches, page + 3);
        report.Results.Add(speedResult);
        page++;
        // SkipWhile drops only leading names equal to Unknown, so Unknown is left out when it is
        // the first declared name.
        foreach (var speed in Enum.GetNames(typeof(PitchDelivery)).SkipWhile(x => x == PitchDelivery.Unknown.ToString()))
        {
            var speedResults = new PitchReportResult(PitchDeliveryRow.PitchDelivery, (PitchDelivery)Enum.Parse(typeof(PitchDelivery), speed), null);
            FakeFillPitchReportResult(speedResults , Pitches, page++);
            report.Results.Add(speedResults);
        }
        var positionResult = new PitchReportResult(PitchDeliveryRow.MoundPosition, null);
        FakeFillPitchReportResult(positionResult, Pitches, page++);
        report.Results.Add(positionResult);
        // Skips two seed values between the position header and its first value row.
        page += 2;
        foreach (var position in Enum.GetNames(typeof(MoundPosition)).SkipWhile(x => x == MoundPosition.Unknown.ToString()))
        {
            var rightResults = new PitchReportResult(PitchDeliveryRow.MoundPosition, (MoundPosition)Enum.Parse(typeof(MoundPosition), position), null);
            FakeFillPitchReportResult(rightResults, Pitches, page++);
            report.Results.Add(rightResults);
        }
        // Resetting to 5 gives the leg-kick header seed 3 and its value rows seeds 5, 6 and so on,
        // regardless of how far page had advanced.
        page = 5;
        var legResult = new PitchReportResult(PitchDeliveryRow.SlideStepOrLegKick, null);
        FakeFillPitchReportResult(legResult, Pitches, page- 2);
        report.Results.Add(legResult);
        foreach (var leg in Enum.GetNames(typeof(PitcherLegKick)).SkipWhile(x => x == PitcherLegKick.Unknown.ToString()))
        {
            var highLegResults = new PitchReportResult(PitchDeliveryRow.SlideStepOrLegKick, (PitcherLegKick)Enum.Parse(typeof(PitcherLegKick), leg), null);
            FakeFillPitchReportResult(highLegResults, Pitches, page++);
            report.Results.Add(highLegResults);
        }
        // The arm header gets seed 5 and arm value rows start at seed 7.
        page = 7;
        var armResult = new PitchReportResult(PitchDeliveryRow.ArmReleaseAngle, null);
        FakeFillPitchReportResult(armResult, Pitches, page-2);
        report.Results.Add(armResult);
        foreach (var arm in Enum.GetNames(typeof(ArmReleaseAngle)).SkipWhile(x => x == ArmReleaseAngle.Unknown.ToString()))
        {
            var overArmResults = new PitchReportResult(PitchDeliveryRow.ArmReleaseAngle, (ArmReleaseAngle)Enum.Parse(typeof(ArmReleaseAngle), arm), null);
            FakeFillPitchReportResult(overArmResults, Pitches, page++);
            report.Results.Add(overArmResults);
        }
        return report;
    }

    /// <summary>
    /// Writes identical numbers into all fourteen outcome columns, since nothing in the loop
    /// depends on which column it is filling. Every seed passed in this class is at least 0, so
    /// each divisor is at least 1.
    /// </summary>
    private static void FakeFillPitchReportResult(PitchReportResult result, IEnumerable<Pitch> pitches, int seed)
    {
        result.AllPitches.Count = Helpers.Count(pitches);
        result.AllPitches.Percentage = 100;
        var columns = new List<PitchColumnsClass>
        {
            result.Overall,
            result.TakeBall,
            result.TakeStrike,
            result.Swing,
            result.SwingMiss,
            result.Foul,
            result.BIP,
            result.GroundBall,
            result.LineDrive,
            result.FlyBall,
            result.Flare,
            result.PopUp,
            result.Bunts,
            result.Other
        };

        foreach (var column in columns)
        {
            // Integer division; with 12 even-count pitches and seed 0, fastballs get 6, breaking
            // balls 4, off-speed 6 and other 12. With seed 3, those become 2, 2, 2 and 3.
            column.Fastballs.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes) / (2 + seed);
            // Percentages are against all supplied pitches, not just even-count ones, so the
            // bucket percentages need not sum to 100. With no pitches the percentages are 0.
            column.Fastballs.Percentage = Math.Round(100d * column.Fastballs.Count / Math.Max(1, Helpers.Count(pitches)));

            column.BreakingBalls.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes) / (3 + seed);
            column.BreakingBalls.Percentage = Math.Round(100d * column.BreakingBalls.Count / Math.Max(1, Helpers.Count(pitches)));

            column.OffSpeed.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes) / (2 + seed);
            column.OffSpeed.Percentage = Math.Round(100d * column.OffSpeed.Count / Math.Max(1, Helpers.Count(pitches)));

            column.Other.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes) / (1 + seed);
            column.Other.Percentage = Math.Round(100d * column.Other.Count / Math.Max(1, Helpers.Count(pitches)));

            // The row total is the sum of the four buckets, 28 in the seed 0 example, yet its
            // percentage is fixed at 100 rather than computed.
            column.AllPitches.Count = column.Fastballs.Count + column.BreakingBalls.Count + column.OffSpeed.Count + column.Other.Count;
            column.AllPitches.Percentage = 100;

        }
    }
}
