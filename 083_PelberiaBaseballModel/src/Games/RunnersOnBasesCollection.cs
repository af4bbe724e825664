/*
 * Tracks which offensive players stand on first, second and third base at one at-bat event, with
 * index 0 standing for that event's batter. Every write, whether through the indexer, the On1B to
 * On3B properties, or the move, replace, clear and copy helpers, ends in SetPlayer. SetPlayer
 * rejects players who are not on the current offense team and raises change notifications. A
 * static empty instance serves as a read-only view with no runners. Parse turns a
 * semicolon-separated text form into a map from base number to text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ReactiveUI;
using static System.ModelContract;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class RunnersOnBasesCollection : ReactiveObject, IReadOnlyRunnersOnBases
    {
        internal static IReadOnlyRunnersOnBases Empty = new EmptyRunnersOnBases();

        private IGamePlayerShift _on1B;
        private IGamePlayerShift _on2B;
        private IGamePlayerShift _on3B;

        /// <summary>
        /// Supplies the batter for index 0 and the offense team that SetPlayer checks players
        /// against.
        /// </summary>
        private readonly IAtBatEvent _atBatEvent;
        /// <summary>
        /// Marks the state after the event rather than before it, which changes what index 0
        /// returns.
        /// </summary>
        private readonly bool _isEndState;

        internal RunnersOnBasesCollection(IAtBatEvent atBatEvent, bool isEndState)
        {
            _atBatEvent = atBatEvent;
            _isEndState = isEndState;
        }

        public GameTeam GameTeam => _atBatEvent.AtBat.InningHalf.OffenseTeam;

        IReadOnlyGamePlayerShift IReadOnlyRunnersOnBases.this[int baseNumber] => this[baseNumber];

        public IGamePlayerShift this[int baseNumber]
        {
            get
            {
                switch (baseNumber)
                {
                    case 0:
                        // After the final pitch of an at-bat that has a recorded result, the
                        // batter has become a runner or is out, so index 0 yields null and
                        // HasRunnersOrBatter then counts only the runners.
                        if (_isEndState && _atBatEvent is IPitchEvent evPitch && evPitch.IsLastPitchEventInAtBat && _atBatEvent.AtBat.Result != AtBatResult.None)
                            return null; // The batter is no longer a batter

                        return _atBatEvent.BatterShift;
                    case 1:
                        return _on1B;
                    case 2:
                        return _on2B;
                    case 3:
                        return _on3B;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(baseNumber), baseNumber,
                            "Value must be between 0 and 3.");
                }
            }
            set
            {
                switch (baseNumber)
                {
                    case 1:
                        // The name is passed explicitly because CallerMemberName inside the
                        // indexer would supply the indexer's name instead of On1B.
                        SetPlayer(1, ref _on1B, value, nameof(On1B));
                        break;
                    case 2:
                        SetPlayer(2, ref _on2B, value, nameof(On2B));
                        break;
                    case 3:
                        SetPlayer(3, ref _on3B, value, nameof(On3B));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(baseNumber), baseNumber,
                            "Value must be between 1 and 3.");
                    // Writes to index 0 are ignored because the batter comes from the event.
                    // MoveRunner(0, 1) therefore places the batter on first without removing him
                    // from index 0.
                    case 0:
                        break; // noop
                }
            }
        }

        public IGamePlayerShift On1B
        {
            get => _on1B;
            // CallerMemberName fills in "On1B" as the property to notify.
            set => SetPlayer(1, ref _on1B, value);
        }

        public IGamePlayerShift On2B
        {
            get => _on2B;
            set => SetPlayer(2, ref _on2B, value);
        }

        public IGamePlayerShift On3B
        {
            get => _on3B;
            set => SetPlayer(3, ref _on3B, value);
        }

        /// <summary>
        /// Yields occupied bases in ascending order; runners on first and third give 1, 3.
        /// </summary>
        public IEnumerable<int> Bases
        {
            get
            {
                if (_on1B != null)
                    yield return 1;

                if (_on2B != null)
                    yield return 2;

                if (_on3B != null)
                    yield return 3;
            }
        }

        public IEnumerable<IGamePlayerShift> Runners
        {
            get
            {
                if (_on1B != null)
                    yield return _on1B;

                if (_on2B != null)
                    yield return _on2B;

                if (_on3B != null)
                    yield return _on3B;
            }
        }

        IEnumerable<IReadOnlyGamePlayerShift> IReadOnlyRunnersOnBases.Runners => Runners;

        public bool HasRunners => _on1B != null || _on2B != null || _on3B != null;

        public bool IsEmpty => _on1B == null && _on2B == null && _on3B == null;

        /// <summary>
        /// Unlike HasRunners, this also counts the batter read through index 0.
        /// </summary>
        public bool HasRunnersOrBatter => HasRunners || this[0] != null;

        public int RunnersCount
        {
            get
            {
                var count = 0;

                if (_on1B != null)
                    count++;
                if (_on2B != null)
                    count++;
                if (_on3B != null)
                    count++;

                return count;
            }
        }

        public void CopyTo(RunnersOnBasesCollection collection, bool matchByBatOrder = false)
        {
            RequiresArgumentNotNull(collection != null, nameof(collection));

            if (matchByBatOrder)
            {
                // The target's lineup is used: the lineup after the change for a
                // CompositeLineupChange, otherwise the lineup before it. Each runner is swapped
                // for whoever that lineup holds at his bat order, so a runner batting fourth
                // becomes the lineup's fourth slot. The original shift is kept when that slot is
                // null.
                var lineup = collection._atBatEvent is CompositeLineupChange ? collection._atBatEvent.OffenseLineupAfter : collection._atBatEvent.OffenseLineupBefore;
                collection.On1B = _on1B == null ? _on1B : lineup[_on1B.BatOrder] ?? _on1B;
                collection.On2B = _on2B == null ? _on2B : lineup[_on2B.BatOrder] ?? _on2B;
                collection.On3B = _on3B == null ? _on3B : lineup[_on3B.BatOrder] ?? _on3B;
            }
            else
            {
                collection.On1B = _on1B;
                collection.On2B = _on2B;
                collection.On3B = _on3B;
            }
        }

        public void CopyFrom(IReadOnlyRunnersOnBases runnersOnBases)
        {
            // Builds fresh GamePlayerShift objects instead of sharing the source's. It requires
            // each source player to be the concrete GamePlayer type.
            On1B = runnersOnBases[1] == null ? null : new GamePlayerShift(runnersOnBases[1].BatOrder, (GamePlayer) runnersOnBases[1].GamePlayer, runnersOnBases[1].Position);
            On2B = runnersOnBases[2] == null ? null : new GamePlayerShift(runnersOnBases[2].BatOrder, (GamePlayer) runnersOnBases[2].GamePlayer, runnersOnBases[2].Position);
            On3B = runnersOnBases[3] == null ? null : new GamePlayerShift(runnersOnBases[3].BatOrder, (GamePlayer) runnersOnBases[3].GamePlayer, runnersOnBases[3].Position);
        }

        public bool HasRunner(GamePlayer player)
        {
            // Matching is by reference identity, not by value equality.
            return (ReferenceEquals(_on1B?.GamePlayer, player) || ReferenceEquals(_on2B?.GamePlayer, player) ||
                    ReferenceEquals(_on3B?.GamePlayer, player));
        }

        public int? FindRunnerBase(GamePlayer player)
        {
            // Checks first base first, so the lowest base holding the player is returned.
            if (ReferenceEquals(_on1B?.GamePlayer, player))
                return 1;
            if (ReferenceEquals(_on2B?.GamePlayer, player))
                return 2;
            if (ReferenceEquals(_on3B?.GamePlayer, player))
                return 3;

            return null;
        }

        internal void MoveRunner(int fromBase, int toBase)
        {
            // The source is cleared before the target is set. If fromBase equals toBase, the
            // runner ends up back in place, and a move to base 0 drops the runner because that
            // write is ignored.
            var runner = this[fromBase];
            this[fromBase] = null;
            this[toBase] = runner;
        }

        public override string ToString()
        {
            // Lists occupied bases as "base. player" pairs, for example "1. A, 3. B"; empty bases
            // are skipped.
            return string.Join(", ", Enumerable.Range(1, 3)
                .Where(i => this[i] != null)
                .Select(i => $"{i}. {this[i].Player}"));
        }

        private void SetPlayer(int baseIndex, ref IGamePlayerShift field, IGamePlayerShift value,
            [CallerMemberName] string propertyName = null)
        {
            // Assigning the same reference does nothing and raises no notification.
            if (ReferenceEquals(field, value))
                return;

            // Only null may bypass the team check; any player whose team is not the offense team
            // object is refused.
            if (value != null && !ReferenceEquals(value.GamePlayer.GameTeam, _atBatEvent.AtBat.InningHalf.OffenseTeam))
            {
                throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.OnBase,
                    $"Cannot set a defense team player ({value}) on base {baseIndex}.",
                    nameof(value), value.ToString(), baseIndex);
            }

            field = value;
            // Notifies the base property and Bases; the other derived members are not announced
            // separately.
            this.RaisePropertyChanged(propertyName);
            this.RaisePropertyChanged(nameof(Bases));
        }

        private void ReplacePlayer(int baseIndex, GamePlayer oldPlayer, IGamePlayerShift newPlayerShift)
        {
            // Replaces only where the old player currently stands, so other bases are left
            // untouched.
            if (this[baseIndex] != null && ReferenceEquals(this[baseIndex].GamePlayer, oldPlayer))
                this[baseIndex] = newPlayerShift;
        }

        internal void ReplacePlayer(GamePlayer oldPlayer, IGamePlayerShift newPlayerShift)
        {
            // All three bases are checked, so every base holding the old player gets the new
            // shift.
            ReplacePlayer(1, oldPlayer, newPlayerShift);
            ReplacePlayer(2, oldPlayer, newPlayerShift);
            ReplacePlayer(3, oldPlayer, newPlayerShift);
        }

        public bool IsFree(int baseIndex)
        {
            // IsFree(0) reports whether there is no batter; values outside 0 to 3 throw from the
            // indexer.
            return this[baseIndex] == null;
        }

        internal void RemoveRunner(GamePlayer runner)
        {
            var baseIndex = FindRunnerBase(runner);
            if (baseIndex == null)
                return;
            Clear(baseIndex.Value);
        }

        internal void Clear(int baseIndex)
        {
            this[baseIndex] = null;
        }

        internal int? FindFreeBase(int startBase)
        {
            // Scans upward from startBase to the first empty base. With runners on first and
            // second, a start of 1 gives 3; with all bases full, the result is null.
            while (startBase < 4 && !IsFree(startBase))
                startBase++;

            if (startBase > 3)
                return null;
            return startBase;
        }

        /// <summary>
        /// Accepts segments like "1.A;3:B", giving {1: "A", 3: "B"}. A null input yields an empty
        /// map.
        /// </summary>
        public static IReadOnlyDictionary<int, string> Parse(string abbreviation)
        {
            var result = new Dictionary<int, string>();

            if (abbreviation == null)
                return result;

            foreach (var os in abbreviation.Split(';'))
            {
                // Splits at the first '.' or ':'. A segment without either throws, and so does a
                // repeated base number, because Dictionary.Add rejects duplicate keys.
                var i = os.IndexOfAny(new[] {'.', ':'});
                result.Add(int.Parse(os.Substring(0, i)), os.Substring(i + 1));
            }

            return result;
        }

        /// <summary>
        /// Immutable view behind Empty; its indexer returns null for any number without range
        /// checks.
        /// </summary>
        private sealed class EmptyRunnersOnBases : IReadOnlyRunnersOnBases
        {
            public IGamePlayerShift this[int baseNumber] => null;

            IReadOnlyGamePlayerShift IReadOnlyRunnersOnBases.this[int baseNumber] => null;

            public IEnumerable<int> Bases => Enumerable.Empty<int>();

            public int RunnersCount => 0;

            public bool HasRunners => false;

            public bool IsEmpty => true;

            public IEnumerable<IGamePlayerShift> Runners => Enumerable.Empty<IGamePlayerShift>();

            IEnumerable<IReadOnlyGamePlayerShift> IReadOnlyRunnersOnBases.Runners => Enumerable.Empty<IReadOnlyGamePlayerShift>();
        }
    }
}
