/*
 * Holds one event within an at bat, with its state filled in from a stored event entity. The
 * constructor records the owning at bat and the event's index, and creates empty start and end
 * runner sets bound to this event. BuildEventDetails then sets the pitcher, batter and catcher
 * shifts, the count, the score and both runner sets from the entity. Derived classes override it
 * and call this version first. AddBaseRunning appends base-running records afterwards, and both
 * CompareTo overloads hand ordering to the shared AtBatEventBase comparer.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
    internal abstract class MultiGameAtBatEvent : IMultiGameAtBatEvent
    {
        /// <summary>
        /// Two separate sets bound to this event: the start set is filled from
        /// RunnerConfigurationStart and the end set from RunnerConfigurationEnd.
        /// </summary>
        private readonly ReadOnlyRunnersOnBases _startRunnersOnBase;
        private readonly ReadOnlyRunnersOnBases _endRunnersOnBase;

        public abstract AtBatEventType AtBatEventType { get; }

        internal MultiGameAtBatEvent(MultiGameAtBat ab, int atBatEventIndex)
        {
            AtBat = ab;
            AtBatEventIndex = atBatEventIndex;
            _startRunnersOnBase = new ReadOnlyRunnersOnBases(this);
            _endRunnersOnBase = new ReadOnlyRunnersOnBases(this);
        }

        public bool IsAutomaticallyCreated { get; set; }

        internal MultiGameAtBat AtBat { get; }

        IReadOnlyAtBat IReadOnlyAtBatEvent.AtBat => AtBat;

        public int AtBatEventIndex { get; }

        /// <summary>
        /// These shift, score and count properties have private setters and are assigned only in
        /// BuildEventDetails, so they stay null until it runs.
        /// </summary>
        public IReadOnlyGamePlayerShift PitcherShift { get; private set; }

        public IReadOnlyGamePlayerShift BatterShift { get; private set; }

        public IReadOnlyGamePlayerShift CatcherShift { get; private set; }

        public IReadOnlyScore ScoreBefore { get; private set; }

        /// <summary>
        /// Unlike its neighbours, this has an internal setter and is not assigned in
        /// BuildEventDetails.
        /// </summary>
        public int OutsCountBefore { get; internal set; }

        public IReadOnlyAtBatCount CountBefore { get; private set; }

        public IReadOnlyRunnersOnBases StartRunnersOnBase => _startRunnersOnBase;

        IReadOnlyRunnersOnBases IReadOnlyAtBatEvent.EndRunnersOnBase => _endRunnersOnBase;

        private readonly List<ReadOnlyBaseRunning> _baseRunnings = new List<ReadOnlyBaseRunning>();
        IReadOnlyCollection<IReadOnlyBaseRunning> IReadOnlyAtBatEvent.BaseRunnings => _baseRunnings;

        IMultiGameAtBat IMultiGameAtBatEvent.AtBat => AtBat;

        /// <summary>
        /// Both overloads use the same comparer, so an event sorts the same way under either
        /// interface.
        /// </summary>
        public int CompareTo(IReadOnlyAtBatEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        public int CompareTo(IMultiGameAtBatEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        internal virtual void BuildEventDetails(BatballEventEntity dbEvent)
        {
            string pitcherAbbr = FieldPosition.Pitcher.GetAbbreviation();
            // Prefers the defense lineup's pitcher. Otherwise it takes the first non-null event
            // lineup entry whose Position is Pitcher, whose position reference has this fixed id,
            // or whose reference abbreviation equals the pitcher abbreviation. If nothing matches,
            // null goes to Create.
            LineupEntry pitcherLineup = dbEvent.Defense.Lineup.Pitcher ?? dbEvent.EventLineup.Where(e => e != null)
                .FirstOrDefault(e => e.Position == Position.Pitcher
                                     || e.PositionRef?.Id == "573d688d080cc2cbe8aecbb7"
                                     || e.PositionRef?.Abbr == pitcherAbbr);
            PitcherShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.DefenseTeam, pitcherLineup);
            BatterShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.OffenseTeam, dbEvent.Batter);
            string catcherAbbr = FieldPosition.Catcher.GetAbbreviation();
            // Same fallback as for the pitcher, using the catcher position, its own fixed
            // reference id and the catcher abbreviation.
            LineupEntry catcherLineup = dbEvent.Defense.Lineup.Catcher ?? dbEvent.EventLineup.Where(e => e != null)
                .FirstOrDefault(e => e.Position == Position.Catcher
                                     || e.PositionRef?.Id == "573d688d080cc2cbe8aecbb6"
                                     || e.PositionRef?.Abbr == catcherAbbr);
            CatcherShift = ReadOnlyGamePlayerShift.Create(AtBat.InningHalf.DefenseTeam, catcherLineup);
            // With no count on the entity, CountBefore stays null, while ScoreBefore is always
            // built.
            if (dbEvent.Count != null)
            {
                CountBefore = new ReadOnlyAtBatCount(dbEvent.Count.Balls, dbEvent.Count.Strikes);
            }
            ScoreBefore = new ReadOnlyScore(dbEvent.AwayTeamScore, dbEvent.HomeTeamScore);
            // dbEvent.Runners, like dbEvent.Defense.Lineup above, is dereferenced without a check,
            // so it must be present.
            _startRunnersOnBase.BuildRunners(dbEvent.Runners.RunnerConfigurationStart);
            _endRunnersOnBase.BuildRunners(dbEvent.Runners.RunnerConfigurationEnd);
        }

        /// <summary>
        /// Appends in call order, with no check for duplicates; callers see the list only through
        /// the read-only BaseRunnings view.
        /// </summary>
        internal void AddBaseRunning(int startBase, int endBase, BaseRunningType result,
                                     IReadOnlyGamePlayer runner)
        {
            _baseRunnings.Add(new ReadOnlyBaseRunning(startBase, endBase, result, runner));
        }
    }
}
