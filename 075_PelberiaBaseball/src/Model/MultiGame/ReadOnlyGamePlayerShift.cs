/*
 * Describes one player's place in a lineup snapshot: the shared game player plus a bat order and a
 * field position. The Create factories resolve the player through the team's GetOrCreatePlayer and
 * return null for a missing record, so an empty slot stays empty.
 */
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	internal sealed class ReadOnlyGamePlayerShift :
		IReadOnlyGamePlayerShift,
		IEquatable<IGamePlayerShiftInfo>
	{
		private ReadOnlyGamePlayerShift(IReadOnlyGamePlayer player, int batOrder, FieldPosition position)
		{
			GamePlayer = player;
			BatOrder = batOrder;
			Position = position;
		}

		public IReadOnlyGamePlayer GamePlayer { get; }

		public int BatOrder { get; }

		public FieldPosition Position { get; }

		public Games.Player Player => GamePlayer.Player;

		public int? Number => GamePlayer.Number;

		public GameTeamType GameTeamType => GamePlayer.GameTeam.GameTeamType;

		FieldPosition IGamePlayerInfo.RosterPosition => GamePlayer.RosterPosition;

		/// <summary>
		/// Two shifts match only when player, bat order and position all agree; a null other has
		/// its bat order taken as -1.
		/// </summary>
		public bool Equals(IGamePlayerShiftInfo? other)
		{
			return Equals(Player, other?.Player)
				   && BatOrder == (other?.BatOrder ?? -1)
				   && Position == other?.Position;
		}

		internal static ReadOnlyGamePlayerShift? Create(ReadOnlyGameTeam team, LineupEntry? dbPlayer)
		{
			if (dbPlayer == null)
			{
				return null;
			}

			// The position comes from the event builder, which is told whether the team's game is
			// baseball.
			return new ReadOnlyGamePlayerShift(team.GetOrCreatePlayer(dbPlayer), dbPlayer.BattingOrder,
				GameEventsBuilder<Games.Game, Baseball.DataContracts.BatballEventEntity>.GetFieldPosition(dbPlayer, team.Game.IsBaseball()));
		}

		internal static ReadOnlyGamePlayerShift? Create(ReadOnlyGameTeam team,
			BaseballEventPlayer? dbPlayer)
		{
			if (dbPlayer == null)
			{
				return null;
			}

			return new ReadOnlyGamePlayerShift(team.GetOrCreatePlayer(dbPlayer), dbPlayer.BatOrder,
				ModelBuilder.ConvertFieldPosition(dbPlayer, team.Game.IsBaseball()));
		}

		public override string ToString()
		{
			return $"{BatOrder}. {Player} ({Position.GetAbbreviation()})";
		}
	}
}
