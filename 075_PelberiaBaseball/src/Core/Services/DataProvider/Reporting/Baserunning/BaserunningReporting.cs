/*
 * Turns a baserunning data filter into a fixed list of server query expressions, maps the server's
 * results into the rows of a BaserunningReport, and loads the video playlist behind any cell.
 * GetReportData sends the expressions from BuildExpression to the baseball client's baserunning
 * report service. FillReportModel then picks each result by its Idd, which is the expression's
 * position in that list, and for grouped expressions also by the value in the grouped dimension.
 * FillInRowBaserunningReport copies the counts of each ball-strike count split and turns them into
 * percentages of the overall SbAttempts. GetPitchAssets rebuilds the same expression list from the
 * current Filter to find the expression behind a row. For that reason the expression order, the
 * row index constants and the Idd values must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services.CustomDataFilters;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using Pelberia.Infrastructure.Logger;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using BaseType = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.BaseType;
using Catch = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.Catch;
using RunnerHold = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.RunnerHold;
using StealType = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType;
using TagAttempt = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt;
using ThrowAccuracy = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.ThrowAccuracy;
using Slide = Pelberia.Baseball.Model.Games.Slide;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Baserunning
{
    /// <summary>
    /// Results are keyed by BaseRunningId. Idd is the expression's position in BuildExpression's
    /// list, and BaseType, StealType, RunnerHold and TagAttempt carry the grouped value. FillRows
    /// treats -1 in all four of them as an ungrouped total.
    /// </summary>
    public class BaserunningReporting : DataReport<BaserunningReport, BaseRunningReportResult>, IReportMultiExpressionBuilder
    {
        /// <summary>
        /// These are the sentinels FillRows requires in each grouped dimension to pick an ungrouped
        /// total. A result whose BaseType holds a real value is read by the grouped base rows
        /// instead.
        /// </summary>
        private const int AnyBaseType = -1;
        private const int AnyStealType = -1;
        private const int AnyRunnerHold = -1;
        private const int AnyTagAttempt = -1;

        /// <summary>
        /// These are the positions of the expressions in BuildExpression's inner list, i.e. the Idd
        /// of the matching result. The gaps at 2, 8, 10 and 24 are the grouped expressions, which
        /// FillGroupedRows reads by dimension value rather than by index. Changing the expression
        /// list means updating these constants in step.
        /// </summary>
        private const uint BaserunningRowOverallIndex = 0;
        private const uint BaserunningRowBaseTypeIndex = 1;
        private const uint BaserunningRowOutsOverallIndex = 3;
        private const uint BaserunningRowOuts0Index = 4;
        private const uint BaserunningRowOut1Index = 5;
        private const uint BaserunningRowOuts2Index = 6;
        private const uint BaserunningRowStealTypeIndex = 7;
        private const uint BaserunningRowHoldingRunnerIndex = 9;
        private const uint BaserunningRowThrowAccuracyOverallIndex = 11;
        private const uint BaserunningRowThrowAccuracyNoThrowIndex = 12;
        private const uint BaserunningRowThrowAccuracyOnTargetIndex = 13;
        private const uint BaserunningRowThrowAccuracyWideLeftIndex = 14;
        private const uint BaserunningRowThrowAccuracyWideRightIndex = 15;
        private const uint BaserunningRowThrowAccuracyHighIndex = 16;
        private const uint BaserunningRowThrowAccuracyLowIndex = 17;
        private const uint BaserunningRowThrowAccuracyNotOnTargetIndex = 18;
        private const uint BaserunningRowThrowAccuracyUnknownIndex = 19;
        private const uint BaserunningRowThrowReceptionOverallIndex = 20;
        private const uint BaserunningRowThrowReceptionReceivedCleanlyIndex = 21;
        private const uint BaserunningRowThrowReceptionCatchMissedIndex = 22;
        private const uint BaserunningRowTagAttemptsOverallIndex = 23;
        private const uint BaserunningRowSlidingOverallIndex = 25;
        private const uint BaserunningRowSlidingYesIndex = 26;
        private const uint BaserunningRowSlidingNoIndex = 27;

        /// <summary>
        /// The class holds no state of its own. The filter, progress reporter, client and time zone
        /// provider all go to the DataReport base, which provides the Filter and Client used below.
        /// </summary>
        public BaserunningReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client, ITimeZonesProvider timeZonesProvider) : base(filter, progressReporter, client, timeZonesProvider)
        {
        }

        /// <summary>
        /// Returns one inner list whose positions 0 to 27 are the Idd values. GetReportData sends
        /// the list as a whole, and GetPitchAssets indexes it by a row's Idd. Each entry narrows
        /// the filter's baserunning expression, and entries ending in group yield one result per
        /// value of that keyword.
        /// </summary>
        public List<List<string>> BuildExpression()
        {
            // This is the base expression from the user's filter in the baserunning context. Every
            // entry below starts with it, so all rows share the same scope.
            var myExpression = Filter.GetStringExpression(FilterExpressionContext.Baserunning);
            // This is the throw accuracy header (Idd 11). It matches a movement whose
            // FieldingThrowAccuracies equals any of the eight listed values, Unknown among them,
            // so it spans the values of the detail rows at Idd 12 to 19.
            var fieldingAccuraciesExcludeUnknown = $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.NoThrow} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.OnTarget} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.WideLeft} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.WideRight} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.High} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.Low} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.NotOnTarget} or {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.Unknown})";

            // Only the first inner list is ever read, since GetReportData and GetPitchAssets both
            // call First(). That is why all 28 expressions sit in one list.
            return new List<List<string>>
            {
                new List<string>
                {
                    // This is Idd 0, the overall total, read through BaserunningRowOverallIndex.
                    // Inserting or reordering entries shifts every later Idd, which breaks both
                    // FillReportModel's lookups and GetPitchAssets' choice of expression.
                    myExpression,
                    $"{myExpression}",
                    $"{myExpression} group {ExpressionKeywords.BaseType}",
                    $"{myExpression} and {ExpressionKeywords.PrevOuts} in [0,1,2]",
                    $"{myExpression} and {ExpressionKeywords.PrevOuts} eq 0",
                    $"{myExpression} and {ExpressionKeywords.PrevOuts} eq 1",
                    $"{myExpression} and {ExpressionKeywords.PrevOuts} eq 2",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.StealType} in [{(uint)StealType.StraightSteal},{(uint)StealType.DelayedSteal},{(uint)StealType.DoubleSteal},{(uint)StealType.DoubleStealLeadRunner},{(uint)StealType.DoubleStealTrainRunner}])",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.StealType} ne {(uint)StealType.Unknown}) group {ExpressionKeywords.StealType}",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.RunnerHold} in [{(uint)RunnerHold.HomePlateSide},{(uint)RunnerHold.CornersIn},{(uint)RunnerHold.BehindRunner}])",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.RunnerHold} ne {(uint)RunnerHold.Unknown}) group {ExpressionKeywords.RunnerHold}",
                    fieldingAccuraciesExcludeUnknown,
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.NoThrow})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.OnTarget})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.WideLeft})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.WideRight})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.High})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.Low})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.NotOnTarget})",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.FieldingThrowAccuracies} eq {(uint)ThrowAccuracy.Unknown})",
                    $"{myExpression} and match({ExpressionKeywords.Touches}, {ExpressionKeywords.Catch} in [{(uint)Catch.ReceivedCleanly},{(uint)Catch.Missed},{(uint)Catch.MissedOffGlove},{(uint)Catch.MissedInDirt},{(uint)Catch.MissedBadThrow},{(uint)Catch.MissedBadCatch}])",
                    $"{myExpression} and match({ExpressionKeywords.Touches}, {ExpressionKeywords.Catch} eq {(uint)Catch.ReceivedCleanly})",
                    $"{myExpression} and match({ExpressionKeywords.Touches}, {ExpressionKeywords.Catch} in [{(uint)Catch.Missed},{(uint)Catch.MissedOffGlove},{(uint)Catch.MissedInDirt},{(uint)Catch.MissedBadThrow},{(uint)Catch.MissedBadCatch}])",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.TagAttempt} in [{(uint)TagAttempt.StandardTag},{(uint)TagAttempt.SweepTag},{(uint)TagAttempt.QuickTag},{(uint)TagAttempt.ContinuousTag}])",
                    $"{myExpression} and match({ExpressionKeywords.AllMovements}, {ExpressionKeywords.TagAttempt} ne {(uint)TagAttempt.Unknown}) group {ExpressionKeywords.TagAttempt}",
                    $"{myExpression} and match({ExpressionKeywords.AdvancedTags}, {ExpressionKeywords.Slide} in [{(uint)Slide.SlideBack},{(uint)Slide.StandingBack},{(uint)Slide.Freeze}])",
                    $"{myExpression} and match({ExpressionKeywords.AdvancedTags}, {ExpressionKeywords.Slide} eq {(uint)Slide.SlideBack})",
                    $"{myExpression} and match({ExpressionKeywords.AdvancedTags}, {ExpressionKeywords.Slide} in [{(uint)Slide.StandingBack},{(uint)Slide.Freeze}])"
                }
            };
        }

        /// <summary>
        /// Rows are appended in the order of BaserunningReportRow: each group's header row (an
        /// ungrouped total), then its detail rows. Consumers that read by position depend on this order.
        /// </summary>
        public override BaserunningReport FillReportModel(List<BaseRunningReportResult> reports)
        {
            // The report carries the filter. Rows are appended to result.Results one FillRows or
            // FillGroupedRows call at a time, so the order of the calls below is the row order.
            var result = new BaserunningReport(Filter);

            FillRows(reports, result, BaserunningReportRow.OVERALL, BaserunningRowOverallIndex);

            // Idd 1 is the same filter as Idd 0. Its total feeds the BASE header row; Idd 2, the
            // only expression grouped by base type, feeds one row per base.
            FillRows(reports, result, BaserunningReportRow.BASE, BaserunningRowBaseTypeIndex);
            // Adds one row per BaseType value, ordered by report row rather than by BaseType
            // declaration order. For example, a result at Idd 2 whose BaseType is First lands on
            // the First row.
            FillGroupedRows<BaseType>(reports, result, id => id.BaseType, GetEnumBaseType);

            // The outs group takes its header from PrevOuts in [0,1,2] (Idd 3), then adds one row
            // each for 0, 1 and 2 prior outs (Idd 4 to 6).
            FillRows(reports, result, BaserunningReportRow.OUTS, BaserunningRowOutsOverallIndex);
            FillRows(reports, result, BaserunningReportRow.Outs0, BaserunningRowOuts0Index);
            FillRows(reports, result, BaserunningReportRow.Out1, BaserunningRowOut1Index);
            FillRows(reports, result, BaserunningReportRow.Outs2, BaserunningRowOuts2Index);

            // The steal header uses the five listed steal types. The grouped expression (Idd 8)
            // leaves out Unknown, so the StealTypeUnknown row that FillGroupedRows still adds ends
            // up with empty counts.
            FillRows(reports, result, BaserunningReportRow.STEALTYPE, BaserunningRowStealTypeIndex);
            FillGroupedRows<StealType>(reports, result, id => id.StealType, GetEnumStealType);

            // The runner hold header (Idd 9) lists three hold values. The grouped rows come from
            // Idd 10, which leaves out Unknown, so RunnerHoldUnknown stays empty.
            FillRows(reports, result, BaserunningReportRow.FIRSTBASEMANHOLDINGRUNNER, BaserunningRowHoldingRunnerIndex);
            FillGroupedRows<RunnerHold>(reports, result, id => id.RunnerHold, GetEnumRunnerHold);

            FillRows(reports, result, BaserunningReportRow.THROWACCURACY, BaserunningRowThrowAccuracyOverallIndex);
            // The Unknown accuracy row (Idd 19) is appended directly after the header and ahead of
            // NoThrow, so its row position differs from its expression position.
            FillRows(reports, result, BaserunningReportRow.ThrowAccuracyUnknown, BaserunningRowThrowAccuracyUnknownIndex);
            FillRows(reports, result, BaserunningReportRow.NoThrow, BaserunningRowThrowAccuracyNoThrowIndex);
            FillRows(reports, result, BaserunningReportRow.OnTarget, BaserunningRowThrowAccuracyOnTargetIndex);
            FillRows(reports, result, BaserunningReportRow.WideLeft, BaserunningRowThrowAccuracyWideLeftIndex);
            FillRows(reports, result, BaserunningReportRow.WideRight, BaserunningRowThrowAccuracyWideRightIndex);
            FillRows(reports, result, BaserunningReportRow.High, BaserunningRowThrowAccuracyHighIndex);
            FillRows(reports, result, BaserunningReportRow.Low, BaserunningRowThrowAccuracyLowIndex);
            FillRows(reports, result, BaserunningReportRow.NotOnTarget, BaserunningRowThrowAccuracyNotOnTargetIndex);

            // Throw reception is matched on Touches, not AllMovements. The header takes cleanly
            // received plus the five missed variants, ReceivedCleanly takes one value, and
            // CatchMissed combines the five missed ones.
            FillRows(reports, result, BaserunningReportRow.THROWRECEPTION, BaserunningRowThrowReceptionOverallIndex);
            FillRows(reports, result, BaserunningReportRow.ReceivedCleanly, BaserunningRowThrowReceptionReceivedCleanlyIndex);
            FillRows(reports, result, BaserunningReportRow.CatchMissed, BaserunningRowThrowReceptionCatchMissedIndex);

            // The tag header (Idd 23) counts four tag kinds and leaves out NoneApplied. The
            // grouped Idd 24 keeps everything but Unknown, so NoneApplied gets its own row with
            // counts while TagAttemptUnknown stays empty.
            FillRows(reports, result, BaserunningReportRow.TAGATTEMPT, BaserunningRowTagAttemptsOverallIndex);
            FillGroupedRows<TagAttempt>(reports, result, id => id.TagAttempt, GetEnumTagAttampt);

            // Sliding is matched on AdvancedTags. Yes is SlideBack (Idd 26), No is StandingBack or
            // Freeze (Idd 27), and the header (Idd 25) covers all three.
            FillRows(reports, result, BaserunningReportRow.SLIDING, BaserunningRowSlidingOverallIndex);
            FillRows(reports, result, BaserunningReportRow.Yes, BaserunningRowSlidingYesIndex);
            FillRows(reports, result, BaserunningReportRow.No, BaserunningRowSlidingNoIndex);
            // Every row is added whether or not a result matched. An empty result list, such as
            // GetReportData returns without the Pitch event type, therefore still gives the full
            // row layout with empty counts.
            return result;
        }

        /// <summary>
        /// Adds one row per value of a grouped dimension, in report row order. Only grouped results
        /// carry a real value in that dimension (ungrouped totals carry -1), so a value is found by
        /// it alone; a value with no result still gets a row, with empty counts.
        /// </summary>
        private void FillGroupedRows<TEnum>(List<BaseRunningReportResult> reports, BaserunningReport result, Func<BaseRunningId, int> dimension, Func<TEnum, BaserunningReportRow> toRow)
            where TEnum : struct, System.Enum
        {
            // GetValues returns every declared value, and each one passes through toRow, both in
            // OrderBy and again below. A value the mapping switch doesn't handle makes the whole
            // fill throw NotSupportedException.
            foreach (var item in System.Enum.GetValues<TEnum>().OrderBy(toRow))
            {
                // Compares the value's integer form with the dimension. SingleOrDefault throws if
                // two results share that value, and yields null when the server returned no result
                // for it.
                var report = reports.SingleOrDefault(x => dimension(x.Id) == Convert.ToInt32(item));
                // The row keeps the result's Id, or null when nothing matched. GetPitchAssets
                // later casts that Id back to BaseRunningId to find the row's expression.
                var row = new BaserunningReportResult(toRow(item), report?.Id);
                if (report != null)
                {
                    FillInRowBaserunningReport(row, report);
                }

                result.Results.Add(row);
            }
        }

        /// <summary>
        /// Adds the row for an ungrouped expression. It picks the single result whose Idd equals
        /// iddSelect, and requiring -1 in all four grouped dimensions keeps only ungrouped totals.
        /// </summary>
        private void FillRows(List<BaseRunningReportResult> reports, BaserunningReport result, BaserunningReportRow rowName, uint iddSelect)
        {
            // More than one such result throws from SingleOrDefault. No result leaves q null and
            // the row empty.
            var q = reports.SingleOrDefault(w => w.Id.Idd == iddSelect && w.Id.BaseType == AnyBaseType && w.Id.StealType == AnyStealType && w.Id.RunnerHold == AnyRunnerHold && w.Id.TagAttempt == AnyTagAttempt);
            var row = new BaserunningReportResult(rowName, q?.Id);
            if (q != null)
            {
                FillInRowBaserunningReport(row, q);
            }

            result.Results.Add(row);
        }

        /// <summary>
        /// Maps a base type to its report row.
        /// </summary>
        private BaserunningReportRow GetEnumBaseType(BaseType value)
        {
            // Throws for any value not listed. FillGroupedRows maps every declared BaseType, so
            // any added enum value has to appear here before the report can fill.
            switch (value)
            {
                case BaseType.None:
                    return BaserunningReportRow.BaseTypeNone;
                case BaseType.First:
                    return BaserunningReportRow.First;
                case BaseType.Second:
                    return BaserunningReportRow.Second;
                case BaseType.Third:
                    return BaserunningReportRow.Third;
                case BaseType.Home:
                    return BaserunningReportRow.Home;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        /// <summary>
        /// Maps each steal type to its row. Unknown has a row even though the grouped steal
        /// expression leaves Unknown out. The default throws, which FillGroupedRows would hit for
        /// any unlisted value.
        /// </summary>
        private BaserunningReportRow GetEnumStealType(StealType value)
        {
            switch (value)
            {
                case StealType.Unknown:
                    return BaserunningReportRow.StealTypeUnknown;
                case StealType.StraightSteal:
                    return BaserunningReportRow.StraightSteal;
                case StealType.DelayedSteal:
                    return BaserunningReportRow.DelayedSteal;
                case StealType.DoubleSteal:
                    return BaserunningReportRow.DoubleSteal;
                case StealType.DoubleStealLeadRunner:
                    return BaserunningReportRow.DoubleStealLeadRunner;
                case StealType.DoubleStealTrainRunner:
                    return BaserunningReportRow.DoubleStealTrailRunner;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        /// <summary>
        /// The hold rows are named after where the first baseman stands: on the bag on its home
        /// plate side, in front of the runner with the corners in, or behind the runner.
        /// </summary>
        private BaserunningReportRow GetEnumRunnerHold(RunnerHold value)
        {
            switch (value)
            {
                case RunnerHold.Unknown:
                    return BaserunningReportRow.RunnerHoldUnknown;
                case RunnerHold.HomePlateSide:
                    return BaserunningReportRow.OnTheBase;
                case RunnerHold.CornersIn:
                    return BaserunningReportRow.InFrontOfRunner;
                case RunnerHold.BehindRunner:
                    return BaserunningReportRow.BehindRunner;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        /// <summary>
        /// Maps each tag attempt to its row, including NoneApplied and Unknown. FillGroupedRows
        /// therefore emits one tag row per value listed here, and unlisted values throw.
        /// </summary>
        private BaserunningReportRow GetEnumTagAttampt(TagAttempt value)
        {
            switch (value)
            {
                case TagAttempt.Unknown:
                    return BaserunningReportRow.TagAttemptUnknown;
                case TagAttempt.NoneApplied:
                    return BaserunningReportRow.NoneApplied;
                case TagAttempt.StandardTag:
                    return BaserunningReportRow.StandardTag;
                case TagAttempt.SweepTag:
                    return BaserunningReportRow.SweepTag;
                case TagAttempt.QuickTag:
                    return BaserunningReportRow.QuickTag;
                case TagAttempt.ContinuousTag:
                    return BaserunningReportRow.ContinuousTag;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        /// <summary>
        /// Copies one server result into a report row: the counts for the overall line and for each
        /// count split, then the percentages over the result's overall SbAttempts. The field pairs
        /// map by position in the count, e.g. ZeroZero to FirstPitch, OneTwo to Count12, and
        /// TwoStrikesExclThreeTwo to TwoStrikesExcluding32.
        /// </summary>
        private void FillInRowBaserunningReport(BaserunningReportResult row, BaseRunningReportResult r)
        {
            // This is the denominator for every percentage in the row, including the count split
            // cells. For example, with SbAttempts at 20, a Count32 SB count of 3 gets PCT(3, 20).
            var pitchCount = r.Overall.SbAttempts;
            row.Overall.SBAttempts.Count = r.Overall.SbAttempts;
            row.Overall.SB.Count = r.Overall.Sb;
            row.Overall.CS.Count = r.Overall.Cs;
            row.Overall.RunnerGoing.Count = r.Overall.Rg;
            row.Overall.DefensiveIndifference.Count = r.Overall.Di;

            // Which server split fills which side depends on the filter's main player keyword.
            // When PlayerFilter.IsPlayerAhead returns true, Behind goes to PitcherAheadInCount and
            // Ahead goes to HitterAheadInCount; otherwise the two are copied straight across.
            if (PlayerFilter.IsPlayerAhead(Filter.MainPlayerFilter.FilterKeyword))
            {
                row.PitcherAheadInCount.SBAttempts.Count = r.Behind.SbAttempts;
                row.PitcherAheadInCount.SB.Count = r.Behind.Sb;
                row.PitcherAheadInCount.CS.Count = r.Behind.Cs;
                row.PitcherAheadInCount.RunnerGoing.Count = r.Behind.Rg;
                row.PitcherAheadInCount.DefensiveIndifference.Count = r.Behind.Di;

                row.HitterAheadInCount.SBAttempts.Count = r.Ahead.SbAttempts;
                row.HitterAheadInCount.SB.Count = r.Ahead.Sb;
                row.HitterAheadInCount.CS.Count = r.Ahead.Cs;
                row.HitterAheadInCount.RunnerGoing.Count = r.Ahead.Rg;
                row.HitterAheadInCount.DefensiveIndifference.Count = r.Ahead.Di;
            }
            else
            {
                row.PitcherAheadInCount.SBAttempts.Count = r.Ahead.SbAttempts;
                row.PitcherAheadInCount.SB.Count = r.Ahead.Sb;
                row.PitcherAheadInCount.CS.Count = r.Ahead.Cs;
                row.PitcherAheadInCount.RunnerGoing.Count = r.Ahead.Rg;
                row.PitcherAheadInCount.DefensiveIndifference.Count = r.Ahead.Di;

                row.HitterAheadInCount.SBAttempts.Count = r.Behind.SbAttempts;
                row.HitterAheadInCount.SB.Count = r.Behind.Sb;
                row.HitterAheadInCount.CS.Count = r.Behind.Cs;
                row.HitterAheadInCount.RunnerGoing.Count = r.Behind.Rg;
                row.HitterAheadInCount.DefensiveIndifference.Count = r.Behind.Di;
            }

            // The remaining splits map the same way whatever the player keyword is.
            row.HittersCount.SBAttempts.Count = r.HittersCount.SbAttempts;
            row.HittersCount.SB.Count = r.HittersCount.Sb;
            row.HittersCount.CS.Count = r.HittersCount.Cs;
            row.HittersCount.RunnerGoing.Count = r.HittersCount.Rg;
            row.HittersCount.DefensiveIndifference.Count = r.HittersCount.Di;

            row.TwoStrikes.SBAttempts.Count = r.TwoStrikes.SbAttempts;
            row.TwoStrikes.SB.Count = r.TwoStrikes.Sb;
            row.TwoStrikes.CS.Count = r.TwoStrikes.Cs;
            row.TwoStrikes.RunnerGoing.Count = r.TwoStrikes.Rg;
            row.TwoStrikes.DefensiveIndifference.Count = r.TwoStrikes.Di;

            row.TwoStrikesExcluding32.SBAttempts.Count = r.TwoStrikesExclThreeTwo.SbAttempts;
            row.TwoStrikesExcluding32.SB.Count = r.TwoStrikesExclThreeTwo.Sb;
            row.TwoStrikesExcluding32.CS.Count = r.TwoStrikesExclThreeTwo.Cs;
            row.TwoStrikesExcluding32.RunnerGoing.Count = r.TwoStrikesExclThreeTwo.Rg;
            row.TwoStrikesExcluding32.DefensiveIndifference.Count = r.TwoStrikesExclThreeTwo.Di;

            row.Even.SBAttempts.Count = r.Even.SbAttempts;
            row.Even.SB.Count = r.Even.Sb;
            row.Even.CS.Count = r.Even.Cs;
            row.Even.RunnerGoing.Count = r.Even.Rg;
            row.Even.DefensiveIndifference.Count = r.Even.Di;

            // ZeroZero is shown as the FirstPitch row. The ZeroOne to ThreeTwo results below fill
            // Count01 to Count32 in the same digit order.
            row.FirstPitch.SBAttempts.Count = r.ZeroZero.SbAttempts;
            row.FirstPitch.SB.Count = r.ZeroZero.Sb;
            row.FirstPitch.CS.Count = r.ZeroZero.Cs;
            row.FirstPitch.RunnerGoing.Count = r.ZeroZero.Rg;
            row.FirstPitch.DefensiveIndifference.Count = r.ZeroZero.Di;

            row.Count01.SBAttempts.Count = r.ZeroOne.SbAttempts;
            row.Count01.SB.Count = r.ZeroOne.Sb;
            row.Count01.CS.Count = r.ZeroOne.Cs;
            row.Count01.RunnerGoing.Count = r.ZeroOne.Rg;
            row.Count01.DefensiveIndifference.Count = r.ZeroOne.Di;

            row.Count02.SBAttempts.Count = r.ZeroTwo.SbAttempts;
            row.Count02.SB.Count = r.ZeroTwo.Sb;
            row.Count02.CS.Count = r.ZeroTwo.Cs;
            row.Count02.RunnerGoing.Count = r.ZeroTwo.Rg;
            row.Count02.DefensiveIndifference.Count = r.ZeroTwo.Di;

            row.Count10.SBAttempts.Count = r.OneZero.SbAttempts;
            row.Count10.SB.Count = r.OneZero.Sb;
            row.Count10.CS.Count = r.OneZero.Cs;
            row.Count10.RunnerGoing.Count = r.OneZero.Rg;
            row.Count10.DefensiveIndifference.Count = r.OneZero.Di;

            row.Count11.SBAttempts.Count = r.OneOne.SbAttempts;
            row.Count11.SB.Count = r.OneOne.Sb;
            row.Count11.CS.Count = r.OneOne.Cs;
            row.Count11.RunnerGoing.Count = r.OneOne.Rg;
            row.Count11.DefensiveIndifference.Count = r.OneOne.Di;

            row.Count12.SBAttempts.Count = r.OneTwo.SbAttempts;
            row.Count12.SB.Count = r.OneTwo.Sb;
            row.Count12.CS.Count = r.OneTwo.Cs;
            row.Count12.RunnerGoing.Count = r.OneTwo.Rg;
            row.Count12.DefensiveIndifference.Count = r.OneTwo.Di;

            row.Count20.SBAttempts.Count = r.TwoZero.SbAttempts;
            row.Count20.SB.Count = r.TwoZero.Sb;
            row.Count20.CS.Count = r.TwoZero.Cs;
            row.Count20.RunnerGoing.Count = r.TwoZero.Rg;
            row.Count20.DefensiveIndifference.Count = r.TwoZero.Di;

            row.Count21.SBAttempts.Count = r.TwoOne.SbAttempts;
            row.Count21.SB.Count = r.TwoOne.Sb;
            row.Count21.CS.Count = r.TwoOne.Cs;
            row.Count21.RunnerGoing.Count = r.TwoOne.Rg;
            row.Count21.DefensiveIndifference.Count = r.TwoOne.Di;

            row.Count22.SBAttempts.Count = r.TwoTwo.SbAttempts;
            row.Count22.SB.Count = r.TwoTwo.Sb;
            row.Count22.CS.Count = r.TwoTwo.Cs;
            row.Count22.RunnerGoing.Count = r.TwoTwo.Rg;
            row.Count22.DefensiveIndifference.Count = r.TwoTwo.Di;

            row.Count30.SBAttempts.Count = r.ThreeZero.SbAttempts;
            row.Count30.SB.Count = r.ThreeZero.Sb;
            row.Count30.CS.Count = r.ThreeZero.Cs;
            row.Count30.RunnerGoing.Count = r.ThreeZero.Rg;
            row.Count30.DefensiveIndifference.Count = r.ThreeZero.Di;

            row.Count31.SBAttempts.Count = r.ThreeOne.SbAttempts;
            row.Count31.SB.Count = r.ThreeOne.Sb;
            row.Count31.CS.Count = r.ThreeOne.Cs;
            row.Count31.RunnerGoing.Count = r.ThreeOne.Rg;
            row.Count31.DefensiveIndifference.Count = r.ThreeOne.Di;

            row.Count32.SBAttempts.Count = r.ThreeTwo.SbAttempts;
            row.Count32.SB.Count = r.ThreeTwo.Sb;
            row.Count32.CS.Count = r.ThreeTwo.Cs;
            row.Count32.RunnerGoing.Count = r.ThreeTwo.Rg;
            row.Count32.DefensiveIndifference.Count = r.ThreeTwo.Di;

            // Percentages are left unset when SbAttempts is zero or negative, so PCT never gets a
            // zero denominator. The counts above are filled either way.
            if (pitchCount > 0)
            {
                // AllValues covers the cells of the row, so the overall SB cell also becomes a
                // percentage of attempts, and the SBAttempts cell itself gets PCT(n, n).
                foreach (var value in row.AllValues)
                {
                    value.Percentage = PCT(value.Count, pitchCount);
                }
            }
        }

        /// <summary>
        /// Fetches the raw results for BuildExpression's list in a single service call.
        /// FillReportModel then turns those results into rows.
        /// </summary>
        public override async Task<List<BaseRunningReportResult>> GetReportData()
        {
            // When the Pitch event type is not selected, no request is made and an empty list is
            // returned. FillReportModel still lays out all rows, with empty counts.
            if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
            {
                return await Task.FromResult(new List<BaseRunningReportResult>());
            }

            var exprs = BuildExpression();
            // Sends the first and only inner list, with the filter's data source converted for the
            // client. ConfigureAwait(false) keeps the continuation off the caller's context.
            var res = await Client.Baseball.BaseRunningReport.GenerateReport(exprs.First(), Filter.DataSourceType.ToSynergyClient()).ConfigureAwait(false);
            return res;
        }

        /// <summary>
        /// Loads the video assets behind one cell. result is a BaserunningReportResult row built by
        /// FillReportModel, and column is a BaserunningReportColumn.
        /// </summary>
        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            // Filter is checked first because BuildExpression and the descriptor both read it.
            if (Filter == null) throw new System.ArgumentNullException(nameof(Filter));
            if (result == null) throw new System.ArgumentNullException(nameof(result));

            // These casts throw InvalidCastException if any other types are passed in.
            var panelResult = (BaserunningReportResult)result;
            var c = (BaserunningReportColumn)column;
            // PitchReportId is the Id that FillRows or FillGroupedRows stored from the server
            // result, and its Idd picks the expression.
            var baseRunning = (BaseRunningId)panelResult.PitchReportId;
            // BuildExpression runs again against the current Filter, so the expression matches the
            // row only while the filter is the one GetReportData used. For a grouped row, such as
            // a base row, Idd is 2 and the group expression is taken, with the full Id passed
            // along as well.
            var projectionExpressionValueOrder = BuildExpression().First()[(int)baseRunning.Idd];

            // The descriptor combines three things: the row's Id, the clicked column turned into a
            // statistic, and the row's expression. The statistic uses the same main player keyword
            // that FillInRowBaserunningReport uses for its ahead/behind choice.
            var descriptor = new BaseRunningPlaylistDescriptor((BaseRunningId)panelResult.PitchReportId, c.ToBaserunningReportStatistic(Filter.MainPlayerFilter.FilterKeyword), projectionExpressionValueOrder);

            // The lambda forwards GetAll's Skip and Take to GeneratePlaylist, so GetAll drives the
            // paging of the playlist events.
            var events = await this.Client.GetAll(loadOptions => Client.Baseball.BaseRunningPlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), loadOptions.Skip, loadOptions.Take), null, null ).ConfigureAwait(false);
            // Converts the collected playlist events into video assets.
            return await DataReportBuilder.ToAssets(events).ConfigureAwait(false);
        }
    }
}
