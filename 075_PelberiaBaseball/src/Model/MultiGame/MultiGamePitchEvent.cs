/*
 * Pitch-level event that adds an entity id, its event number in the game, the fielders who touched
 * the ball, and advanced tags for the pitcher, batter and catcher. BuildEventDetails runs the
 * video and base steps first, then fills these from the same entity. Fielder players are obtained
 * via GetOrCreatePlayer on the defense team of the at bat's inning half.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
    internal abstract class MultiGamePitchEvent : MultiGameAtBatVideoEvent, IMultiGamePitchEvent
    {
        private IReadOnlyPitcherAdvancedTags _pitcherInfo;
        private IReadOnlyBatterAdvancedTags _batterInfo;
        private IReadOnlyCatcherAdvancedTags _catcherInfo;
        private readonly List<ReadOnlyFielder> _fielders = new List<ReadOnlyFielder>();

        internal MultiGamePitchEvent(MultiGameAtBat ab, int atBatEventIndex)
            : base(ab, atBatEventIndex) { }

        /// <summary>
        /// Publicly settable, but BuildEventDetails overwrites both EventNum and Id from the
        /// entity.
        /// </summary>
        public int EventNum { get; set; }

        public EntityId Id { get; set; }

        public IEnumerable<IReadOnlyFielder> Fielders => _fielders;

        public IReadOnlyPitcherAdvancedTags PitcherInfo => _pitcherInfo;

        public IReadOnlyBatterAdvancedTags BatterInfo => _batterInfo;

        public IReadOnlyCatcherAdvancedTags CatcherInfo => _catcherInfo;

        public int CompareTo(IReadOnlyPitchEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        public int CompareTo(IMultiGamePitchEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        internal override void BuildEventDetails(BatballEventEntity dbEvent)
        {
            base.BuildEventDetails(dbEvent);
            Id = ModelBuilder.BuildEntityId(dbEvent);
            EventNum = dbEvent.EventNumInGame;
            // With no touches the fielder list stays empty. Touches that are null or lack a
            // fielder are skipped, and each call appends without clearing.
            if (dbEvent.Touches != null)
            {
                _fielders.AddRange(dbEvent.Touches.Where(t => t?.Fielder != null)
                    .Select(t => new ReadOnlyFielder(AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(t.Fielder), t)));
            }
            // All three tag objects are built every time, whether or not the entity's info parts
            // are null.
            _pitcherInfo = new PitcherAdvancedTags(dbEvent.PitcherInfo);
            _batterInfo = new BatterAdvanceTags(dbEvent.BatterInfo);
            _catcherInfo = new CatcherAdvanceTags(dbEvent.CatcherInfo);
        }
    }
}
