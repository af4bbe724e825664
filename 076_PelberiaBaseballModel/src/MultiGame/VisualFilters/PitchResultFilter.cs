/*
 * Sorts each at-bat event into a pitch-result facet and offers a fixed list of facets to pick
 * from. The constructor gives Init a selector that reads the event's type, result and modifier,
 * and climbs through the at-bat, inning half, inning and game to reach the session type, then
 * hands all four to MapPitchResult. BuildDistinctValues ignores the loaded events, so the same
 * facets show every time. SaveState and Load move the current selection into and out of the
 * PitchResults slot of a shared selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    public sealed class PitchResultFilter : VisualFilterBase<IAtBatEventWrapper, PitchResultFilterOption>
    {
        internal PitchResultFilter() => this.Init(
            pw => MapPitchResult(pw.AtBatEvent.AtBatEventType, pw.AtBatEvent.Result, pw.AtBatEvent.Modifier,
                pw.AtBatEvent.AtBat.InningHalf.Inning.Game.SessionType));

        /// <summary>
        /// Checks run in a set order and the first match wins: session type, then event type, then
        /// the result predicates, then the modifier. So if a result passed two predicates, only the
        /// earlier one would count. Example: a pitch whose result passes IsOther with modifier
        /// IllegalPitch maps to IllegalPitch; with any modifier not listed it maps to Other.
        /// </summary>
        internal static PitchResultFilterOption MapPitchResult(AtBatEventType atBatEventType, PitchResult pitchResult,
            PitchResultModifier pitchModifier,
            Practice.PracticeSessionType sessionType)
        {
            // Bullpen planning sessions never contribute a result, so their
            // pitches fall into None and match no offered facet.
            if (sessionType == Practice.PracticeSessionType.BullpenPlanning)
                return PitchResultFilterOption.None;
            // Non-pitch events share the None bucket with bullpen-planning pitches.
            if (atBatEventType != AtBatEventType.Pitch) return PitchResultFilterOption.None;

            if (pitchResult.IsBall())
                return PitchResultFilterOption.Ball;
            if (pitchResult.IsStrikeTaken())
                return PitchResultFilterOption.StrikeTaken;
            if (pitchResult.IsStrikeSwing())
                return PitchResultFilterOption.StrikeSwing;
            if (pitchResult.IsFoul())
                return PitchResultFilterOption.Foul;
            if (pitchResult.IsHit())
                return PitchResultFilterOption.BallInPlay;
            if (pitchResult.IsOther())
            {
                switch (pitchModifier)
                {
                    case PitchResultModifier.AutomaticBall:
                        return PitchResultFilterOption.AutoBall;
                    case PitchResultModifier.AutomaticStrike:
                        return PitchResultFilterOption.AutoStrike;
                    case PitchResultModifier.IllegalPitch:
                        return PitchResultFilterOption.IllegalPitch;
                    default:
                        return PitchResultFilterOption.Other;
                }
            }

            // A pitch result that passes none of the predicates also lands in None, which is never
            // offered as a facet.
            return PitchResultFilterOption.None;
        }


        /// <summary>
        /// Every enum value except the three listed here, whatever the items hold. Any new enum
        /// member therefore shows up as a facet on its own.
        /// </summary>
        protected override IEnumerable<PitchResultFilterOption> BuildDistinctValues(
            IEnumerable<IAtBatEventWrapper> items)
        {
            return Enum.GetValues(typeof(PitchResultFilterOption)).Cast<PitchResultFilterOption>()
                .Except(
                [
                    PitchResultFilterOption.None,
                    PitchResultFilterOption.AllStrikes,
                    PitchResultFilterOption.AllSwings
                ]);
        }

        public override void SaveState(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            state.PitchResults = Selected.ToArray();
        }

        public override void Load(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            SetSelection(state.PitchResults);
        }
    }
}
