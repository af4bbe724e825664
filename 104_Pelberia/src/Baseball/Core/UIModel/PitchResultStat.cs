/*
 * Builds and refreshes the rows of a pitch-result distribution table: one row per result category
 * found in the events, plus an overall row. CreateOrUpdate rebuilds the reactive list and reuses
 * existing row objects whose category still appears. FromPitchResult maps a game pitch result and
 * its modifier to a table category. Each row filters events through Where. UpdateState then sets
 * Count from ToPitches and sets PCT as that count over the count of pitches that PitchesOnly keeps
 * from the same items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using static Pelberia.Baseball.UIModel.PitchStats;
using Pelberia.Baseball.UIModel.UIModel;
using Pelberia.Baseball.Model;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using PitchResult = Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult;

namespace Pelberia.Baseball.Core.UIModel
{
    public class PitchResultStat : StatsBase
    {
        public PitchResult PitchResult { get; set; }
        public double PCT { get => Get<double>(); set => Set(value, nameof(PCT), nameof(PCTFmt)); }
        public string PCTFmt => PercentageFmt(PCT);

        public static void CreateOrUpdate(IReactiveList<PitchResultStat> stats, IEnumerable<IAtBatEventEx>? items)
        {
            items ??= [];

            // Categories come only from events in real games or sim-game practice sessions.
            // Distinct runs before the zero filter, so each category appears once, and results
            // that have no category are dropped.
            var results = items.Where(p => p.AtBatEvent.AtBat.InningHalf.Inning.Game.AggregateRootType == Model.AggregateRootType.Game
                || p.AtBatEvent.AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.SimGame))
                .Select(p => FromPitchResult(p.AtBatEvent.Result, p.AtBatEvent.Modifier)).Distinct().Where(result => result != 0).ToList();
            // The overall row is always first in the list, even when no events produced a
            // category.
            results.Insert(0, PitchResult.Overall);

            // Store existing Stats
            var statsArr = stats.ToArray();
            // The list is emptied before it is refilled, so any old row whose category no longer
            // appears in the events is dropped.
            stats.Clear();

            foreach (var result in results)
            {
                // A row whose category is still present keeps its existing object, and with it any
                // state already set on it; only new categories get fresh rows.
                var newStat = statsArr.FirstOrDefault(v => v.PitchResult == result) ?? new PitchResultStat
                {
                    PitchResult = result,
                };

                if (result == PitchResult.Overall)
                    newStat.Order = 10000;

                stats.Add(newStat);
            }
        }

        private static PitchResult FromPitchResult(Model.Games.PitchResult pitchResult, PitchResultModifier pitchModifier)
        {
            // The modifier is checked before the result. For example, a Ball event with the
            // AutomaticStrike modifier becomes AutoStrike, not Ball.
            switch (pitchModifier)
            {
                case PitchResultModifier.IllegalPitch:
                    return PitchResult.IllegalPitch;
                case PitchResultModifier.AutomaticBall:
                    return PitchResult.AutoBall;
                case PitchResultModifier.AutomaticStrike:
                    return PitchResult.AutoStrike;
            }

            switch (pitchResult)
            {
                case Model.Games.PitchResult.AutomaticBall:
                    return PitchResult.AutoBall;
                case Model.Games.PitchResult.Ball:
                case Model.Games.PitchResult.BallInDirt:
                case Model.Games.PitchResult.IntentionalBall:
                case Model.Games.PitchResult.Pitchout:
                    return PitchResult.Ball;
                case Model.Games.PitchResult.FoulBall:
                case Model.Games.PitchResult.FoulBallOnPitchout:
                case Model.Games.PitchResult.FoulBunt:
                case Model.Games.PitchResult.FoulTip:
                case Model.Games.PitchResult.FoulTipOnBunt:
                    return PitchResult.Foul;
                case Model.Games.PitchResult.HitIntoPlay:
                case Model.Games.PitchResult.HitIntoPlayOnPitchout:
                    return PitchResult.Bip;
                case Model.Games.PitchResult.CalledStrike:
                case Model.Games.PitchResult.CalledThirdStrike:
                    return PitchResult.StrikeTaken;
                case Model.Games.PitchResult.SwingingStrike:
                case Model.Games.PitchResult.SwingingPitchout:
                case Model.Games.PitchResult.MissedBunt:
                    return PitchResult.StrikeSwinging;
                // A strike recorded without its kind falls into the unspecified category.
                case Model.Games.PitchResult.Strike:
                    return PitchResult.Unknown;
                // Any result not listed above maps to 0, which CreateOrUpdate drops and
                // MatchPitchResult never matches.
                default:
                    return 0;
            }
        }

        private static bool MatchPitchResult(IAtBatEventEx eventEx, PitchResult bst)
        {
            // The overall row accepts every pitch from a game or sim game, including those whose
            // result maps to 0.
            if (bst == PitchResult.Overall)
                return eventEx.AtBatEvent.AtBat.InningHalf.Inning.Game.AggregateRootType == Model.AggregateRootType.Game ||
                       eventEx.AtBatEvent.AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.SimGame);

            // The bst != 0 guard keeps unmapped results from matching a row whose category is 0.
            return bst != 0 && FromPitchResult(eventEx.AtBatEvent.Result, eventEx.AtBatEvent.Modifier) == bst;
        }

        public override bool Where(IAtBatEventEx atBatEvent)
        {
            return base.Where(atBatEvent) &&
                            atBatEvent.IsPitchPitch() &&
                            MatchPitchResult(atBatEvent, PitchResult);
        }

        public override void UpdateState(IEnumerable<IAtBatEventEx> items)
        {
            base.UpdateState(items);

            Table = new BasicStatsTableAndRows
            {
                Table = DistributionTable.PitchResult,
                PitchResult = PitchResult,
            };

            var total = ToPitches(items, false);
            int count = total.Count();
            Count = count;
            // The denominator is all pitches in items rather than only those matching this row, so
            // PCT is this row's share of the total.
            int countTotal = items.PitchesOnly().Count();
            PCT = BoxScore.PCT(count, countTotal);
        }

        public override Tuple<string, string?> ToLoggingString() => new ("Pitch Result Table", PitchResult.ToString());
    }
}
