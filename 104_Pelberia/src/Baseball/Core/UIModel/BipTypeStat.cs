using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using static Pelberia.Baseball.UIModel.PitchStats;
using Pelberia.Baseball.UIModel.UIModel;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel
{
    /// <summary>
    /// Statistics row for one ball-in-play trajectory category, holding its count and its share of
    /// all balls in play.
    /// </summary>
    public class BipTypeStat : StatsBase
    {
        public BipType BipType { get; set; }

        public double PCT { get => Get<double>(); set => Set(value, nameof(PCT), nameof(PCTFmt)); }
        public string PCTFmt => PercentageFmt(PCT);

        /// <summary>
        /// Rebuilds rows the same way as the pitch-result rows: existing rows are reused by
        /// category, a null sequence counts as empty, and the all-balls-in-play row is always
        /// added.
        /// </summary>
        public static void CreateOrUpdate(IReactiveList<BipTypeStat> stats, IEnumerable<IAtBatEventEx>? items)
        {
            items ??= [];

            // Only the last pitch of an at-bat holds the ball in play, so earlier pitches add no
            // category, and trajectories without a category are skipped.
            var results = items.Where(p => FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory) != 0 && p.AtBatEvent.IsLastPitchInAtBat)
                .Select(p => FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory)).Distinct().ToList();
            results.Insert(0, BipType.Overall);

            // Store existing Stats
            var statsArr = stats.ToArray();
            stats.Clear();

            foreach (var result in results)
            {
                var newStat = statsArr.FirstOrDefault(v => v.BipType == result) ?? new BipTypeStat
                {
                    BipType = result,
                };

                // A high Order value places the all-balls-in-play row last when rows are sorted by
                // Order.
                if (result == BipType.Overall)
                    newStat.Order = 10000;

                stats.Add(newStat);
            }
        }

        /// <summary>
        /// The ball-in-play types carry the numbers of the matching hit trajectories; bunts and
        /// trajectories without a type give 0.
        /// </summary>
        private static BipType FromHitTrajectory(HitTrajectory hitTrajectory)
        {
            return hitTrajectory is >= HitTrajectory.FlyBall and <= HitTrajectory.Flare ? (BipType)(int)hitTrajectory : 0;
        }

        /// <summary>
        /// Holds this row's denominator, rebuilt on every UpdateState.
        /// </summary>
        private readonly List<IMultiGameAtBatEvent> _totalInGroup = new();

        private static bool MatchBipType(HitTrajectory bipType, BipType bst)
        {
            // The all-balls-in-play row takes every trajectory that has a type, so any trajectory
            // with a category counts toward the total.
            var type = FromHitTrajectory(bipType);
            return type != 0 && (bst == BipType.Overall || type == bst);
        }

        /// <summary>
        /// A ball in play is counted once, on the last pitch of its at-bat.
        /// </summary>
        public override bool Where(IAtBatEventEx atBatEvent)
        {
            return base.Where(atBatEvent) &&
                   atBatEvent.IsPitchPitch() &&
                   MatchBipType(atBatEvent.AtBatEvent.AtBat.HitTrajectory, BipType) &&
                   atBatEvent.AtBatEvent.IsLastPitchInAtBat;
        }

        public override void UpdateState(IEnumerable<IAtBatEventEx> items)
        {
            base.UpdateState(items);

            // Because Pitch Results by Bip Type can exist as pitches, we have to
            // iterate through all of the items and include only the ones that 
            // fall into the AllBallsInPlay group and are also the last ones in the AtBat
            _totalInGroup.Clear();
            // This uses the base filter only, with no category match of its own, so every row
            // shares the same denominator of all balls in play.
            _totalInGroup.AddRange(items
                .Where(pitch =>
                    base.Where(pitch)
                    && MatchBipType(pitch.AtBatEvent.AtBat.HitTrajectory, BipType.Overall)
                    && pitch.AtBatEvent.IsLastPitchInAtBat)
                .Select(p => p.AtBatEvent));
            
            Table = new BasicStatsTableAndRows
            {
                Table = DistributionTable.BipType,
                BipType = BipType,
            };

            var total = ToPitches(items, false);
            int count = total.Count();
            Count = count;
            int countTotal = _totalInGroup.Count();
            // With 9 ground balls out of 30 balls in play, PCT is 9/30 = 0.3.
            PCT = BoxScore.PCT(count, countTotal);
        }

        public override Tuple<string, string?> ToLoggingString() => new ("BIP Type Table", BipType.ToString());
    }
}
