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
using BaseType = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.BaseType;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using Pelberia.Infrastructure.Logger;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Baserunning
{
    /// <summary>
    /// Base-running report that sends one batch of filter expressions, turns the per-Idd results
    /// into display rows, and loads the clips behind a cell.
    /// </summary>
    public class BaserunningReporting : DataReport<BaserunningReport, BaseRunningReportResult>, IReportMultiExpressionBuilder
    {
        /// <summary>
        /// Sentinels for "no grouping on this dimension". Grouped expressions return one result per
        /// distinct value, and only the ungrouped total carries -1 in every dimension.
        /// </summary>
        private const int AnyBaseType = -1;
        private const int AnyStealType = -1;
        private const int AnyRunnerHold = -1;
        private const int AnyTagAttempt = -1;

        /// <summary>
        /// Positions within the single list returned by BuildExpression. The gaps (2, 8, 10, 24)
        /// are the grouped expressions. Those are found by their BaseType, StealType, RunnerHold or
        /// TagAttempt value rather than by index.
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
        private const uint BaserunningRowThrowAccuracyUnknownIndex = 12;
        private const uint BaserunningRowThrowAccuracyNoThrowIndex = 13;
        private const uint BaserunningRowThrowAccuracyOnTargetIndex = 14;
        private const uint BaserunningRowThrowAccuracyWideLeftIndex = 15;
        private const uint BaserunningRowThrowAccuracyWideRightIndex = 16;
        private const uint BaserunningRowThrowAccuracyHighIndex = 17;
        private const uint BaserunningRowThrowAccuracyLowIndex = 18;
        private const uint BaserunningRowThrowAccuracyNotOnTargetIndex = 19;
        private const uint BaserunningRowThrowReceptionOverallIndex = 20;
        private const uint BaserunningRowThrowReceptionReceivedCleanlyIndex = 21;
        private const uint BaserunningRowThrowReceptionCatchMissedIndex = 22;
        private const uint BaserunningRowTagAttemptsOverallIndex = 23;
        private const uint BaserunningRowSlidingOverallIndex = 25;
        private const uint BaserunningRowSlidingNoIndex = 26;
        private const uint BaserunningRowSlidingYesIndex = 27;

        public BaserunningReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client, ITimeZonesProvider timeZonesProvider) : base(filter, progressReporter, client, timeZonesProvider)
        {
        }

        /// <summary>
        /// Returns a single batch, and only its first list is ever sent or indexed. Every entry
        /// starts with the user's filter so that all rows share the same base set of games.
        /// </summary>
        public List<List<string>> BuildExpression()
        {
            var myExpression = Filter.GetStringExpression(FilterExpressionContext.Baserunning);
            // This list has one fielding-accuracy clause per listed throw accuracy type, joined
            // with "or". It backs the throw accuracy overall row.
            var fieldingAccuraciesExcludeUnknown = $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.NoThrow} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.OnTarget} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.WideLeft} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.WideRight} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.High} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.Low} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.NotOnTarget} or {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.Unknown})";

            return new List<List<string>>
            {
                new List<string>
                {
                    // Each entry's position is the Idd that the server sends back and that the row
                    // index constants and GetPitchAssets use to find it again. Inserting, removing
                    // or reordering an entry shifts every Idd after it, so the constants and the
                    // clip lookup must move with it.
                    myExpression,
                    $"{myExpression}",
                    $"{myExpression} and match({Entity.AllMovements}, end nin [{(uint)BaseRunningType.Pitch},{(uint)BaseRunningType.PitcherReturn}]) group {Entity.BaseType}",
                    $"{myExpression} and {Entity.RunnerBeforeOut} in [0,1,2]",
                    $"{myExpression} and {Entity.RunnerBeforeOut} eq 0",
                    $"{myExpression} and {Entity.RunnerBeforeOut} eq 1",
                    $"{myExpression} and {Entity.RunnerBeforeOut} eq 2",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.StealType} in [{(uint)StealType.StealSecond},{(uint)StealType.StealThird}])",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.StealType} ne {(uint)StealType.NotAttemptingToSteal}) group {Entity.StealType}",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.RunnerHold} in [{(uint)Selectable.RunnerHold.First},{(uint)Selectable.RunnerHold.Second},{(uint)Selectable.RunnerHold.Third}])",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.RunnerHold} ne {(uint)Selectable.RunnerHold.NotHolding}) group {Entity.RunnerHold}",
                    fieldingAccuraciesExcludeUnknown,
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.NoThrow})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.OnTarget})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.WideLeft})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.WideRight})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.High})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.Low})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.NotOnTarget})",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.FieldingThrowAccuracies} eq {(uint)BaseRunningThrowAccuracyType.Unknown})",
                    $"{myExpression} and match({Entity.Touches}, {Entity.Catch} in [{(uint)BaseRunningCatch.ReceivedCleanly},{(uint)BaseRunningCatch.MissedFumbled},{(uint)BaseRunningCatch.NotYetCaught},{(uint)BaseRunningCatch.WildOffTarget},{(uint)BaseRunningCatch.Relayed},{(uint)BaseRunningCatch.Deflected}])",
                    $"{myExpression} and match({Entity.Touches}, {Entity.Catch} eq {(uint)BaseRunningCatch.ReceivedCleanly})",
                    $"{myExpression} and match({Entity.Touches}, {Entity.Catch} in [{(uint)BaseRunningCatch.MissedFumbled},{(uint)BaseRunningCatch.NotYetCaught},{(uint)BaseRunningCatch.WildOffTarget},{(uint)BaseRunningCatch.Relayed},{(uint)BaseRunningCatch.Deflected}])",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.TagAttempt} in [{(uint)BaseRunningTagAttempt.Hit},{(uint)BaseRunningTagAttempt.MultipleTagsMultipleRunners},{(uint)BaseRunningTagAttempt.Missed},{(uint)BaseRunningTagAttempt.Tagged}])",
                    $"{myExpression} and match({Entity.AllMovements}, {Entity.TagAttempt} ne {(uint)BaseRunningTagAttempt.NotAttempted}) group {Entity.TagAttempt}",
                    $"{myExpression} and match({Entity.AdvancedTags}, {Entity.Slide} in [{(uint)RunnerSlide.NoSlide},{(uint)RunnerSlide.SlideIntoBase},{(uint)RunnerSlide.SlideInheadFirst},{(uint)RunnerSlide.Other}])",
                    $"{myExpression} and match({Entity.AdvancedTags}, {Entity.Slide} in [{(uint)RunnerSlide.SlideIntoBase},{(uint)RunnerSlide.SlideInheadFirst},{(uint)RunnerSlide.Other}])",
                    $"{myExpression} and match({Entity.AdvancedTags}, {Entity.Slide} eq {(uint)RunnerSlide.NoSlide})"
                }
            };
        }

        /// <summary>
        /// Rows are appended in a fixed order: overall, pitch count, one per base, then the four
        /// outs rows. Consumers that read by position depend on this order.
        /// </summary>
        public override BaserunningReport FillReportModel(List<BaseRunningReportResult> reports)
        {
            var result = new BaserunningReport(Filter);

            // row 0 - overall
            FillRows(reports, result, BaserunningReportRow.Overall, BaserunningRowOverallIndex);

            // Idd 1 is the same filter as Idd 0. Its total feeds the PitchCount row, which is a
            // separate row from Overall.
            var overall = reports.SingleOrDefault(w => w.Id.Idd == BaserunningRowBaseTypeIndex && w.Id.BaseType == AnyBaseType && w.Id.StealType == AnyStealType && w.Id.RunnerHold == AnyRunnerHold && w.Id.TagAttempt == AnyTagAttempt);
            var overallRow = new BaserunningReportResult(BaserunningReportRow.PitchCount, overall?.Id);
            if (overall != null)
            {
                FillInRowBaserunningReport(overallRow, overall);
            }

            result.Results.Add(overallRow);

            // Only grouped results have a real base type, and Idd 2 is the only expression grouped
            // by base type. Every entry in this list is therefore a per-base result.
            var baseTypes = reports.Where(w => w.Id.BaseType != AnyBaseType).ToList();
            // Rows are added in the enum's declaration order. That order decides the display order
            // of the base rows.
            foreach (BaseType baseTypeItem in System.Enum.GetValues(typeof(BaseType)))
            {
                // Pitch and PitcherReturn are skipped because the Idd 2 expression excludes
                // movements ending in those types, and GetEnumBaseType has no row for them. Any
                // other new BaseType value reaches GetEnumBaseType and throws
                // NotSupportedException.
                if (baseTypeItem != BaseType.Pitch && baseTypeItem != BaseType.PitcherReturn)
                {
                    // This throws if the server returns two results for the same base. A base with
                    // no result still gets a row, with empty counts.
                    var baseTypeReport = baseTypes.SingleOrDefault(x => x.Id.BaseType == (int)baseTypeItem);
                    var row = new BaserunningReportResult(GetEnumBaseType(baseTypeItem), baseTypeReport?.Id);
                    if (baseTypeReport != null)
                    {
                        FillInRowBaserunningReport(row, baseTypeReport);
                    }

                    result.Results.Add(row);
                }
            }

            // Runner-before-out rows: the overall row is limited to 0, 1 or 2 outs, and each of
            // the others is limited to one outs value.
            FillRows(reports, result, BaserunningReportRow.RunnerBeforeOutOverall, BaserunningRowOutsOverallIndex);
            FillRows(reports, result, BaserunningReportRow.RunnerBeforeOutOnly0Outs, BaserunningRowOuts0Index);
            FillRows(reports, result, BaserunningReportRow.RunnerBeforeOutOnly1Out, BaserunningRowOut1Index);
            FillRows(reports, result, BaserunningReportRow.RunnerBeforeOutOnly2Outs, BaserunningRowOuts2Index);
            return result;
        }

        /// <summary>
        /// Adds one ungrouped total row, which is found by Idd with every grouping dimension at its
        /// sentinel.
        /// </summary>
        private void FillRows(List<BaseRunningReportResult> reports, BaserunningReport result, BaserunningReportRow rowName, uint iddSelect)
        {
            // SingleOrDefault returns null when the server sent no total for this Idd, and then
            // the row is added empty. It throws if two totals match, so the server must return at
            // most one ungrouped result per Idd.
            var q = reports.SingleOrDefault(w => w.Id.Idd == iddSelect && w.Id.BaseType == AnyBaseType && w.Id.StealType == AnyStealType && w.Id.RunnerHold == AnyRunnerHold && w.Id.TagAttempt == AnyTagAttempt);
            var row = new BaserunningReportResult(rowName, q?.Id);
            if (q != null)
            {
                FillInRowBaserunningReport(row, q);
            }

            result.Results.Add(row);
        }

        /// <summary>
        /// Maps an engine base type to its report row. Only the four bases that the report shows
        /// are mapped.
        /// </summary>
        private BaserunningReportRow GetEnumBaseType(BaseType value)
        {
            switch (value)
            {
                case BaseType.BeforeFirstBase:
                    return BaserunningReportRow.FirstBase;
                case BaseType.BeforeSecondBase:
                    return BaserunningReportRow.SecondBase;
                case BaseType.BeforeThirdBase:
                    return BaserunningReportRow.ThirdBase;
                case BaseType.ScoredFromThird:
                    return BaserunningReportRow.HomePlate;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        private BaserunningReportRow GetEnumStealType(Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType value)
        {
            switch (value)
            {
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType.NotAttemptingToSteal:
                    return BaserunningReportRow.NotAttemptingToSteal;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType.StealSecond:
                    return BaserunningReportRow.StealSecond;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType.StealThird:
                    return BaserunningReportRow.StealThird;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType.DelayedSteal:
                    return BaserunningReportRow.DelayedSteal;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType.Stolen:
                    return BaserunningReportRow.Stolen;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.StealType.DoubleSteal:
                    return BaserunningReportRow.DoubleSteal;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        private BaserunningReportRow GetEnumRunnerHold(Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.RunnerHold value)
        {
            switch (value)
            {
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.RunnerHold.NotHolding:
                    return BaserunningReportRow.HoldNeither;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.RunnerHold.Third:
                    return BaserunningReportRow.HoldThird;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.RunnerHold.Second:
                    return BaserunningReportRow.HoldSecond;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.RunnerHold.First:
                    return BaserunningReportRow.HoldFirst;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        private BaserunningReportRow GetEnumTagAttampt(Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt value)
        {
            switch (value)
            {
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt.NotAttempting:
                    return BaserunningReportRow.NotAttempting;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt.NotYetCaught:
                    return BaserunningReportRow.NotYetCaught;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt.WildOffTarget:
                    return BaserunningReportRow.WildOffTarget;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt.Relayed:
                    return BaserunningReportRow.Relayed;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt.Tagged:
                    return BaserunningReportRow.Tagged;
                case Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.TagAttempt.Missed:
                    return BaserunningReportRow.Missed;
                default:
                    throw new NotSupportedException($"BaserunningReportRow '{value}' is not supported.");
            }
        }

        /// <summary>
        /// Copies the counts for every ball-strike count bucket of one server result into one
        /// display row, then derives percentages.
        /// </summary>
        private void FillInRowBaserunningReport(BaserunningReportResult row, BaseRunningReportResult r)
        {
            // The row's own attempt count is the denominator for every percentage below.
            var pitchCount = r.Overall.SbAttempts;
            row.Overall.SBAttempts.Count = r.Overall.SbAttempts;
            row.Overall.SB.Count = r.Overall.Sb;
            row.Overall.CS.Count = r.Overall.Cs;
            row.Overall.RunnerGoing.Count = r.Overall.Rg;
            row.Overall.DefensiveIndifference.Count = r.Overall.Di;

            // The server's Ahead and Behind are swapped when the main player filter keyword is a
            // player-ahead keyword. Ahead and Behind then refer to the opposite side, so the
            // pitcher and hitter columns must read the mirrored bucket.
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

            // The 3-2 count is taken out of this two-strike bucket on the server side. That is why
            // it is a separate source field and is not derived from TwoStrikes here.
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

            // The 0-0 bucket is shown as the first-pitch column.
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

            // Every cell in the row, including the overall steal-attempt cell, is divided by that
            // row's own overall steal-attempt count. For example, 3 steals in 12 attempts gives
            // PCT(3, 12). When there are no attempts, percentages are left untouched, which avoids
            // a division by zero.
            if (pitchCount > 0)
            {
                foreach (var value in row.AllValues)
                {
                    value.Percentage = PCT(value.Count, pitchCount);
                }
            }
        }

        /// <summary>
        /// With no pitch events selected, no query is sent. The result is an empty list, so
        /// FillReportModel still builds every row, each with no counts.
        /// </summary>
        public override async Task<List<BaseRunningReportResult>> GetReportData()
        {
            if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
            {
                return await Task.FromResult(new List<BaseRunningReportResult>());
            }

            var exprs = BuildExpression();
            // Only the first expression list is sent. Its positions define the Idd values in the
            // results.
            var res = await Client.Baseball.BaseRunningReport.GenerateReport(exprs.First(), Filter.DataSourceType.ToSynergyClient()).ConfigureAwait(false);
            return res;
        }

        /// <summary>
        /// result must be a BaserunningReportResult whose PitchReportId is a BaseRunningId. column
        /// must be a BaserunningReportColumn. A mismatched object throws InvalidCastException.
        /// </summary>
        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            if (Filter == null) throw new System.ArgumentNullException(nameof(Filter));
            if (result == null) throw new System.ArgumentNullException(nameof(result));

            var panelResult = (BaserunningReportResult)result;
            var c = (BaserunningReportColumn)column;
            var baseRunning = (BaseRunningId)panelResult.PitchReportId;
            // The clip query reuses the expression at the cell's Idd position, so the clips come
            // from the same subset of games that produced the count. An Idd outside the list
            // throws ArgumentOutOfRangeException.
            var projectionExpressionValueOrder = BuildExpression().First()[(int)baseRunning.Idd];

            // The column is turned into a statistic using the same player filter keyword as the
            // report. This keeps the clips aligned with the ahead/behind mapping used when the
            // counts were filled.
            var descriptor = new BaseRunningPlaylistDescriptor((BaseRunningId)panelResult.PitchReportId, c.ToBaserunningReportStatistic(Filter.MainPlayerFilter.FilterKeyword), projectionExpressionValueOrder);

            // GetAll pages through the playlist using the skip and take values it is given. The
            // clips cover the whole cell, not only the first page.
            var events = await this.Client.GetAll(loadOptions => Client.Baseball.BaseRunningPlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), loadOptions.Skip, loadOptions.Take), null, null ).ConfigureAwait(false);
            return await DataReportBuilder.ToAssets(events).ConfigureAwait(false);
        }
    }
}
