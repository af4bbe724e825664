/*
 * An immutable snapshot of a player's lineup slot: bat order, player, field and roster positions,
 * jersey number and team side. Three constructors fill it from another shift, from a GamePlayer,
 * or from explicit values. The last two reject a negative bat order, and only the explicit one
 * rejects GameTeamType.None. Unlike GamePlayerShift, it copies values at construction instead of
 * reading them through a live player.
 */
using System;

using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class GamePlayerShiftInfo : IGamePlayerShiftInfo
    {
        /// <summary>
        /// Copies every field from source. A given position overrides only the field position and
        /// keeps the source's roster position. No range checks run here, so bat order and team type
        /// are taken as the source reports them.
        /// </summary>
        public GamePlayerShiftInfo(IGamePlayerShiftInfo source, FieldPosition? position = null)
        {
            ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
            BatOrder = source.BatOrder;
            Player = source.Player;
            Position = position ?? source.Position;
            RosterPosition = source.RosterPosition;
            Number = source.Number;
            GameTeamType = source.GameTeamType;
        }

        /// <summary>
        /// Without a position the player is placed at his roster position, so Position equals
        /// RosterPosition.
        /// </summary>
        public GamePlayerShiftInfo(int batOrder, GamePlayer player, FieldPosition? position = null)
        {
            ModelContract.RequiresArgumentNotNull(player != null, nameof(player));
            if (batOrder < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(batOrder), batOrder, "Value must not be negative.");
            }

            BatOrder = batOrder;
            Player = player.Player;
            Position = position ?? player.RosterPosition;
            RosterPosition = player.RosterPosition;
            Number = player.Number;
            GameTeamType = player.GameTeam.GameTeamType;
        }

        /// <summary>
        /// The only constructor that checks the team side, because the other two copy it from an
        /// existing shift or team.
        /// </summary>
        public GamePlayerShiftInfo(GameTeamType teamType, int batOrder, Player player, FieldPosition position,
            FieldPosition rosterPosition, int? number)
        {
            ModelContract.RequiresArgumentNotNull(player != null, nameof(player));
            if (batOrder < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(batOrder), batOrder, "Value must not be negative.");
            }

            if (teamType == GameTeamType.None)
            {
                throw new ArgumentOutOfRangeException(nameof(teamType), teamType,
                    $"Value must not be {GameTeamType.None}.");
            }

            BatOrder = batOrder;
            Player = player;
            Position = position;
            RosterPosition = rosterPosition;
            Number = number;
            GameTeamType = teamType;
        }

        public int BatOrder { get; }
        public Player Player { get; }
        public FieldPosition Position { get; }
        public FieldPosition RosterPosition { get; }
        public int? Number { get; }
        public GameTeamType GameTeamType { get; }

        public override string ToString()
        {
            string number = Number.ToJerseyNumberLabel(" #");
            return $"{BatOrder}. {Player}{number} ({Position.GetAbbreviation()})";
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
        /// Hashes by BatOrder alone, the same as GamePlayerShift, so a shift and a snapshot of it
        /// with the same bat order get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return BatOrder;
        }
    }
}
