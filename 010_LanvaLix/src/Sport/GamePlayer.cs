using System.Linq.Expressions;

namespace LanvaLix.Sport
{
	/// <summary>
	/// Links a player to one game and side; IsHome null means the side is not known.
	/// </summary>
	public class GamePlayer : ApiEntity
	{
		public GameRef Game { get; set; }

		/// <summary>
		/// Flag indicating whether or not a player is on the home team.
		/// </summary>
		public bool? IsHome { get; set; }

		public DocumentRef Sport { get; set; }
	}

	/// <summary>
	/// Typed variant that carries either a full Player or a lighter PlayerRef, since both implement
	/// IPlayer.
	/// </summary>
	public class GamePlayer<T> : GamePlayer where T : IPlayer
	{
		public T Player { get; set; }
	}
}
