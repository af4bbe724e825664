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
    /// <summary>
    /// Statistics row for one pitch outcome category, holding its count and its share of all
    /// pitches.
    /// </summary>
    public class PitchResultStat : StatsBase
    {
        public PitchResult PitchResult { get; set; }
        /// <summary>
        /// Setting PCT also raises a change for PCTFmt, so the formatted text follows the value.
        /// </summary>
        public double PCT { get => Get<double>(); set => Set(value, additional: [nameof(PCTFmt)]); }
        public string PCTFmt => PercentageFmt(PCT);

        /// <summary>
        /// Rebuilds the row list from the categories present in the items and keeps existing row
        /// objects for categories seen again, so their state survives a refresh. A null sequence is
        /// treated as empty, which still yields the all-pitches row.
        /// </summary>
        public static void CreateOrUpdate(IReactiveList<PitchResultStat> stats, IEnumerable<IAtBatEventEx>? items)
        {
            items ??= [];

            // Only game pitches and game-type practice sessions add categories here, and Distinct
            // leaves one row per category. Results that map to 0 have no category and get no row.
            var results = items.Where(p => p.AtBatEvent.AtBat.InningHalf.Inning.Game.AggregateRootType == Model.AggregateRootType.Game
                || p.AtBatEvent.AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Game))
                .Select(p => FromPitchResult(p.AtBatEvent.Result, p.AtBatEvent.Modifier)).Distinct().Where(result => result != 0).ToList();
            // The all-pitches row is always present and comes first in the list, even when no
            // items qualify.
            results.Insert(0, PitchResult.AllPitches);

            // Store existing Stats
            var statsArr = stats.ToArray();
            // Existing rows are copied out before clearing because the loop below looks up
            // reusable rows in that copy.
            stats.Clear();

            foreach (var result in results)
            {
                // Reuses the first old row with the same category, otherwise creates a new one.
                var newStat = statsArr.FirstOrDefault(v => v.PitchResult == result) ?? new PitchResultStat
                {
                    PitchResult = result,
                };

                // A high Order value places the all-pitches row last when rows are sorted by
                // Order.
                if (result == PitchResult.AllPitches)
                    newStat.Order = 10000;

                stats.Add(newStat);
            }
        }

        /// <summary>
        /// Maps a recorded result and modifier to a display category. Results without a category
        /// return 0, which the caller filters out.
        /// </summary>
        private static PitchResult FromPitchResult(Model.Games.PitchResult pitchResult, PitchResultModifier pitchModifier)
        {
            switch (pitchResult)
            {
                case Model.Games.PitchResult.Contact:
                case Model.Games.PitchResult.ContactFoul:
                case Model.Games.PitchResult.ContactBuntFoul:
                case Model.Games.PitchResult.ContactHomerun:
                case Model.Games.PitchResult.ContactPopupBuntFoul:
                case Model.Games.PitchResult.ContactOverfence:
                    return PitchResult.Contact;
                case Model.Games.PitchResult.Swing:
                case Model.Games.PitchResult.SwingAndMiss:
                case Model.Games.PitchResult.SwingAndMissBunt:
                    return PitchResult.SWSTR;
                case Model.Games.PitchResult.BallIntentional:
                case Model.Games.PitchResult.BallCalledHalf:
                    return PitchResult.IB;
                case Model.Games.PitchResult.Ball:
                case Model.Games.PitchResult.BallDropped:
                case Model.Games.PitchResult.BallBalk:
                    return PitchResult.BL;
                case Model.Games.PitchResult.BallPitchout:
                case Model.Games.PitchResult.BallPitchoutSteal:
                case Model.Games.PitchResult.PitchoutHittableStrike:
                case Model.Games.PitchResult.BallPitchoutHit:
                case Model.Games.PitchResult.BallPitchoutDropped:
                    return PitchResult.POS;
                // A plain Strike is split by its modifier, and an unknown modifier falls into the
                // unspecified strike category.
                case Model.Games.PitchResult.Strike:
                    switch (pitchModifier)
                    {
                        case PitchResultModifier.Swinging:
                            return PitchResult.SSTR;
                        case PitchResultModifier.Looking:
                            return PitchResult.CSTR;
                        case PitchResultModifier.Bunting:
                            return PitchResult.BSTR;
                        default:
                            return PitchResult.UNSTR;
                    }
                case Model.Games.PitchResult.CalledStrikeFull:
                case Model.Games.PitchResult.BallBall:
                    return PitchResult.UNSTR;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Tells whether an event belongs to a category, matching the grouping in FromPitchResult.
        /// Only the all-pitches category checks that the pitch comes from a game.
        /// </summary>
        private static bool MatchPitchResult(IAtBatEventEx eventEx, PitchResult bst)
        {
            var isGamePitch = eventEx.AtBatEvent.AtBat.InningHalf.Inning.Game.AggregateRootType == Model.AggregateRootType.Game ||
                       eventEx.AtBatEvent.AtBat.InningHalf.Inning.Game.IsPracticeSessionOfType(PracticeSessionType.Game);
            var pitchResult = eventEx.AtBatEvent.Result;
            var pitchModifier = eventEx.AtBatEvent.Modifier;
            switch (bst)
            {
                case PitchResult.AllPitches:
                    return isGamePitch;
                case PitchResult.Contact:
                    return pitchResult == Model.Games.PitchResult.Contact ||
                           pitchResult == Model.Games.PitchResult.ContactFoul ||
                           pitchResult == Model.Games.PitchResult.ContactBuntFoul ||
                           pitchResult == Model.Games.PitchResult.ContactHomerun ||
                           pitchResult == Model.Games.PitchResult.ContactPopupBuntFoul ||
                           pitchResult == Model.Games.PitchResult.ContactOverfence;
                case PitchResult.SWSTR:
                    return pitchResult == Model.Games.PitchResult.Swing ||
                           pitchResult == Model.Games.PitchResult.SwingAndMiss ||
                           pitchResult == Model.Games.PitchResult.SwingAndMissBunt;
                case PitchResult.IB:
                    return pitchResult == Model.Games.PitchResult.BallIntentional ||
                           pitchResult == Model.Games.PitchResult.BallCalledHalf;
                case PitchResult.BL:
                    return pitchResult == Model.Games.PitchResult.Ball ||
                           pitchResult == Model.Games.PitchResult.BallDropped ||
                           pitchResult == Model.Games.PitchResult.BallBalk;
                case PitchResult.POS:
                    return pitchResult == Model.Games.PitchResult.BallPitchout ||
                           pitchResult == Model.Games.PitchResult.BallPitchoutSteal ||
                           pitchResult == Model.Games.PitchResult.PitchoutHittableStrike ||
                           pitchResult == Model.Games.PitchResult.BallPitchoutHit ||
                           pitchResult == Model.Games.PitchResult.BallPitchoutDropped;
                // FromPitchResult never returns this category, so CreateOrUpdate never creates a
                // row for it, but a row that already has it set still matches here.
                case PitchResult.HBP:
                    return pitchResult == Model.Games.PitchResult.BallHitByPitch;
                case PitchResult.SSTR:
                    return pitchResult == Model.Games.PitchResult.Strike &&
                           pitchModifier == PitchResultModifier.Swinging;
                case PitchResult.CSTR:
                    return pitchResult == Model.Games.PitchResult.Strike &&
                           pitchModifier == PitchResultModifier.Looking;
                case PitchResult.BSTR:
                    return pitchResult == Model.Games.PitchResult.Strike &&
                           pitchModifier == PitchResultModifier.Bunting;
                case PitchResult.UNSTR:
                    // The modifier check applies to all three results. CalledStrikeFull or
                    // BallBall with a swinging, looking or bunting modifier does not count here,
                    // even though FromPitchResult maps them here regardless of modifier.
                    return pitchResult is Model.Games.PitchResult.Strike or Model.Games.PitchResult.CalledStrikeFull or Model.Games.PitchResult.BallBall
                           && pitchModifier is not (PitchResultModifier.Swinging or PitchResultModifier.Looking or PitchResultModifier.Bunting);
                default:
                    return false;
            }
        }

        /// <summary>
        /// An event counts for this row only when the base filter passes, it is a pitch, and its
        /// result matches the row's category.
        /// </summary>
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
                Table = DistributionTable.ByPitchResult,
                PitchResult = PitchResult,
            };

            // The count includes every matching pitch, not just the last pitch of each at-bat.
            var total = ToPitches(items, reportLastPitchInAtBat: false);
            int count = total.Count();
            Count = count;
            // The share is taken against all pitches in the items, so with 12 matching out of 80
            // pitches the ratio is 12/80 = 0.15.
            int countTotal = items.PitchesOnly().Count();
            PCT = BoxScore.PCT(count, countTotal);
        }

        public override Tuple<string, string?> ToLoggingString() => new ("Pitch Result Table", PitchResult.ToString());
    }
}
