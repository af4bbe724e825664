/*
 * Drives the rows of the non-BIP result table: one row per category such as walk, strikeout or
 * hit-by-pitch, plus an Overall row. CreateOrUpdate rebuilds the row list from the categories
 * present in the items and reuses existing row objects by category. Each row's UpdateState then
 * sets Count from ToPitches, and sets PCT against the number of final pitches of categorised
 * at-bats that pass the base filter. Where narrows the base filter to the final pitch of each
 * at-bat in this row's category.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using Pelberia.Baseball.UIModel.UIModel;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Model.Base;
using Splat;
using System.Reactive.Linq;
using Pelberia.Common;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.UIModel.HeatMap;
using static Pelberia.Baseball.UIModel.PitchStats;
using System.Reactive;
using Avalonia;
using Avalonia.Media;

namespace Pelberia.Baseball.Core.UIModel
{
    public class NonBipResultStat : StatsBase
    {
        public static void CreateOrUpdate(IReactiveList<NonBipResultStat> stats, IEnumerable<IAtBatEventEx> items)
        {
            // A null sequence is treated as empty, which leaves only the Overall row.
            items = items ?? Array.Empty<IAtBatEventEx>();
            // Each category found among the at-bat results appears once; results that map to None
            // are dropped.
            var nonBipResult = items
                .Where(p => FromBipResult(p.AtBatEvent.AtBat.Result) != BasicStatsReportRows.NonBipResult.None)
                .Select(p => FromBipResult(p.AtBatEvent.AtBat.Result))
                .Distinct()
                .ToList();

            var nonBipResults = nonBipResult.ToList();
            // Overall is always inserted first, even when no other category is present.
            nonBipResults.Insert(0, BasicStatsReportRows.NonBipResult.Overall);
            // The old rows are copied before Clear, so a row whose category is still present is
            // reused with its state, and rows for categories that are gone are dropped.
            var statsArray = stats.ToArray();
            stats.Clear();
            foreach (var bst in nonBipResults)
            {
                var item = statsArray.FirstOrDefault(v => v.NonBipResult == bst) ?? new NonBipResultStat()
                {
                    NonBipResult = bst
                };

                if (bst == BasicStatsReportRows.NonBipResult.Overall) {
                    // Only the Overall row gets an explicit Order; reused rows keep theirs and new
                    // rows keep the default.
                    item.Order = 10000;
                }

                stats.Add(item);
            }
        }

        /// <summary>
        /// Maps an at-bat result to its row category; the rows carry the numbers of the matching
        /// at-bat results, a strikeout that reached base counts as a strikeout, and anything
        /// unlisted maps to None, so it gets no row of its own.
        /// </summary>
        private static BasicStatsReportRows.NonBipResult FromBipResult(AtBatResult atBatResult)
        {
            switch (atBatResult)
            {
                case AtBatResult.BatterInterference:
                case AtBatResult.CatcherInterference:
                case AtBatResult.FanInterference:
                case AtBatResult.Strikeout:
                case AtBatResult.StrikeoutDoublePlay:
                case AtBatResult.Walk:
                case AtBatResult.IntentionalWalk:
                case AtBatResult.HitByPitch:
                case AtBatResult.BatterOutOfBox:
                    return (BasicStatsReportRows.NonBipResult)(int)atBatResult;
                case AtBatResult.StrikeoutSafeWildPitch:
                case AtBatResult.StrikeoutSafePassedBall:
                    return BasicStatsReportRows.NonBipResult.Strikeout;
            }
            return BasicStatsReportRows.NonBipResult.None;
        }

        /// <summary>
        /// Decides whether an at-bat result belongs to a row category; None and unknown categories
        /// match nothing. Overall covers every other row, so the shares share one total.
        /// </summary>
        private static bool MatchNonBipResult(AtBatResult bipResult, BasicStatsReportRows.NonBipResult bst)
        {
            var result = FromBipResult(bipResult);
            // An Interference row groups all three interference results, because FromBipResult
            // maps each of them to its own category and never to Interference itself.
            return bst switch
            {
                BasicStatsReportRows.NonBipResult.None => false,
                BasicStatsReportRows.NonBipResult.Overall => result != BasicStatsReportRows.NonBipResult.None,
                BasicStatsReportRows.NonBipResult.Interference => result is BasicStatsReportRows.NonBipResult.BatterInterference
                    or BasicStatsReportRows.NonBipResult.CatcherInterference or BasicStatsReportRows.NonBipResult.FanInterference,
                _ => result == bst
            };
        }

        public override bool Where(IAtBatEventEx atBatEvent)
        {
            // Combines the base filter with a pitch check, this row's category and the final pitch
            // of the at-bat, so each at-bat is represented by a single pitch.
            return base.Where(atBatEvent) &&
                   atBatEvent.IsPitchPitch() &&
                   MatchNonBipResult(atBatEvent.AtBatEvent.AtBat.Result, NonBipResult) &&
                   atBatEvent.AtBatEvent.IsLastPitchInAtBat;
        }

        public NonBipResultStat() : base()
        {
        }

        /// <summary>
        /// Holds the denominator for PCT and is rebuilt on each UpdateState.
        /// </summary>
        private readonly List<IMultiGameAtBatEvent> _totalInGroup = new List<IMultiGameAtBatEvent>();

        public override void UpdateState(IEnumerable<IAtBatEventEx> items)
        {
            base.UpdateState(items);
            
            _totalInGroup.Clear();
            // Uses base.Where with the Overall category instead of this row's Where, so the total
            // covers every categorised at-bat and is the same for all rows.
            _totalInGroup.AddRange(
                items.Where(pitch => base.Where(pitch) &&
                                     MatchNonBipResult(pitch.AtBatEvent.AtBat.Result, BasicStatsReportRows.NonBipResult.Overall) &&
                                     pitch.AtBatEvent.IsLastPitchInAtBat).Select(p => p.AtBatEvent));
            var pitches = ToPitches(items, false);

            // A new key is built on each update, naming the non-BIP result table and this row's
            // category.
            Table = new BasicStatsTableAndRows()
            {
                Table = DistributionTable.NonBipResult,
                NonBipResult = NonBipResult,
            };
            Count = pitches.Count();
            // PCT compares this row's count with the group total; for example, 12 walks against 40
            // categorised at-bats.
            PCT = BoxScore.PCT(Count, _totalInGroup.Count());
        }

        public BasicStatsReportRows.NonBipResult NonBipResult { get; set; }

        public double PCT
        {
            get => Get<double>();
            // Setting PCT also raises a change for PCTFmt, whose text is derived from PCT on each
            // read.
            set => Set(value, nameof(PCT), nameof(PCTFmt));
        }
        
        public string PCTFmt => PercentageFmt(PCT);

        public override Tuple<string, string> ToLoggingString()
        {
            // Labels log entries with the table name and this row's category.
            return new Tuple<string, string>("Non-BIP Result Table", NonBipResult.ToString());
        }
    }
}
