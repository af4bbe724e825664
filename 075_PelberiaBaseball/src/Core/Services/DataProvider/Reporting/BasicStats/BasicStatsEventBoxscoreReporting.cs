/*
 * Turns the current filter into a fixed list of twenty query strings for a basic stats boxscore
 * report, sends them to the report service, and folds the returned rows into four distribution
 * tables: BipType, BuntBipType, BipResult and NonBipResult. Each query ANDs the filter's
 * BasicStats expression with one category predicate, and its position in the list is the Idd that
 * the code later reads back on a result row. FillReportModel splits the rows into the four tables
 * by Idd range, names each row by its Idd and by any trajectory or type it was grouped on, and
 * takes percentages against the first row of each range. GetPitchAssets rebuilds the same list and
 * indexes it by a row's Idd to get the expression for a video playlist, so the order in
 * BuildExpression and the Idd constants must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.DataFilters;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Baseball.Core.Services.CustomDataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Client;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats
{
    /// <summary>
    /// Implements the report through the DataReport overrides GetReportData, FillReportModel and
    /// GetPitchAssets, plus BuildExpression for IReportOneExpressionBuilder; the Filter and Client
    /// it reads come in through the base constructor.
    /// </summary>
    public class BasicStatsEventBoxscoreReporting : DataReport<BasicStatsReport, EventBoxscoreReportResult>, IReportOneExpressionBuilder
    {
        // Constants for use with parameter idd indecies
        private const int AnyTrajectory = -1;
        /// <summary>
        /// FillReportModel compares these sentinels with a row's Id.Trajectory and Id.Type to tell
        /// a total row from one split by a group-by, and casts them to the enum types for the
        /// placeholder rows made when reports is null.
        /// </summary>
        private const int AnyType = -1;

        /// <summary>
        /// Upper bound of the BipType slice (Idd 0 to 2) and also the one Idd whose ungrouped row
        /// is named Bunt.
        /// </summary>
        private const uint BipTypeRowIndex = 2u;

        /// <summary>
        /// Idd 3 to 5 form the BuntBipType slice; 3 is its Overall row and 4 is split by
        /// trajectory.
        /// </summary>
        private const uint BuntBipTypeFirstRowIndex = 3u;
        private const uint BuntBipTypeRowIndex = 4u;
        /// <summary>
        /// Doubles as the last bunt index below, so moving the sacrifice bunt query also moves the
        /// end of the bunt slice.
        /// </summary>
        private const uint SacrificeBuntExpressionIdd = 5u;
        private const uint BuntBipTypeLastRowIndex = SacrificeBuntExpressionIdd;

        /// <summary>
        /// Idd 6 to 14 form the BipResult slice; 6 is the Overall row.
        /// </summary>
        private const uint BipResultFirstRowIndex = 6u;
        private const uint BipResultRowBipSafeIndex = 7u;
        private const uint BipResultRowBipSafeGroupIndex = 8u;
        private const uint BipResultRowBipSafeDoubleIndex = 9u;
        private const uint BipResultRowBipOutIndex = 10u;
        private const uint BipResultRowOutIndex = 11u;
        private const uint BipResultRowDoublePlayIndex = 12u;
        private const uint BipResultRowTriplePlayIndex = 13u;
        /// <summary>
        /// Idd 14 has no fixed row of its own; its rows are split by eventtype and get their names
        /// from Id.Type.
        /// </summary>
        private const uint BipResultLastRowIndex = 14u;

        /// <summary>
        /// Idd 15 to 19 form the NonBipResult slice; Idd 17 (split by eventtype) and Idd 18
        /// (Interference) have no named constant, and 18 is written as a literal in
        /// FillReportModel.
        /// </summary>
        private const uint NonBipResultFirstRowIndex = 15u;
        private const uint NonBipResultRowStrikeOutIndex = 16u;
        /// <summary>
        /// Upper bound of the NonBip slice and also the Batter Out of Box row.
        /// </summary>
        private const uint NonBipResultLastRowIndex = 19u;

        // Expression constants
        private readonly string _bipResultOverallExp = string.Format("{0} in [{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19},{20},{21},{22},{23},{24},{25},{26},{27},{28},{29},{30},{31}]", //overall
            "eventtype",
            Convert.ToInt32(AtBatResult.Single),
            Convert.ToInt32(AtBatResult.GroundRuleDouble),
            Convert.ToInt32(AtBatResult.AutomaticCourtesyRunner),
            Convert.ToInt32(AtBatResult.BatterInterference),
            Convert.ToInt32(AtBatResult.FanInterference),
            Convert.ToInt32(AtBatResult.YouthHit),
            Convert.ToInt32(AtBatResult.ManagerProtest),
            Convert.ToInt32(AtBatResult.Flyout),
            Convert.ToInt32(AtBatResult.Groundout),
            Convert.ToInt32(AtBatResult.SacrificeBunt),
            Convert.ToInt32(AtBatResult.SacrificeFly),
            Convert.ToInt32(AtBatResult.SacrificeFlyAdvancedOnCatch),
            Convert.ToInt32(AtBatResult.DroppedThirdStrikeAdvancesSafe),
            Convert.ToInt32(AtBatResult.FieldersChoice),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.ManagerProtestPlayConv),
            Convert.ToInt32(AtBatResult.TriplePlay),
            Convert.ToInt32(AtBatResult.BuntPopout),
            Convert.ToInt32(AtBatResult.DroppedThirdStrikeAdvancesOut),
            Convert.ToInt32(AtBatResult.GroundedIntoDoublePlay),
            Convert.ToInt32(AtBatResult.LinedIntoDoublePlay),
            Convert.ToInt32(AtBatResult.Flyout),
            Convert.ToInt32(AtBatResult.BuntLineout),
            Convert.ToInt32(AtBatResult.BuntGroundout),
            Convert.ToInt32(AtBatResult.Double),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.Lineout),
            Convert.ToInt32(AtBatResult.SacrificeFlyCaughtStretchedShallowFly),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.SacrificeBuntDoublePlay)
            );

        /// <summary>
        /// Each predicate is built with string.Format from enum values cast to int, so the text
        /// holds numbers, not names; for example _bipResultDoubleExp becomes "eventtype in [x,y]"
        /// with the two integer values. The placeholder count must match the arguments: a
        /// placeholder past the last argument throws FormatException when the instance is
        /// constructed.
        /// </summary>
        private readonly string _bipResultBipSafeExp = string.Format("{0} in [{1},{2},{3},{4},{5},{6},{7},{8}]", //bip safe
            "eventtype",
            Convert.ToInt32(AtBatResult.Single),
            Convert.ToInt32(AtBatResult.GroundRuleDouble),
            Convert.ToInt32(AtBatResult.AutomaticCourtesyRunner),
            Convert.ToInt32(AtBatResult.BatterInterference),
            Convert.ToInt32(AtBatResult.FanInterference),
            Convert.ToInt32(AtBatResult.YouthHit),
            Convert.ToInt32(AtBatResult.ManagerProtest),
            Convert.ToInt32(AtBatResult.Double)
            );

        /// <summary>
        /// Sent with " group eventtype" appended (Idd 8), so its members come back as separate rows
        /// rather than one total.
        /// </summary>
        private readonly string _bipResultBipSafeGroupExp = string.Format("{0} in [{1},{2},{3},{4},{5},{6}]", //bip safe group
            "eventtype",
            Convert.ToInt32(AtBatResult.Single),
            Convert.ToInt32(AtBatResult.AutomaticCourtesyRunner),
            Convert.ToInt32(AtBatResult.BatterInterference),
            Convert.ToInt32(AtBatResult.FanInterference),
            Convert.ToInt32(AtBatResult.YouthHit),
            Convert.ToInt32(AtBatResult.ManagerProtest)
            );

        /// <summary>
        /// Sent as Idd 9, a single ungrouped row that FillReportModel names BipResult.Double.
        /// </summary>
        private readonly string _bipResultDoubleExp = string.Format("{0} in [{1},{2}]", //double safe expression
            "eventtype",
            Convert.ToInt32(AtBatResult.GroundRuleDouble),
            Convert.ToInt32(AtBatResult.Double)
            );

        /// <summary>
        /// Sent as Idd 10, the ungrouped row named BipOut.
        /// </summary>
        private readonly string _bipResultBipOutExp = string.Format("{0} in [{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19},{20},{21},{22},{23}]", //bip out expression
            "eventtype",
            Convert.ToInt32(AtBatResult.Flyout),
            Convert.ToInt32(AtBatResult.Groundout),
            Convert.ToInt32(AtBatResult.SacrificeBunt),
            Convert.ToInt32(AtBatResult.SacrificeFly),
            Convert.ToInt32(AtBatResult.SacrificeFlyAdvancedOnCatch),
            Convert.ToInt32(AtBatResult.DroppedThirdStrikeAdvancesSafe),
            Convert.ToInt32(AtBatResult.FieldersChoice),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.ManagerProtestPlayConv),
            Convert.ToInt32(AtBatResult.TriplePlay),
            Convert.ToInt32(AtBatResult.BuntPopout),
            Convert.ToInt32(AtBatResult.DroppedThirdStrikeAdvancesOut),
            Convert.ToInt32(AtBatResult.GroundedIntoDoublePlay),
            Convert.ToInt32(AtBatResult.LinedIntoDoublePlay),
            Convert.ToInt32(AtBatResult.Flyout),
            Convert.ToInt32(AtBatResult.BuntLineout),
            Convert.ToInt32(AtBatResult.BuntGroundout),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.Lineout),
            Convert.ToInt32(AtBatResult.SacrificeFlyCaughtStretchedShallowFly),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.SacrificeBuntDoublePlay)
            );

        /// <summary>
        /// Unlike the other predicates this one is wrapped in parentheses; it is sent as Idd 11,
        /// the row named Out.
        /// </summary>
        private readonly string _bipResultOutExp = string.Format("({0} in [{1},{2},{3},{4},{5},{6},{7}])", //Bip - Out group expression
            "eventtype",
            Convert.ToInt32(AtBatResult.Flyout),
            Convert.ToInt32(AtBatResult.Groundout),
            Convert.ToInt32(AtBatResult.SacrificeBunt),
            Convert.ToInt32(AtBatResult.FieldersChoice),
            Convert.ToInt32(AtBatResult.SacrificeFly),
            Convert.ToInt32(AtBatResult.SacrificeFlyAdvancedOnCatch),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut)
            );

        /// <summary>
        /// Sent as Idd 12, the ungrouped row named DoublePlay.
        /// </summary>
        private readonly string _bipResultDoublePlayExp = string.Format("{0} in [{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}]", //Double Play group
            "eventtype",
            Convert.ToInt32(AtBatResult.ManagerProtestPlayConv),
            Convert.ToInt32(AtBatResult.GroundedIntoDoublePlay),
            Convert.ToInt32(AtBatResult.LinedIntoDoublePlay),
            Convert.ToInt32(AtBatResult.Flyout),
            Convert.ToInt32(AtBatResult.BuntLineout),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.Lineout),
            Convert.ToInt32(AtBatResult.SacrificeFlyCaughtStretchedShallowFly),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut),
            Convert.ToInt32(AtBatResult.SacrificeBuntDoublePlay)
            );

        /// <summary>
        /// Sent as Idd 13, the ungrouped row named TriplePlay.
        /// </summary>
        private readonly string _bipResultTriplePlayExp = string.Format("{0} in [{1},{2},{3}]", //Triple Play group
            "eventtype",
            Convert.ToInt32(AtBatResult.TriplePlay),
            Convert.ToInt32(AtBatResult.BuntGroundout),
            Convert.ToInt32(AtBatResult.FieldersChoiceOut)
            );

        /// <summary>
        /// Sent as Idd 14 with " group eventtype" appended; each returned row is named by casting
        /// its Id.Type to BipResult.
        /// </summary>
        private readonly string _bipResultBipOutGroupExp = string.Format("{0} in [{1},{2},{3}]", //Bip Out group
            "eventtype",
            Convert.ToInt32(AtBatResult.DroppedThirdStrikeAdvancesSafe),
            Convert.ToInt32(AtBatResult.BuntPopout),
            Convert.ToInt32(AtBatResult.DroppedThirdStrikeAdvancesOut)
            );

        /// <summary>
        /// Sent as Idd 15, the total row of the NonBip table.
        /// </summary>
        private readonly string _nonBipResultOverallExp = string.Format("{0} in [{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}]", //Overall
            "eventtype",
            Convert.ToInt32(AtBatResult.Strikeout),
            Convert.ToInt32(AtBatResult.Walk),
            Convert.ToInt32(AtBatResult.Walk),
            Convert.ToInt32(AtBatResult.GoToFirstAdvanced),
            Convert.ToInt32(AtBatResult.Ball),
            Convert.ToInt32(AtBatResult.FieldError),
            Convert.ToInt32(AtBatResult.BatterOutOfBox),
            Convert.ToInt32(AtBatResult.DefensiveIndifference),
            Convert.ToInt32(AtBatResult.BuntFoulOut),
            Convert.ToInt32(AtBatResult.StrikeoutBallAttached)
            );

        /// <summary>
        /// Sent as Idd 16, the row named Strikeout.
        /// </summary>
        private readonly string _nonBipResultStrikeoutExp = string.Format("{0} in [{1},{2}]", //strike out
            "eventtype",
            Convert.ToInt32(AtBatResult.Strikeout),
            Convert.ToInt32(AtBatResult.StrikeoutBallAttached)
            );

        /// <summary>
        /// Sent as Idd 17 with " group eventtype" appended; its rows keep the NonBipResult cast
        /// from Id.Type.
        /// </summary>
        private readonly string _nonBipResultGroupExp = string.Format("{0} in [{1},{2},{3},{4}]", //non-bip by group
            "eventtype",
            Convert.ToInt32(AtBatResult.Walk),
            Convert.ToInt32(AtBatResult.Walk),
            Convert.ToInt32(AtBatResult.GoToFirstAdvanced),
            Convert.ToInt32(AtBatResult.Ball)
            );

        /// <summary>
        /// Sent as Idd 18, the row named Interference.
        /// </summary>
        private readonly string _nonBipResultInterferenceExp = string.Format("{0} in [{1},{2},{3}]", //Interference
            "eventtype",
            Convert.ToInt32(AtBatResult.FieldError),
            Convert.ToInt32(AtBatResult.DefensiveIndifference),
            Convert.ToInt32(AtBatResult.BuntFoulOut)
            );

        /// <summary>
        /// Sent as Idd 19, the row named BatterOutOfBox.
        /// </summary>
        private readonly string _nonBipResultBatterOutOfBoxExp = string.Format("{0} in [{1}]", //Bat out of box
            "eventtype",
            Convert.ToInt32(AtBatResult.BatterOutOfBox)
            );

        /// <summary>
        /// Adds no state of its own; the expression strings above are built as field initializers
        /// before this body runs.
        /// </summary>
        public BasicStatsEventBoxscoreReporting(DataFilter filter, IProgress<string> progressReporter, Pelberia.Client.ISynergyClient client, Pelberia.Common.ITimeZonesProvider timeZonesProvider)
            : base(filter, progressReporter, client, timeZonesProvider)
        {
        }

        /// <summary>
        /// Returns the twenty query strings in Idd order: list index n is the query whose rows come
        /// back with Idd n. GetPitchAssets indexes this list by Idd, so inserting, removing or
        /// reordering an entry shifts every later Idd and breaks both the Idd constants and the
        /// playlist lookup.
        /// </summary>
        public List<string> BuildExpression()
        {
            // use only Pitcher filter for report
            var inPitchFilterExpr = Filter.GetStringExpression(FilterExpressionContext.BasicStats);
            var builder = new List<string>();

            // Idd 0 matches either a grounder or line drive trajectory or the swing type
            // expression.
            var swingFilterExpr = DataFilterStringExpression.Or(
                DataFilterStringExpression.Build("trajectory", CompareOptions.Equal, (int)Trajectory.GroundBall, (int)Trajectory.LineDrive), BuntsExpressionConverter.SwingTypeExpr);
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, swingFilterExpr)); // 0

            // Idd 1 is grouped by trajectory, so one row comes back per trajectory, and
            // FillReportModel casts each row's trajectory to BipType.
            builder.Add(
                DataFilterStringExpression.GroupBy(
                    DataFilterStringExpression.And(inPitchFilterExpr, BuntsExpressionConverter.NoSwingTypeBipExpression), "trajectory")); // 1

            // Idd 2 and Idd 3 send the same expression. Idd 2 falls in the BipType slice (Idd <=
            // 2), where it becomes the Bunt row. Idd 3 falls in the bunt slice, where it
            // becomes the Overall row.
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, BuntsExpressionConverter.GetBuntBipExpression(true))); // 2
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, BuntsExpressionConverter.GetBuntBipExpression(true))); // 3
            // Idd 4 leaves out sacrifice bunts and is split by trajectory; FillReportModel keeps
            // only its rows that carry a trajectory.
            builder.Add(
                DataFilterStringExpression.GroupBy(
                    DataFilterStringExpression.And(inPitchFilterExpr, BuntsExpressionConverter.GetBuntBipExpression(false), SharedExpressions.NoSacrificeBunt),
                    "trajectory")); // 4
            // Idd 5 is the sacrifice bunt row of the bunt table.
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, SharedExpressions.SacrificeBunt)); // 5

            // Idd 6 to 14 feed the BipResult table.
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultOverallExp)); // 6
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultBipSafeExp)); //7
            // Appending " group eventtype" to the combined text splits the result by event type;
            // FillReportModel reads the per-group value from Id.Type.
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultBipSafeGroupExp) + " group eventtype"); // 8
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultDoubleExp)); // 9
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultBipOutExp)); // 10
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultOutExp)); // 11
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultDoublePlayExp)); // 12
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultTriplePlayExp)); // 13
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _bipResultBipOutGroupExp) + " group eventtype"); // 14

            // Idd 15 to 19 feed the NonBipResult table.
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _nonBipResultOverallExp)); // 15
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _nonBipResultStrikeoutExp)); // 16
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _nonBipResultGroupExp) + " group eventtype"); // 17
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _nonBipResultInterferenceExp)); // 18
            builder.Add(DataFilterStringExpression.And(inPitchFilterExpr, _nonBipResultBatterOutOfBoxExp)); // 19

            return builder;
        }

        /// <summary>
        /// Builds the four tables in a fixed order: BipType, BuntBipType, BipResult, NonBipResult.
        /// A null list gives each table one placeholder row with a -1 cast value and no Id; an
        /// empty list gives no rows at all. Each row's percentages use the Total of the first row
        /// in its slice, in the order the service returned them, so if the overall row is not first
        /// the percentages are taken against a different row.
        /// </summary>
        public override BasicStatsReport FillReportModel(List<EventBoxscoreReportResult> reports)
        {
            var report = new BasicStatsReport(Filter);

            if (reports == null)
            {
                var result1 = new BasicStatsReportResult((BipType)AnyType, DistributionTable.BipType, null);
                report.Results.Add(result1);
            }
            else
            {
                // Idd 0, 1 and 2, including every trajectory row grouped under Idd 1.
                var bipTypeReports = reports.Where(w => w.Id.Idd <= BipTypeRowIndex).ToArray();
                if (Helpers.Any(bipTypeReports))
                {
                    // Denominator for the whole slice; for example, with a first row Total of 200,
                    // a row with Total 50 gets PCT(50, 200) in both percentage cells.
                    int totalPitches = bipTypeReports.First().Total;
                    foreach (var item in bipTypeReports)
                    {
                        // Only an Idd 2 row with no trajectory becomes Bunt. The grouped rows
                        // from Idd 1, and Idd 0, take their trajectory value as the BipType, so
                        // Trajectory values must line up with BipType members.
                        var result = new BasicStatsReportResult((item.Id.Trajectory == AnyTrajectory && item.Id.Idd == BipTypeRowIndex) ? BipType.Bunt : (BipType)item.Id.Trajectory, DistributionTable.BipType, item.Id);
                        result.BipTypeRes.Pct.ReportCellType = ReportCellType.Percentage;
                        FillInRow(result.BipTypeRes, item, totalPitches);
                        report.Results.Add(result);
                    }
                }
            }

            if (reports == null)
            {
                var result1 = new BasicStatsReportResult((BuntBipType)AnyType, DistributionTable.BuntBipType, null);
                report.Results.Add(result1);
            }
            else
            {
                // Idd 3, 4 and 5.
                var buntBipTypeReports = reports.Where(w => w.Id.Idd >= BuntBipTypeFirstRowIndex && w.Id.Idd <= BuntBipTypeLastRowIndex).ToArray();
                if (Helpers.Any(buntBipTypeReports))
                {
                    int totalPitches = buntBipTypeReports.First().Total;
                    foreach (var item in buntBipTypeReports)
                    {
                        // Stays null for an Idd 4 row with no trajectory, so that row is dropped
                        // and not shown.
                        BasicStatsReportResult result = null;
                        if (item.Id.Idd == BuntBipTypeFirstRowIndex)    //Bunts
                        {
                            result = new BasicStatsReportResult(BuntBipType.Overall, DistributionTable.BuntBipType, item.Id);
                        }

                        // The trajectory value is cast straight to BuntBipType, so the two enums
                        // have to share numbering for these rows to be named correctly.
                        if (item.Id.Idd == BuntBipTypeRowIndex && item.Id.Trajectory != AnyTrajectory)    //Bunt Grounder, Bunt Line, other Trajectories
                        {
                            result = new BasicStatsReportResult((BuntBipType)item.Id.Trajectory, DistributionTable.BuntBipType, item.Id);
                        }

                        if (item.Id.Idd == SacrificeBuntExpressionIdd)   //Sac Bunt (Trajectory)
                        {
                            result = new BasicStatsReportResult(BuntBipType.BuntSacrifice, DistributionTable.BuntBipType, item.Id);
                        }

                        // Only rows that matched one of the three cases above reach the table.
                        if (result != null)
                        {
                            result.BuntBipTypeRes.Pct.ReportCellType = ReportCellType.Percentage;
                            FillInRow(result.BuntBipTypeRes, item, totalPitches);
                            report.Results.Add(result);
                        }
                    }
                }
            }

            if (reports == null)
            {
                var result1 = new BasicStatsReportResult((BipResult)AnyType, DistributionTable.BipResult, null);
                report.Results.Add(result1);
            }
            else
            {
                // Idd 6 through 14.
                var bipResultReports = reports.Where(w => w.Id.Idd >= BipResultFirstRowIndex && w.Id.Idd <= BipResultLastRowIndex).ToArray();
                if (Helpers.Any(bipResultReports))
                {
                    int totalPitches = bipResultReports.First().Total;
                    foreach (var item in bipResultReports)
                    {
                        BasicStatsReportResult result = null;
                        // The named rows need both Trajectory and Type to be -1, meaning an
                        // ungrouped total; a row with either set skips these branches and ends up
                        // at the last one.
                        if (item.Id.Idd == BipResultFirstRowIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //Bip
                        {
                            result = new BasicStatsReportResult(BipResult.Overall, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowBipSafeIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType)    //Bip Safe
                        {
                            result = new BasicStatsReportResult(BipResult.BipSafe, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowBipSafeGroupIndex && item.Id.Type != AnyType) //Bip Safe - Group elements
                        {
                            result = new BasicStatsReportResult((BipResult)item.Id.Type, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowBipSafeDoubleIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //double safe
                        {
                            result = new BasicStatsReportResult(BipResult.Double, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowBipOutIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //Bip Out
                        {
                            result = new BasicStatsReportResult(BipResult.BipOut, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowOutIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //Out
                        {
                            result = new BasicStatsReportResult(BipResult.Out, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowDoublePlayIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //DoublePlay
                        {
                            result = new BasicStatsReportResult(BipResult.DoublePlay, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == BipResultRowTriplePlayIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //TriplePlay
                        {
                            result = new BasicStatsReportResult(BipResult.TriplePlay, DistributionTable.BipResult, item.Id);
                        }
                        else if (item.Id.Idd == SacrificeBuntExpressionIdd)
                        {
                            result = new BasicStatsReportResult(BipResult.FieldersChoiceOut, DistributionTable.BipResult, item.Id);
                        }
                        else if (result == null)    //Group elements
                        {
                            result = new BasicStatsReportResult((BipResult)item.Id.Type, DistributionTable.BipResult, item.Id);
                        }

                        if (result != null)
                        {
                            result.BipResultRes.Pct.ReportCellType = ReportCellType.Percentage;
                            FillInRow(result.BipResultRes, item, totalPitches);
                            report.Results.Add(result);
                        }
                    }
                }
            }

            if (reports == null)
            {
                var result1 = new BasicStatsReportResult((NonBipResult)AnyType, DistributionTable.NonBipResult, null);
                report.Results.Add(result1);
            }
            else
            {
                // Idd 15 through 19.
                var nonBipResultReports = reports.Where(w => w.Id.Idd >= NonBipResultFirstRowIndex && w.Id.Idd <= NonBipResultLastRowIndex).ToArray();
                if (Helpers.Any(nonBipResultReports))
                {
                    int totalPitches = nonBipResultReports.First().Total;
                    foreach (var item in nonBipResultReports)
                    {
                        // Starts from the Id.Type cast, which the Idd 17 eventtype group rows
                        // keep; the checks below replace it for the ungrouped rows of 15, 16, 18
                        // and 19.
                        var result = new BasicStatsReportResult((NonBipResult)item.Id.Type, DistributionTable.NonBipResult, item.Id);
                        if (item.Id.Idd == NonBipResultFirstRowIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType)    //Non-Bip
                        {
                            result = new BasicStatsReportResult(NonBipResult.Overall, DistributionTable.NonBipResult, item.Id);
                        }
                        if (item.Id.Idd == NonBipResultRowStrikeOutIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType)    //Strikeout
                        {
                            result = new BasicStatsReportResult(NonBipResult.Strikeout, DistributionTable.NonBipResult, item.Id);
                        }
                        if (item.Id.Idd == 18 && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //Interference grouping
                        {
                            result = new BasicStatsReportResult(NonBipResult.Interference, DistributionTable.NonBipResult, item.Id);
                        }
                        if (item.Id.Idd == NonBipResultLastRowIndex && item.Id.Trajectory == AnyTrajectory && item.Id.Type == AnyType) //Batter Out of Box
                        {
                            result = new BasicStatsReportResult(NonBipResult.BatterOutOfBox, DistributionTable.NonBipResult, item.Id);
                        }
                        // Unlike the other tables, every row here is added and the percentage cell
                        // type is not set beforehand; FillInRow sets it itself.
                        FillInRow(result.NonBipResultRes, item, totalPitches);
                        report.Results.Add(result);
                    }
                }
            }
            return report;
        }

        /// <summary>
        /// Returns a task for the raw rows that FillReportModel then turns into tables.
        /// </summary>
        public override Task<List<EventBoxscoreReportResult>> GetReportData()
        {
            // When Pitch is not selected in the event type filter, no request is sent. The empty
            // list returned here leaves every table with no rows, not even placeholders.
            var events = Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch); // no pitch type - count = 0
            if (!events)
            {
                return Task.FromResult(new List<EventBoxscoreReportResult>());
            }

            // The same list that GetPitchAssets rebuilds, so row Idds refer back to positions in
            // it.
            var query = BuildExpression();
            // Sources other than Pelberia go through the user-scoped endpoint. Both paths send the
            // same expression list.
            if (Filter.DataSourceType != Pelberia.Baseball.Model.DataSourceType.Pelberia)
            {
                return Client.Baseball.EventBoxScoreReport.GenerateUserScopedReport(query, Filter.DataSourceType.ToSynergyClient());
            }
            else
            {
                return Client.Baseball.EventBoxScoreReport.GenerateReport(query, Filter.DataSourceType.ToSynergyClient());
            }
        }

        /// <summary>
        /// Writes the raw count and two percentages for one row; Total.Percentage and
        /// Pct.Percentage get the same PCT(item.Total, totalPitches) value. A null item leaves the
        /// row's cells as they were.
        /// </summary>
        private void FillInRow(BasicStatsReportResult.PitchPercentageResult row, EventBoxscoreReportResult item, int totalPitches)
        {
            if (item != null)
            {
                row.Pct.ReportCellType = ReportCellType.Percentage;
                row.Total.Count = item.Total;
                row.Total.Percentage = PCT(item.Total, totalPitches);
                row.Pct.Percentage = PCT(item.Total, totalPitches);
            }
        }

        /// <summary>
        /// Loads the video assets behind one table cell. The arguments must be a
        /// BasicStatsReportResult and a BasicStatsReportColumn, or the casts throw
        /// InvalidCastException. A placeholder row made when reports was null has no Id, so it
        /// cannot be used here.
        /// </summary>
        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            if (Filter == null)
            {
                throw new ArgumentNullException("Filter");
            }
            var report = (BasicStatsReportResult)result;
            var col = (BasicStatsReportColumn)column;
            EventBoxscoreId id = (EventBoxscoreId)report.PitchReportId;
            // Built again from the current Filter and indexed by the row's Idd, giving the same
            // expression that produced the row as long as the filter has not changed since the
            // report was made.
            var query = BuildExpression();
            var expression = query[(int)id.Idd];
            var descriptor = new LanvaLix.Baseball.EventBoxscorePlaylistDescriptor(id, col.ToEventBoxscoreStatistic(), expression);
            // GetAll supplies successive Skip and Take windows to each playlist request and
            // gathers the pages into one result before it is turned into assets.
            var reportResult = await Client.GetAll(
                async (l) => await Client.Baseball.EventBoxScorePlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take)
                );
            return await DataReportBuilder.ToAssets(reportResult);
        }
    }
}
