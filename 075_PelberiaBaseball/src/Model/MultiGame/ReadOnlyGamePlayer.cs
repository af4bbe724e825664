/*
 * Wraps one player's part in a game and is built either from a lineup entry or from an event's
 * player record. It is tied to the team passed in, whose game decides whether positions are read
 * as baseball.
 */
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	internal sealed class ReadOnlyGamePlayer :
		Games.IReadOnlyGamePlayer
	{
		internal ReadOnlyGamePlayer(LineupEntry dbPlayer, IReadOnlyGameTeam team)
		{
			GameTeam = team;
			// From a lineup entry the game-player id comes from GamePlayerRef, while the entry's
			// own Id keys the Player, whose two hands are left Unknown.
			Id = new EntityId(dbPlayer.GamePlayerRef.Id);
			Player= new Games.Player(new EntityId(dbPlayer.Id), team.Game.SportId,dbPlayer.NameFirst, dbPlayer.NameLast, Games.Hand.Unknown, Games.Hand.Unknown, null, null, null);
			Number = dbPlayer.JerseyNumber;
			RosterPosition = dbPlayer.PositionRef.ToFieldPosition(team.Game.IsBaseball());
		}

		internal ReadOnlyGamePlayer(BaseballEventPlayer dbPlayer, IReadOnlyGameTeam team)
		{
			GameTeam = team;
			Id = new EntityId(dbPlayer.Id);
			Player = ModelBuilder.BuildPlayer(dbPlayer.Player, team.Game.IsBaseball());
			Number = dbPlayer.Number;
			RosterPosition = dbPlayer.Position.ToFieldPosition(team.Game.IsBaseball());
		}

		public EntityId Id { get; }

		public IReadOnlyGameTeam GameTeam { get; }

		public Games.Player Player { get; }

		public int? Number { get; internal set; }

		public FieldPosition RosterPosition { get; }

		public override string ToString()
		{
			return $"{(Player)}";
		}
	}
}
