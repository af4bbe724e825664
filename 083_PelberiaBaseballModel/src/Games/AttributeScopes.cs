/*
 * Decides how far a change to one at-bat event's attribute spreads to other events. Each scope is
 * a shared singleton that lists candidate events through GetNextPitchEventsInScope and may stop
 * early through TakeWhile. SetAttributeValue in the base class combines the two: it writes the
 * edited event, then walks the candidates in order. Where wraps any scope in a filter that keeps
 * only matching events, and the ForPitcher, ForBatter and ForDefenceTeam helpers build such
 * filters.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    public static class AttributeScopes
    {
        /// <summary>
        /// Narrows a scope to events thrown by the given pitcher, compared by reference to the
        /// event's pitcher shift player. The filter applies only to the following events, never to
        /// the edited event, which SetAttributeValue writes directly.
        /// </summary>
        internal static IAttributeScope ForPitcher(this IAttributeScope scope, GamePlayer pitcher)
        {
            // A null scope falls back to EventOnly; that scope yields no further events, so the
            // filter then has nothing to act on.
            scope ??= EventOnly;
            return scope.Where<IAtBatEvent>(p => p.PitcherShift.GamePlayer == pitcher);
        }

        /// <summary>
        /// Same as ForPitcher but matches on the batter; the null-conditional makes an event with
        /// no batter shift match only a null batter.
        /// </summary>
        internal static IAttributeScope ForBatter(this IAttributeScope scope, GamePlayer batter)
        {
            scope ??= EventOnly;
            return scope.Where<IAtBatEvent>(p => p.BatterShift?.GamePlayer == batter);
        }

        /// <summary>
        /// Keeps events whose half-inning is fielded by the given team.
        /// </summary>
        internal static IAttributeScope ForDefenceTeam(this IAttributeScope scope, GameTeam team)
        {
            scope ??= EventOnly;
            return scope.Where<IAtBatEvent>(p => p.AtBat.InningHalf.DefenseTeam == team);
        }

        /// <summary>
        /// Each property holds one instance for the program's lifetime; since equality is by
        /// reference, callers can compare a scope against these properties directly.
        /// </summary>
        public static IAttributeScope EventOnly { get; } = new EventScope();

        public static IAttributeScope AtBat { get; } = new AtBatScope();

        public static IAttributeScope NextInAtBat { get; } = new NextInAtBatScope();

        public static IAttributeScope InningHalf { get; } = new InningHalfScope();

        public static IAttributeScope NextInInningHalf { get; } = new NextInInningHalfScope();

        public static IAttributeScope Game { get; } = new GameScope();

        public static IAttributeScope NextInGame { get; } = new NextInGameScope();

        public static IAttributeScope UntilValue { get; } = new UntilValueScope();

        public static IAttributeScope UntilAnother { get; } = new UntilAnotherScope();

        /// <summary>
        /// Backed by WindupRunnersScope, which follows events pitched from the windup with runners
        /// on base.
        /// </summary>
        public static IAttributeScope WindupNoRunners { get; } = new WindupRunnersScope();

        public static IAttributeScope StretchedRunners { get; } = new StretchedNoRunnersScope();

        public static IAttributeScope BasedOnRunners { get; } = new BasedOnRunnersScope();

        /// <summary>
        /// Subclasses supply the candidate events; SetAttributeValue and Where are shared by every
        /// scope.
        /// </summary>
        private abstract class AttributeScopeBase : IAttributeScope, System.IEquatable<IAttributeScope>
        {
            /// <summary>
            /// The returned order matters, because SetAttributeValue stops at the first candidate
            /// for which TakeWhile returns false.
            /// </summary>
            internal abstract IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
                where TPitchEvent : IAtBatEvent;

            /// <summary>
            /// Default accepts every candidate, so the whole scope gets the value.
            /// </summary>
            internal virtual bool TakeWhile<TPitchEvent, TValue>(TValue oldValue, IAtBatEvent pitchEvent, System.Func<IAtBatEvent, TValue> selector)
                where TPitchEvent : IAtBatEvent
            {
                return true;
            }

            /// <summary>
            /// With applyAfter false, an event already holding the value ends the call at once,
            /// before any following event is touched. With applyAfter true, the edited event is
            /// left as it is and the value is always pushed on to the scope.
            /// </summary>
            public void SetAttributeValue<TPitchEvent, TValue>(IAtBatEvent atBatEvent, TValue value, System.Func<IAtBatEvent, TValue> valueGetter, System.Action<TPitchEvent, TValue> valueSetter, bool applyAfter = false)
                where TPitchEvent : class, IAtBatEvent
            {
                System.ModelContract.RequiresArgumentNotNull(atBatEvent != null, nameof(atBatEvent));
                System.ModelContract.RequiresArgumentNotNull(valueGetter != null, nameof(valueGetter));
                System.ModelContract.RequiresArgumentNotNull(valueSetter != null, nameof(valueSetter));

                // Composite lineup changes never take or pass on an attribute value.
                if (atBatEvent is CompositeLineupChange)
                {
                    return;
                }

                // Read before any write, so TakeWhile compares candidates against the value the
                // edited event held before the change.
                var oldValue = valueGetter.Invoke(atBatEvent);
                if (!applyAfter)
                {
                    if (object.Equals(oldValue, value))
                    {
                        return;
                    }

                    // An event that is not a TPitchEvent is not written itself, but its scope is
                    // still updated.
                    if (atBatEvent is TPitchEvent pitchEvent)
                    {
                        valueSetter.Invoke(pitchEvent, value);
                    }
                }

                // Lineup changes are removed before TakeWhile, so they neither get the value nor
                // end the walk. Scopes such as AtBat and Game list every event in their range,
                // which can include the edited event and earlier ones.
                var nextPitchEvents = GetNextPitchEventsInScope<TPitchEvent>(atBatEvent)
                   .Where(e => e.AtBatEventType != AtBatEventType.LineupChange)
                   .TakeWhile(pe => TakeWhile<TPitchEvent, TValue>(oldValue, pe, valueGetter));

                foreach (var nextPitchEvent in nextPitchEvents)
                {
                    valueSetter.Invoke(nextPitchEvent, value);
                }
            }

            /// <summary>
            /// Returns a new wrapper each time; calls can be chained to stack filters.
            /// </summary>
            public IAttributeScope Where<TPitchEvent>(System.Func<TPitchEvent, bool> predicate)
                where TPitchEvent : class, IAtBatEvent
            {
                System.ModelContract.RequiresArgumentNotNull(predicate != null, nameof(predicate));

                return new WhereScope<TPitchEvent>(this, predicate);
            }
            /// <summary>
            /// Reference equality: two WhereScope wrappers built from the same scope and predicate
            /// are still unequal.
            /// </summary>
            public virtual bool Equals(IAttributeScope other)
            {
                return this == other;
            }
            public override bool Equals(object obj)
            {
                return Equals(obj as IAttributeScope);
            }
        }

        /// <summary>
        /// Covers every event of the at-bat, not just the ones after the edited event.
        /// </summary>
        private sealed class AtBatScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.AtBat.Events.OfType<TPitchEvent>();
            }
        }

        /// <summary>
        /// Writes to the edited event only, and with applyAfter true changes nothing at all.
        /// </summary>
        private sealed class EventScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                return Enumerable.Empty<TPitchEvent>();
            }
        }

        /// <summary>
        /// Uses the event's NextEventsInAtBat list rather than the whole at-bat.
        /// </summary>
        private sealed class NextInAtBatScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.NextEventsInAtBat.OfType<TPitchEvent>();
            }
        }

        private sealed class InningHalfScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.AtBat.InningHalf.Events.OfType<TPitchEvent>();
            }
        }

        private sealed class NextInInningHalfScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.NextEventsInInningHalf.OfType<TPitchEvent>();
            }
        }

        /// <summary>
        /// Reaches the game through the at-bat, half-inning and inning, and returns every event in
        /// it.
        /// </summary>
        private sealed class GameScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.AtBat.InningHalf.Inning.Game.Events.OfType<TPitchEvent>();
            }
        }

        private sealed class NextInGameScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.NextEventsInGame.OfType<TPitchEvent>();
            }
        }

        private sealed class UntilValueScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.NextEventsInGame.OfType<TPitchEvent>();
            }

            /// <summary>
            /// Carries on while later events are unset and stops at the first one that holds a
            /// value. Example: following values unset, unset, C, unset get the new value on the first two only.
            /// </summary>
            internal override bool TakeWhile<TPitchEvent, TValue>(TValue oldValue, IAtBatEvent pitchEvent, System.Func<IAtBatEvent, TValue> selector)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));
                System.ModelContract.RequiresArgumentNotNull(selector != null, nameof(selector));

                return Equals(selector.Invoke(pitchEvent), default(TValue));
            }
        }

        private sealed class UntilAnotherScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                return pitchEvent.NextEventsInGame.OfType<TPitchEvent>();
            }

            /// <summary>
            /// Carries on while later events still hold the old value and stops at the first that
            /// differs. Example: old value A, followers A, A, B, A; only the first two get the new
            /// value.
            /// </summary>
            internal override bool TakeWhile<TPitchEvent, TValue>(TValue oldValue, IAtBatEvent pitchEvent, System.Func<IAtBatEvent, TValue> selector)
            {
                System.ModelContract.RequiresArgumentNotNull(pitchEvent != null, nameof(pitchEvent));

                System.ModelContract.RequiresArgumentNotNull(selector != null, nameof(selector));

                return Equals(selector.Invoke(pitchEvent), oldValue);
            }
        }

        /// <summary>
        /// Filters the inner scope's candidates with a predicate and keeps the inner scope's stop
        /// rule.
        /// </summary>
        private sealed class WhereScope<T> : AttributeScopeBase
            where T : IAtBatEvent
        {
            private readonly AttributeScopeBase _scope;
            private readonly System.Func<T, bool> _predicate;

            internal WhereScope(AttributeScopeBase scope, System.Func<T, bool> predicate)
            {
                _scope = scope;
                _predicate = predicate;
            }

            /// <summary>
            /// Events that are not a T are dropped, and the survivors are cast back to the
            /// requested type.
            /// </summary>
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent pitchEvent)
            {
                return _scope.GetNextPitchEventsInScope<TPitchEvent>(pitchEvent)
                    .OfType<T>()
                    .Where(_predicate)
                    .Cast<TPitchEvent>();
            }

            /// <summary>
            /// Filtered-out events never reach this check, so they cannot end the walk.
            /// </summary>
            internal override bool TakeWhile<TPitchEvent, TValue>(TValue oldValue, IAtBatEvent pitchEvent, System.Func<IAtBatEvent, TValue> selector)
            {
                return _scope.TakeWhile<TPitchEvent, TValue>(oldValue, pitchEvent, selector);
            }
        }

        private sealed class WindupRunnersScope : AttributeScopeBase
        {
            /// <summary>
            /// Takes following events in the half-inning while each is a windup delivery with
            /// runners on base. An unset delivery counts as the enum's default value. Because the
            /// stop rule is built in here, the base TakeWhile adds nothing.
            /// </summary>
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent atBatEvent)
            {
                return atBatEvent.NextEventsInInningHalf
                    .OfType<TPitchEvent>()
                    .Where(e => e.AtBatEventType != AtBatEventType.LineupChange)
                    .TakeWhile(pe => pe.AdvancedTags.Pitcher.PitchDelivery.GetValueOrDefault() == PitchDelivery.WindUp && !pe.StartRunnersOnBase.IsEmpty);
            }
        }

        private sealed class StretchedNoRunnersScope : AttributeScopeBase
        {
            /// <summary>
            /// Mirror of the windup scope: follows stretch deliveries thrown with the bases empty
            /// and stops at the first event that is not one.
            /// </summary>
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent atBatEvent)
            {
                return atBatEvent.NextEventsInInningHalf
                    .OfType<TPitchEvent>()
                    .Where(e => e.AtBatEventType != AtBatEventType.LineupChange)
                    .TakeWhile(pe => pe.AdvancedTags.Pitcher.PitchDelivery.GetValueOrDefault() == PitchDelivery.Stretch && pe.StartRunnersOnBase.IsEmpty);
            }
        }

        /// <summary>
        /// Returns null instead of a sequence of events.
        /// </summary>
        private sealed class BasedOnRunnersScope : AttributeScopeBase
        {
            internal override IEnumerable<TPitchEvent> GetNextPitchEventsInScope<TPitchEvent>(IAtBatEvent atBatEvent)
            {
                return null;
            }
        }
    }
}
