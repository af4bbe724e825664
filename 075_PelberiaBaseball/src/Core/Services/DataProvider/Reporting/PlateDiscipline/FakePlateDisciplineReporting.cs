/*
 * Builds a PlateDisciplineReport from fixed formulas rather than from the pitches, with one block
 * of rows per ReportPitchType. GetReportFakeData adds the Overall block first and then walks the
 * remaining enum names. Each block comes from FakeAddRowsInPlateDisciplineReport, which writes one
 * summary row through FakeFillPlateDisciplineReportResult. It then adds four rows from
 * FakeFillPlateDisciplineReportResultAll for each of the first two ZoneAvg values. One integer
 * seed, passed by ref, offsets every number, so blocks differ from each other while repeated calls
 * give the same output.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateDiscipline
{
    /// <summary>
    /// Derives from FakeDataReport, whose constructor receives the filter, pitches and opponent
    /// selector; of these, only Filter is read in this class, when the report is created.
    /// </summary>
    public class FakePlateDisciplineReporting : FakeDataReport<PlateDisciplineReport>
    {
        public FakePlateDisciplineReporting(DataFilter filter, Model.Games.Pitch[] pitches, Func<Model.Games.Pitch, Model.Games.Player> opponentSelector) : base(filter, pitches, opponentSelector)
        {
        }

        public override PlateDisciplineReport GetReportFakeData()
        {
            // Every generated number is offset from this start value, so changing it shifts all
            // rows of the report.
            var seed = 56;
            var result = new PlateDisciplineReport(Filter);

            #region Row with Temp Pitch Type


            // The Overall block uses a seed raised by 505. FakeAddRowsInPlateDisciplineReport
            // moves the seed by a net +6, so 561 comes back as 567, and the subtraction leaves 62
            // for the first pitch type below.
            seed += 505;
            FakeAddRowsInPlateDisciplineReport(ref seed, result, ReportPitchType.Overall);
            seed -= 505;
            #endregion

            #region Real Pitch Types

            // SkipWhile drops names equal to Fastball only while they lead the sequence; once
            // another name is seen, all later names pass, so Fastball is left out only if it is
            // declared first.
            var pitchTypeNames = Enum.GetNames(typeof(ReportPitchType))
                .SkipWhile(s => s == ReportPitchType.Fastball.ToString());
            foreach (var pitchTypeName in pitchTypeNames)
            {
                // Overall already has its block from above, so it is skipped here rather than
                // added twice.
                if (pitchTypeName.Equals(ReportPitchType.Overall.ToString()))
                    continue;
                // The name is parsed back to the enum value; the shared seed keeps rising by 6 per
                // pitch type, e.g. 62, 68, 74.
                FakeAddRowsInPlateDisciplineReport(ref seed, result, (ReportPitchType)Enum.Parse(typeof(ReportPitchType), pitchTypeName));
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Appends nine rows for one pitch type: a summary row, then two groups of four zone rows.
        /// The seed's net change is +6: +11 and +1 around the summary row, then -2 and -1 for each
        /// of the two zone values.
        /// </summary>
        private static void FakeAddRowsInPlateDisciplineReport(ref int seed, PlateDisciplineReport result, ReportPitchType pitchType)
        {
            var firstRow = new PlateDisciplineReportResult(pitchType);
            seed += 11;
            FakeFillPlateDisciplineReportResult(firstRow, seed++);
            result.Results.Add(firstRow);
            // GetValues returns values sorted by their underlying number, so Take(2) picks the two
            // lowest ZoneAvg values.
            foreach (var zoneAVG in Enum.GetValues(typeof(ZoneAvg)).Cast<int>().Take(2))
            {
                seed -= 2;
                var rowsAVG = FakeFillPlateDisciplineReportResultAll(firstRow, (int)pitchType, zoneAVG, seed--);
                result.Results.AddRange(rowsAVG);
            }
        }

        /// <summary>
        /// Every count is a fixed base plus the seed, so all values in the row rise together with
        /// the seed.
        /// </summary>
        private static void FakeFillPlateDisciplineReportResult(PlateDisciplineReportResult result, int seed)
        {
            result.Pitches.Count = 130 + seed;
            result.NoSwing.Count = 403 + seed;
            result.TakeBall.Count = 20 + seed;
            result.TakeStrike.Count = 340 + seed;
            result.Swing.Count = 201 + seed;
            result.SwingMiss.Count = 1 + seed;
            result.Foul.Count = 20 + seed;
            result.BIP.Count = 102 + seed;
            // For seed 572 the total is 702+975+592+912+773+573+592+674 = 5793.
            result.AllPitches.Count = result.Pitches.Count + result.NoSwing.Count + result.TakeBall.Count +
                                      result.TakeStrike.Count + result.Swing.Count + result.SwingMiss.Count +
                                      result.Foul.Count + result.BIP.Count;

            foreach (var baseRowValue in result.AllValues)
            {
                // Each count is divided by a third of the total and the result is rounded to a
                // whole number, so the eight percentages add up to about 300; with seed 572,
                // Pitches gets round(100 * 702 / 1931) = 36.
                baseRowValue.Percentage = Math.Round(100.0 * (baseRowValue.Count / ((double)result.AllPitches.Count / 3)));
            }

            // Set after the loop so the total column reads 100 whatever the loop computed.
            result.AllPitches.Percentage = 100;

            result.SelectedZone = ZoneAvg.All;
            result.SelectedAvgSlgBabip = ZoneAvg.All;
        }
        /// <summary>
        /// Returns four rows for one pitch type and zone value: a count row, then Avg, Slg and
        /// Babip rows that carry only fractions. seed is a copy, so the steps below don't reach the
        /// caller; the rows use seed, seed+13, seed+30 and seed+41.
        /// </summary>
        private static IEnumerable<PlateDisciplineReportResult> FakeFillPlateDisciplineReportResultAll(PlateDisciplineReportResult result, int pitchTypeEightRow, int zoneAVG, int seed)
        {
            var collection = new List<PlateDisciplineReportResult>();
            // zoneInOut is true only for ZoneAvg.InZone; any other value, OutOfZone included,
            // makes these rows select OutOfZone.
            var zoneInOut = zoneAVG == (int)ZoneAvg.InZone;
            if (zoneAVG == (int)ZoneAvg.OutOfZone)
                zoneInOut = false;
            #region Normal Row


            // pitchTypeEightRow carries the pitch type as an int and is cast back here.
            var normalRow = new PlateDisciplineReportResult((ReportPitchType)pitchTypeEightRow, (ZoneAvg)zoneAVG);
           
            normalRow.Pitches.Count = 125 + seed;
            normalRow.NoSwing.Count = 85 + seed;
            normalRow.TakeBall.Count = 75 + seed;
            normalRow.TakeStrike.Count = 120 + seed;
            normalRow.Swing.Count = 120 + seed;
            normalRow.SwingMiss.Count = 32 + seed;
            normalRow.Foul.Count = 180 + seed;
            normalRow.BIP.Count = 123 + seed;
            normalRow.AllPitches.Count = normalRow.Pitches.Count + normalRow.NoSwing.Count + normalRow.TakeBall.Count +
                                      normalRow.TakeStrike.Count + normalRow.Swing.Count + normalRow.SwingMiss.Count +
                                      normalRow.Foul.Count + normalRow.BIP.Count;

            foreach (var baseRowValue in normalRow.AllValues)
            {
                baseRowValue.Percentage = Math.Round(100.0 * (baseRowValue.Count / ((double)normalRow.AllPitches.Count / 3)));
            }

            normalRow.AllPitches.Percentage = 100;

            normalRow.SelectedZone = zoneInOut ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
            
            collection.Add(normalRow);
            #endregion

            seed += 13;
            #region Temp Row
            // Raw numbers go into Percentage, and the loop below turns them into fractions; with
            // seed 571 from Overall's first zone, seed becomes 584 and Pitches ends as
            // (150+584)/1000 = 0.734.
            var tempRow = new PlateDisciplineReportResult((ReportPitchType)pitchTypeEightRow, ZoneAvg.Avg);

            tempRow.Pitches.Percentage = 150 + seed;
            tempRow.NoSwing.Percentage = 485 + seed;
            tempRow.TakeBall.Percentage = 575 + seed;
            tempRow.TakeStrike.Percentage = 120 + seed;
            tempRow.Swing.Percentage = 12 + seed;
            tempRow.SwingMiss.Percentage = 532 + seed;
            tempRow.Foul.Percentage = 180 + seed;
            tempRow.BIP.Percentage = seed;
            
            foreach (var baseRowValue in tempRow.AllValues)
            {
                // These rows hold no counts: Count is fixed at -1, and the shown value is
                // Percentage scaled down by 1000.
                baseRowValue.ReportCellType = ReportCellType.Percentage;
                baseRowValue.Count = -1;
                baseRowValue.Percentage = baseRowValue.Percentage / 1000;
            }
            tempRow.SelectedZone = zoneInOut ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
            tempRow.SelectedAvgSlgBabip = ZoneAvg.Avg;

            collection.Add(tempRow);
            #endregion

            seed += 17;
            #region Temp Row
            // Same steps as the Avg row, with its own bases and a seed 17 higher.
            tempRow = new PlateDisciplineReportResult((ReportPitchType)pitchTypeEightRow, ZoneAvg.Slg);

            tempRow.Pitches.Percentage = 912 + seed;
            tempRow.NoSwing.Percentage = 185 + seed;
            tempRow.TakeBall.Percentage = 745 + seed;
            tempRow.TakeStrike.Percentage = 1420 + seed;
            tempRow.Swing.Percentage = 12 + seed;
            tempRow.SwingMiss.Percentage = 342 + seed;
            tempRow.Foul.Percentage = 918 + seed;
            tempRow.BIP.Percentage = seed+123;

            foreach (var baseRowValue in tempRow.AllValues)
            {
                baseRowValue.ReportCellType = ReportCellType.Percentage;
                baseRowValue.Count = -1;
                baseRowValue.Percentage = baseRowValue.Percentage / 1000;
            }
            tempRow.SelectedZone = zoneInOut ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
            tempRow.SelectedAvgSlgBabip = ZoneAvg.Slg;
            
            collection.Add(tempRow);
            #endregion

            seed += 11;
            #region Temp Row
            // The Babip row is the last of the four, with the seed another 11 higher.
            tempRow = new PlateDisciplineReportResult((ReportPitchType)pitchTypeEightRow, ZoneAvg.Babip);

            tempRow.Pitches.Percentage = 120 + seed;
            tempRow.NoSwing.Percentage = 805 + seed;
            tempRow.TakeBall.Percentage = 705 + seed;
            tempRow.TakeStrike.Percentage = 102 + seed;
            tempRow.Swing.Percentage = 341 + seed;
            tempRow.SwingMiss.Percentage = 432 + seed;
            tempRow.Foul.Percentage = 134 + seed;
            tempRow.BIP.Percentage = seed+123;

            foreach (var baseRowValue in tempRow.AllValues)
            {
                baseRowValue.ReportCellType = ReportCellType.Percentage;
                baseRowValue.Count = -1;
                baseRowValue.Percentage = baseRowValue.Percentage / 1000;
            }
            tempRow.SelectedZone = zoneInOut ? ZoneAvg.InZone : ZoneAvg.OutOfZone;
            tempRow.SelectedAvgSlgBabip = ZoneAvg.Babip;

            collection.Add(tempRow);
            #endregion
            // The caller appends the rows with AddRange in this order: count row, Avg, Slg, Babip.
            return collection;
        }
    }
}
