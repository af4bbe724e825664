/*
 * An immutable assignment of a game player to a bat order and a field position. Roster position,
 * jersey number, player and team side are read live from the GamePlayer. Equality goes through
 * ModelExtensions.Equals on the IGamePlayerShiftInfo view, and the hash uses only BatOrder.
 */
using ReactiveUI;

using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class GamePlayerShift : ReactiveObject, IGamePlayerShift
    {
        /// <summary>
        /// A null source throws on member access before the player check runs, so Create is the
        /// path that tolerates null.
        /// </summary>
        public GamePlayerShift(IGamePlayerShift source) : this(source.BatOrder, source.GamePlayer, source.Position)
        {
        }

        public GamePlayerShift(int batOrder, GamePlayer player, FieldPosition position)
        {
            ModelContract.RequiresArgumentNotNull(player != null, nameof(player));
            BatOrder = batOrder;
            GamePlayer = player;
            Position = position;
        }

        public GamePlayer GamePlayer { get; }
        IReadOnlyGamePlayer IReadOnlyGamePlayerShift.GamePlayer => GamePlayer;
        public int BatOrder { get; }
        public FieldPosition Position { get; }
        public FieldPosition RosterPosition => GamePlayer.RosterPosition;
        public int? Number => GamePlayer.Number;
        public Player Player => GamePlayer.Player;
        GameTeamType IGamePlayerInfo.GameTeamType => GamePlayer.GameTeam.GameTeamType;

        public override string ToString()
        {
            return $"{BatOrder}. {GamePlayer} ({Position.GetAbbreviation()})";
        }

        public bool Equals(IGamePlayerShiftInfo other)
        {
            return ModelExtensions.Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IGamePlayerShiftInfo);
        }

        /// <summary>
        /// Only BatOrder feeds the hash, so shifts with the same bat order fall into the same
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return BatOrder;
        }

        /// <summary>
        /// Returns null for a null source instead of throwing, unlike the copy constructor.
        /// </summary>
        internal static GamePlayerShift Create(IGamePlayerShift source)
        {
            if (source == null)
            {
                return null;
            }

            return new GamePlayerShift(source);
        }
    }
}
