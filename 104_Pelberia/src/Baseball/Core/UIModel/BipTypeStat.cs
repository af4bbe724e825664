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

        public double PCT { get => Get<double>(); set => Set(value, additional: [nameof(PCTFmt)]); }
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
            results.Insert(0, BipType.AllBallsInPlay);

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
                if (result == BipType.AllBallsInPlay)
                    newStat.Order = 10000;

                stats.Add(newStat);
            }
        }

        /// <summary>
        /// Weak lines, squibbers and line choppers count as ground balls, not line drives.
        /// </summary>
        private static BipType FromHitTrajectory(HitTrajectory hitTrajectory)
        {
            switch (hitTrajectory)
            {
                case HitTrajectory.Grounder:
                case HitTrajectory.GrounderWeak:
                case HitTrajectory.GrounderHard:
                case HitTrajectory.LineChopper:
                case HitTrajectory.LineWeak:
                case HitTrajectory.LineSquibbers:
                    return BipType.GB;
                case HitTrajectory.Pop:
                    return BipType.PU;
                case HitTrajectory.FlyShallow:
                    return BipType.LF;
                case HitTrajectory.FlyDeep:
                    return BipType.FB;
                case HitTrajectory.FlyInfield:
                    return BipType.IFP;
                case HitTrajectory.Line:
                    return BipType.LD;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Holds this row's denominator, rebuilt on every UpdateState.
        /// </summary>
        private readonly List<IMultiGameAtBatEvent> _totalInGroup = new();

        private static bool MatchBipType(HitTrajectory bipType, BipType bst)
        {
            switch (bst)
            {
                // Lists the same trajectories that FromHitTrajectory maps, so any trajectory with
                // a category counts toward the total.
                case BipType.AllBallsInPlay:
                    switch (bipType)
                    {
                        case HitTrajectory.Grounder:
                        case HitTrajectory.GrounderWeak:
                        case HitTrajectory.GrounderHard:
                        case HitTrajectory.Line:
                        case HitTrajectory.LineWeak:
                        case HitTrajectory.LineSquibbers:
                        case HitTrajectory.LineChopper:
                        case HitTrajectory.Pop:
                        case HitTrajectory.FlyShallow:
                        case HitTrajectory.FlyDeep:
                        case HitTrajectory.FlyInfield:
                            return true;
                        default:
                            return false;
                    }
                case BipType.GB:
                    switch (bipType)
                    {
                        case HitTrajectory.Grounder:
                        case HitTrajectory.GrounderWeak:
                        case HitTrajectory.GrounderHard:
                        case HitTrajectory.LineChopper:
                        case HitTrajectory.LineWeak:
                        case HitTrajectory.LineSquibbers:
                            return true;
                        default:
                            return false;
                    }
                case BipType.LD:
                    return bipType == HitTrajectory.Line;
                case BipType.PU:
                    return bipType == HitTrajectory.Pop;
                case BipType.LF:
                    return bipType == HitTrajectory.FlyShallow;
                case BipType.FB:
                    return bipType == HitTrajectory.FlyDeep;
                case BipType.IFP:
                    return bipType == HitTrajectory.FlyInfield;
                default:
                    return false;
            }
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
                    && MatchBipType(pitch.AtBatEvent.AtBat.HitTrajectory, BipType.AllBallsInPlay)
                    && pitch.AtBatEvent.IsLastPitchInAtBat)
                .Select(p => p.AtBatEvent));
            
            Table = new BasicStatsTableAndRows
            {
                Table = DistributionTable.ByBipType,
                BipType = BipType,
            };

            var total = ToPitches(items, reportLastPitchInAtBat: false);
            int count = total.Count();
            Count = count;
            int countTotal = _totalInGroup.Count();
            // With 9 ground balls out of 30 balls in play, PCT is 9/30 = 0.3.
            PCT = BoxScore.PCT(count, countTotal);
        }

        public override Tuple<string, string?> ToLoggingString() => new ("BIP Type Table", BipType.ToString());
    }
}
