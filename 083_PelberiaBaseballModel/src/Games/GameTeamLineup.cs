/*
 * Provides two views of a team lineup keyed by bat order. The snapshot copies the shifts into a
 * dictionary when it is built, so later lineup edits do not affect it. The wrapper reads the
 * team's current GameTeamPosition entries through a selector on each access. It hides slots that
 * are missing, have no shift or have no player, and enumerates in ascending bat order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    internal sealed class GameTeamLineupSnapshot : IGameTeamLineup
    {
        private readonly Dictionary<int, IGamePlayerShift> _source;

        internal GameTeamLineupSnapshot(IGameTeamLineup source)
        {
            GameTeam = source.GameTeam;
            // ToDictionary throws if two shifts in the source share a bat order, so the source
            // must have unique bat orders.
            _source = source.ToDictionary(x => x.BatOrder);
        }

        public IEnumerator<IGamePlayerShift> GetEnumerator()
        {
            return _source.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _source.Values.GetEnumerator();
        }

        public GameTeam GameTeam { get; }

        /// <summary>
        /// A bat order that is not in the copy yields null.
        /// </summary>
        public IGamePlayerShift this[int batOrder] => _source.GetValueOrDefault(batOrder);

        public IEnumerable<IGamePlayerShift> this[FieldPosition position]
            => _source.Values.Where(sh => sh.Position == position);
    }

    internal sealed class GameTeamLineupWrapper : IGameTeamLineup
    {
        private readonly Func<GameTeamPosition, IGamePlayerShift> _selector;

        internal GameTeamLineupWrapper(GameTeam team, Func<GameTeamPosition, IGamePlayerShift> selector)
        {
            _selector = selector;
            GameTeam = team;
        }

        public GameTeam GameTeam { get; }

        public IGamePlayerShift this[int batOrder]
        {
            get
            {
                if (!GameTeam.GameTeamPositions.TryGetValue(batOrder, out var position))
                {
                    return null;
                }

                // The selector chooses which shift of the slot the lineup exposes, so one wrapper
                // class can serve different points in the game.
                var sh = _selector(position);

                return sh?.GamePlayer == null ? null : sh;
            }
        }

        public IEnumerable<IGamePlayerShift> this[FieldPosition position] => this.Where(sh => sh.Position == position && sh.GamePlayer != null);

        /// <summary>
        /// Keys are sorted before lookup, so enumeration order follows bat order no matter how the
        /// dictionary stores them. The snapshot does not sort its values.
        /// </summary>
        public IEnumerator<IGamePlayerShift> GetEnumerator() => GameTeam.GameTeamPositions.Keys.OrderBy(batOrder => batOrder)
            .Select(batOrder => this[batOrder]).Where(sh => sh?.GamePlayer != null).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
