/*
 * Defines two at-bat event kinds. A video replay carries no pitch, cannot hold replays of its own,
 * and can be moved with its assets to another at bat. Runner-left-early is a pitch event built
 * from the pitcher's and batter's shifts.
 */
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Replay : AtBatVideoEventBase
    {
        internal Replay(AtBat atBat, int atBatEventIndex) :
            base(atBat, atBatEventIndex)
        { }

        public override AtBatEventType AtBatEventType => AtBatEventType.Replay;

        [System.Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.")]
        public override bool IsPitchEvent => false;

        public override bool SupportsUntilNextEventVideo => false;

        /// <summary>
        /// A replay cannot contain replays, so this is always empty.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Replay> Replays => System.Linq.Enumerable.Empty<Replay>();

        /// <summary>
        /// True when at least one earlier event in the same at bat is not itself a replay. It is
        /// false if there are no earlier events or if all of them are replays.
        /// </summary>
        public bool AnyPreviousNonReplayEventInAtBat => PreviousEventsInAtBat.Any(e => e.AtBatEventType != AtBatEventType.Replay);

        /// <summary>
        /// The event is already a replay, so replacing it with one returns this instance unchanged.
        /// </summary>
        public override Replay ReplaceWithReplay() => this;

        public override string ShortAbbreviation => "R";

        [System.Obsolete("Remove when making Replay a separate event in database.")]
        public static bool IsSeparateEvent => typeof(IDatabaseIdEvent).IsAssignableFrom(typeof(Replay));

        /// <summary>
        /// The new replay is created first so the assets have an event to move to. The result is
        /// the new event, not this one.
        /// </summary>
        public Replay MoveTo(AtBat newParent)
        {
            // Add a new replay to the new at bat.
            Replay result = newParent.AddReplay();

            // Move assets to the new replay.
            Assets.MoveAssetsToAnotherEvent(result);

            return result;
        }
    }

    public sealed class RunnerLeftEarly : PitchEventBase
    {
        internal RunnerLeftEarly(
            AtBat atBat,
            int atBatEventIndex,
            int pitchEventIndex,
            IGamePlayerShift pitcherShift,
            IGamePlayerShift batterShift) :
            base(atBat, atBatEventIndex, pitchEventIndex, pitcherShift, batterShift)
        { }

        public override AtBatEventType AtBatEventType => AtBatEventType.RunnerLeftEarly;
        public override PitchEventType PitchEventType => PitchEventType.RunnerLeftEarly;

        /// <summary>
        /// The event already has this type, so it returns itself rather than building a
        /// replacement.
        /// </summary>
        public override RunnerLeftEarly ReplaceWithRunnerLeftEarly() => this;

        public override string ShortAbbreviation => "RLE";
    }
}
