/*
 * Argument exception carrying a category from the nested GamePlayerTeamExceptionType and the
 * player. Depending on the constructor, it also carries a base index or a from/to batting-order
 * pair. Both extra constructors chain to the first, and any extras not supplied stay 0.
 */
using System;

namespace Pelberia.Baseball.Model
{
	public class GamePlayerTeamException : ArgumentException
	{
		public GamePlayerTeamException(GamePlayerTeamExceptionType type,
			string message,
			string paramName,
			string player)
			: base(message, paramName)
		{
			ExceptionType = type;
			Player = player;
		}

		public GamePlayerTeamException(GamePlayerTeamExceptionType type,
			string message,
			string paramName,
			string player,
			int baseIndex)
			: this(type, message, paramName, player)
		{
			BaseIndex = baseIndex;
		}

		public GamePlayerTeamException(GamePlayerTeamExceptionType type,
			string message,
			string paramName,
			string player,
			int batOrderFrom,
			int batOrderTo)
			: this(type, message, paramName, player)
		{
			BatOrderFrom = batOrderFrom;
			BatOrderTo = batOrderTo;
		}

		public GamePlayerTeamExceptionType ExceptionType { get; private set; }
		public string Player { get; private set; }
		public int BaseIndex { get; private set; }
		public int BatOrderFrom { get; private set; }
		public int BatOrderTo { get; private set; }

		public enum GamePlayerTeamExceptionType
		{
			AnotherTeam,
			BaseRunner,
			Pitcher,
			Batter,
			Catcher,
			Fielder,
			OnBase,
			BatOrder
		}
	}
}
