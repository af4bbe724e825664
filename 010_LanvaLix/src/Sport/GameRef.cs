using System;

namespace LanvaLix.Sport
{
	/// <summary>
	/// Reference to a game carrying the summary fields lists need without loading the whole Game.
	/// </summary>
	public class GameRef : DocumentRef
	{
		/// <summary>
		/// EaTeam for Team that is away
		/// </summary>
		public TeamRef AwayTeam { get; set; }

		/// <summary>
		/// Game Competition, which the game is a part of.
		/// </summary>
		public BasicMonikerRef Competition { get; set; }

		public DateTime Date { get; set; }

		/// <summary>
		/// EaTeam for Team that is home
		/// </summary>
		public TeamRef HomeTeam { get; set; }

		public MonikerRef League { get; set; }

		public BasicMonikerRef Season { get; set; }

		/// <summary>
		/// Copied from Game.Phase and Game.OpsPhase; nothing here updates the copy when the game
		/// changes.
		/// </summary>
		public LoggingPhase Phase { get; set; }

		public OpsPhase OpsPhase { get; set; }

		public bool IsTrainingGame { get; set; }
	}
}
