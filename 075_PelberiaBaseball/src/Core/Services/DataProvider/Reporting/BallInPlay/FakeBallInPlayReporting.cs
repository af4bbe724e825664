/*
 * Builds a ball-in-play report filled with made-up numbers: fixed constants plus a running seed,
 * not values computed from pitches. GetReportFakeData adds the Overall pitch type first and then
 * the other pitch types, passing each to AddRowsInBallInPlay. That method adds one main row from
 * FillBipReportResult, then two groups of rows from FillBIPReportResultAll, one for each of the
 * first two ZoneAvg values. The shared seed is passed by ref and moves between calls, so each row
 * gets different numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BallInPlay
{
    /// <summary>
    /// Test-data report built on FakeDataReport; the filter passed in ends up on the report through
    /// Filter.
    /// </summary>
    public class FakeBallInPlayReporting : FakeDataReport<BallInPlayReport>
    {
        /// <summary>
        /// Hands all arguments to the base class; this class adds no state of its own.
        /// </summary>
        public FakeBallInPlayReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) : base(filter, pitches, opponentSelector)
        {
        }

        /// <summary>
        /// Results are added in a fixed order: all rows for Overall first, then for each other
        /// pitch type in Enum.GetNames order. Each pitch type adds nine rows: one main row plus
        /// four rows for each of two zone values.
        /// </summary>
        public override BallInPlayReport GetReportFakeData()
        {
            var seed = 56;
            var result = new BallInPlayReport(Filter);
            // Overall is built with the seed raised by 501 and then lowered again, so its numbers
            // sit well away from the other pitch types. Starting at 56, Overall begins with 557
            // and the loop starts from 62.
            seed += 501;
            AddRowsInBallInPlay( ref seed, result, ReportPitchType.Overall);
            seed -= 501;
            // SkipWhile drops names only while they equal Fastball from the start of the list, so
            // Fastball is left out only when it is the first name. Overall is removed by the check
            // below rather than here.
            foreach (var i in Enum.GetNames(typeof(ReportPitchType)).SkipWhile(s => s.Equals(ReportPitchType.Fastball.ToString())))
            {
                if(!i.Equals(ReportPitchType.Overall.ToString()))
                    AddRowsInBallInPlay( ref seed, result, (ReportPitchType)Enum.Parse(typeof(ReportPitchType), i));
            }
            return result;
        }

        /// <summary>
        /// Each call moves the caller's seed by +11 and +1 for the main row, then by -3 for each of
        /// the two zone groups, so it ends 6 higher than it began. For Overall, 557 becomes 568 for
        /// the main row, 567 and 564 for the zone groups, and 563 at the end.
        /// </summary>
        private static void AddRowsInBallInPlay(ref int seed, BallInPlayReport result, ReportPitchType pitchType)
        {
            var resMain = new BallInPlayReportResult(pitchType);
            seed += 11;
            FillBipReportResult(resMain, seed++);
            result.Results.Add(resMain);
            // GetValues returns the ZoneAvg values sorted by their numbers; Take(2) keeps the
            // first two. Each value is passed on as a plain int.
            foreach (var i in Enum.GetValues(typeof(ZoneAvg)).Cast<int>().Take(2))
            {
                seed -= 2;
                // The seed is passed by value, so the increments inside FillBIPReportResultAll do
                // not change the caller's seed. Only the -2 before the call and the post-decrement
                // change it.
                var toFill = FillBIPReportResultAll(resMain, (int) pitchType, i, seed--);
                result.Results.AddRange(toFill);
            }
        }

        /// <summary>
        /// Every count except BipSafeOther and SF is a constant plus the seed. With seed 568,
        /// Pitches is 545 + 568 = 1113.
        /// </summary>
        private static void FillBipReportResult(BallInPlayReportResult result, int seed)
        {
            result.Pitches.Count = 545 + seed;
            result.BIP.Count = 407 + seed;
            result.GroundBall.Count = 65 + seed;
            result.LineDrive.Count = 111 + seed;
            result.FlyBall.Count = 100 + seed;
            result.Flare.Count = 323 + seed;
            result.PopUp.Count = 300 + seed;
            result.Bunt.Count = 30 + seed;
            result.BIPSafe.Count = 103 + seed;
            result.H.Count = 23 + seed;
            result.FirstB.Count = 161 + seed;
            result.SecondB.Count = 323 + seed;
            result.ThirdB.Count = 123 + seed;
            result.HR.Count = 303 + seed;
            result.ROE.Count = 126 + seed;
            result.FCSafe.Count = 324 + seed;
            result.BipSafeOther.Count = 0;
            result.BIPOut.Count = 900 + seed;
            result.Out.Count = 302 + seed;
            result.FCOut.Count = 50 + seed;
            result.SAC.Count = 450 + seed;
            result.SF.Count = 0;
            result.BipOutOther.Count = 234 + seed;
            result.DoublePlay.Count = 34 + seed;
            // AllPitches is the sum of all other counts, here 5337 + 22 × seed. With seed 568 that
            // is 17833.
            result.AllPitches.Count = result.Pitches.Count + result.BIP.Count + result.GroundBall.Count + result.LineDrive.Count + result.FlyBall.Count +
                                      result.Flare.Count + result.PopUp.Count + result.Bunt.Count + result.BIPSafe.Count + result.H.Count + result.FirstB.Count +
                                      result.SecondB.Count + result.ThirdB.Count + result.HR.Count + result.ROE.Count + result.FCSafe.Count + result.BipSafeOther.Count +
                                      result.BIPOut.Count + result.Out.Count + result.FCOut.Count + result.SAC.Count + result.SF.Count + result.BipOutOther.Count + result.DoublePlay.Count;
            foreach (var i in result.AllValues)
            {
                // Each percentage is measured against a third of that total. With seed 568,
                // Pitches gives 100 × 1113 / 5944 ≈ 18.7, which rounds to 19.
                i.Percentage = Math.Round((100.0 * i.Count / (result.AllPitches.Count / 3)));
            }
            // Set after the loop, so AllPitches reads 100 whatever the loop gave it.
            result.AllPitches.Percentage = 100.0;
            result.SelectedZone = ZoneAvg.All;
            result.SelectedAvgSlgBabip = ZoneAvg.All;
        }

        /// <summary>
        /// Returns four rows for one pitch type. The first holds counts for the given zone value.
        /// The next three, Diff, Swing and Contact, hold only percentages, each marked DiffFromZone
        /// with Count set to -1.
        /// </summary>
        private static IEnumerable<BallInPlayReportResult> FillBIPReportResultAll(BallInPlayReportResult result, int pitchTypeEightRow, int zoneAVG, int seed)
        {
            var res = new List<BallInPlayReportResult>();
            // isExpanded is true only when zoneAVG is 1. Every returned row then uses Zone as its
            // SelectedZone; otherwise All.
            var isExpanded = zoneAVG == 1;
            if (zoneAVG == 2)
            {
                isExpanded = false;
            }
            // The int arguments are cast back to the enums. A zoneAVG with no matching ZoneAvg
            // member would still make a row, carrying that bare number.
            var resFirstZone = new BallInPlayReportResult((ReportPitchType) pitchTypeEightRow, (ZoneAvg) zoneAVG);
            resFirstZone.Pitches.Count = 380 + seed;
            resFirstZone.BIP.Count = 1105 + seed;
            resFirstZone.GroundBall.Count = 1056 + seed;
            resFirstZone.LineDrive.Count = 1022 + seed;
            resFirstZone.FlyBall.Count = 2033 + seed;
            resFirstZone.Flare.Count = 1 + seed;
            resFirstZone.PopUp.Count = 0;
            resFirstZone.Bunt.Count = 10 + seed;
            resFirstZone.BIPSafe.Count = 1 + seed;
            resFirstZone.H.Count = 53 + seed;
            resFirstZone.FirstB.Count = 1500 + seed;
            resFirstZone.SecondB.Count = 1503 + seed;
            resFirstZone.ThirdB.Count = 1000;
            resFirstZone.HR.Count = 156 + seed;
            resFirstZone.ROE.Count = 0;
            resFirstZone.FCSafe.Count = 0 + seed ;
            resFirstZone.BipSafeOther.Count = 1 + seed;
            resFirstZone.BIPOut.Count = 400 + seed;
            resFirstZone.Out.Count = 1506 + seed;
            resFirstZone.FCOut.Count = 100 + seed;
            resFirstZone.SAC.Count = 120;
            resFirstZone.SF.Count = 259 + seed;
            resFirstZone.BipOutOther.Count = 333 + seed;
            resFirstZone.DoublePlay.Count = 33 + seed;
            // With seed 567 this total is 12572 + 20 × 567 = 23912, because PopUp, ThirdB, ROE and
            // SAC get no seed.
            resFirstZone.AllPitches.Count = resFirstZone.Pitches.Count + resFirstZone.BIP.Count + resFirstZone.GroundBall.Count + resFirstZone.LineDrive.Count + resFirstZone.FlyBall.Count +
                                      resFirstZone.Flare.Count + resFirstZone.PopUp.Count + resFirstZone.Bunt.Count + resFirstZone.BIPSafe.Count + resFirstZone.H.Count + resFirstZone.FirstB.Count +
                                      resFirstZone.SecondB.Count + resFirstZone.ThirdB.Count + resFirstZone.HR.Count + resFirstZone.ROE.Count + resFirstZone.FCSafe.Count + resFirstZone.BipSafeOther.Count +
                                      resFirstZone.BIPOut.Count + resFirstZone.Out.Count + resFirstZone.FCOut.Count + resFirstZone.SAC.Count + resFirstZone.SF.Count + resFirstZone.BipOutOther.Count + resFirstZone.DoublePlay.Count;
            foreach (var i in resFirstZone.AllValues)
            {
                i.Percentage = Math.Round((100.0 * i.Count / (resFirstZone.AllPitches.Count / 3)));
            }

            resFirstZone.AllPitches.Percentage = 100.0;
            resFirstZone.SelectedZone = isExpanded ? ZoneAvg.Zone : ZoneAvg.All;

            res.Add(resFirstZone);
            // The local seed grows by 9, then 13, then 11 before the three difference rows, so
            // each row is offset differently. With an incoming 567 they use 576, 589 and 600.
            seed += 9;
            var resSecondZone = new BallInPlayReportResult((ReportPitchType) pitchTypeEightRow, ZoneAvg.Diff);
            // These values are in thousandths and are scaled by the loop below. For example, 500 +
            // 576 = 1076 becomes 1.076.
            resSecondZone.Pitches.Percentage = 500 + seed;
            resSecondZone.BIP.Percentage = 15 + seed;
            resSecondZone.GroundBall.Percentage = 0;
            resSecondZone.LineDrive.Percentage = 223 + seed;
            resSecondZone.FlyBall.Percentage = 632 + seed;
            resSecondZone.Flare.Percentage = 100 + seed;
            resSecondZone.PopUp.Percentage = 0 + seed;
            resSecondZone.Bunt.Percentage = 33 + seed;
            resSecondZone.BIPSafe.Percentage = 431 + seed;
            resSecondZone.H.Percentage = 0;
            resSecondZone.FirstB.Percentage = 52 + seed;
            resSecondZone.SecondB.Percentage = 0 + seed;
            resSecondZone.ThirdB.Percentage = 234 + seed;
            resSecondZone.HR.Percentage = 121 + seed;
            resSecondZone.ROE.Percentage = 120 + seed;
            resSecondZone.FCSafe.Percentage = 214 + seed;
            resSecondZone.BipSafeOther.Percentage = 6698 + seed;
            resSecondZone.BIPOut.Percentage = 365 + seed;
            resSecondZone.Out.Percentage = 564 + seed;
            resSecondZone.FCOut.Percentage = 122 + seed;
            resSecondZone.SAC.Percentage = 0 + seed;
            resSecondZone.SF.Percentage = 1545 + seed;
            resSecondZone.BipOutOther.Percentage = 0;
            resSecondZone.DoublePlay.Percentage = 33 + seed;
            // Count -1 marks these cells as having no count; only the scaled percentage is meant
            // to be shown.
            foreach (var i in resSecondZone.AllValues)
            {
                i.ReportCellType = ReportCellType.DiffFromZone;
                i.Count = -1;
                i.Percentage = i.Percentage / 1000;
            }
            resSecondZone.SelectedZone = isExpanded ? ZoneAvg.Zone : ZoneAvg.All;
            // SelectedAvgSlgBabip names which comparison this row holds, which tells the Diff,
            // Swing and Contact rows apart.
            resSecondZone.SelectedAvgSlgBabip =  ZoneAvg.Diff;
            res.Add(resSecondZone);
            
            seed += 13;
            resSecondZone = new BallInPlayReportResult((ReportPitchType) pitchTypeEightRow, ZoneAvg.Swing);
            // With seed 589, Pitches becomes 600 + 589 = 1189 and is shown as 1.189 after scaling.
            resSecondZone.Pitches.Percentage = 600 + seed;
            resSecondZone.BIP.Percentage = 15 + seed;
            resSecondZone.GroundBall.Percentage = 0;
            resSecondZone.LineDrive.Percentage = 223 + seed;
            resSecondZone.FlyBall.Percentage = 632 + seed;
            resSecondZone.Flare.Percentage = 100 + seed;
            resSecondZone.PopUp.Percentage = 0 + seed;
            resSecondZone.Bunt.Percentage = 33 + seed;
            resSecondZone.BIPSafe.Percentage = 41 + seed;
            resSecondZone.H.Percentage = 0;
            resSecondZone.FirstB.Percentage = 52 + seed;
            resSecondZone.SecondB.Percentage = 0 + seed;
            resSecondZone.ThirdB.Percentage = 224 + seed;
            resSecondZone.HR.Percentage = 675 + seed;
            resSecondZone.ROE.Percentage = 342 + seed;
            resSecondZone.FCSafe.Percentage = 342 + seed;
            resSecondZone.BipSafeOther.Percentage = 6698 + seed;
            resSecondZone.BIPOut.Percentage = 242 + seed;
            resSecondZone.Out.Percentage = 675 + seed;
            resSecondZone.FCOut.Percentage = 122 + seed;
            resSecondZone.SAC.Percentage = 0 + seed;
            resSecondZone.SF.Percentage = 423 + seed;
            resSecondZone.BipOutOther.Percentage = 0;
            resSecondZone.DoublePlay.Percentage = 33 + seed;
            foreach (var i in resSecondZone.AllValues)
            {
                i.ReportCellType = ReportCellType.DiffFromZone;
                i.Count = -1;
                i.Percentage = i.Percentage / 1000;

            }
            resSecondZone.SelectedZone = isExpanded ? ZoneAvg.Zone : ZoneAvg.All;
            resSecondZone.SelectedAvgSlgBabip = ZoneAvg.Swing;
            res.Add(resSecondZone);

            resSecondZone = new BallInPlayReportResult((ReportPitchType) pitchTypeEightRow, ZoneAvg.Contact);
            // Here the seed is raised after the row is created but before any value is set. With
            // an incoming 567, Pitches becomes 56 + 600 = 656, shown as 0.656.
            seed += 11;
            resSecondZone.Pitches.Percentage = 56 + seed;
            resSecondZone.BIP.Percentage = 15 + seed;
            resSecondZone.GroundBall.Percentage = 0;
            resSecondZone.LineDrive.Percentage = 223 + seed;
            resSecondZone.FlyBall.Percentage = 63 + seed;
            resSecondZone.Flare.Percentage = 100 + seed;
            resSecondZone.PopUp.Percentage = 0 + seed;
            resSecondZone.Bunt.Percentage = 33 + seed;
            resSecondZone.BIPSafe.Percentage = 31 + seed;
            resSecondZone.H.Percentage = 0;
            resSecondZone.FirstB.Percentage = 1052 + seed;
            resSecondZone.SecondB.Percentage = 0 + seed;
            resSecondZone.ThirdB.Percentage = 234 + seed;
            resSecondZone.HR.Percentage = 121 + seed;
            resSecondZone.ROE.Percentage = 530 + seed;
            resSecondZone.FCSafe.Percentage = 3214 + seed;
            resSecondZone.BipSafeOther.Percentage = 6698 + seed;
            resSecondZone.BIPOut.Percentage = 365 + seed;
            resSecondZone.Out.Percentage = 654 + seed;
            resSecondZone.FCOut.Percentage = 222 + seed;
            resSecondZone.SAC.Percentage = 0 + seed;
            resSecondZone.SF.Percentage = 545 + seed;
            resSecondZone.BipOutOther.Percentage = 0;
            resSecondZone.DoublePlay.Percentage = 33 + seed;
            foreach (var i in resSecondZone.AllValues)
            {
                i.ReportCellType = ReportCellType.DiffFromZone;
                i.Count = -1;
                i.Percentage = i.Percentage / 1000;

            }
            resSecondZone.SelectedZone = isExpanded ? ZoneAvg.Zone : ZoneAvg.All;
            resSecondZone.SelectedAvgSlgBabip = ZoneAvg.Contact;
            res.Add(resSecondZone);

            // The rows come back in the order they were built: zone row, Diff, Swing, Contact. The
            // caller appends them after the main row in that order.
            return res;
        }

    }
}
