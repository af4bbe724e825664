using System.Collections.Generic;
using System;

namespace LanvaLix.Sport
{
	/// <summary>
	/// Game keeps both an enum Status and a numeric GameStatus; nothing here keeps the two in step.
	/// </summary>
	public class Game : ApiEntity, ISportBound
	{
		#region ApiEntity Overrides

		/// <summary>
		/// Ids is separate from the inherited Iid.
		/// </summary>
		public uint Ids { get; set; }

		#endregion ApiEntity Overrides

		#region Public Properties

		/// <summary> The away team </summary>
		public TeamRef AwayTeam { get; set; }

		/// <summary> The number of runs scored by the away team </summary>
		public int AwayScore { get; set; } = 0;

		/// <summary> The competition the game is a part of </summary>
		public BasicMonikerRef Competition { get; set; }

		/// <summary> The home team </summary>
		public TeamRef HomeTeam { get; set; }

		/// <summary> The number of runs scored by the home team </summary>
		public int HomeScore { get; set; }

		/// <summary> The date of the game in the venues TimeZone </summary>
		public DateTime Date { get; set; }

		/// <summary> The date of the game in UTC timezone </summary>
		public DateTime Utc { get; set; }

		/// <summary> The league the game is a part of </summary>
		public MonikerRef League { get; set; }

		/// <summary> A general identifier for the game </summary>
		public string Name { get; set; }

		/// <summary> The season the game is a part of </summary>
		public BasicMonikerRef Season { get; set; }

		public DocumentRef Sport { get; set; }

		/// <summary> The TimeZone of the venue </summary>
		public string TimeZone { get; set; }

		/// <summary> The venue the game is played at </summary>
		public BasicMonikerRef Venue { get; set; }

		public GameStatus Status { get; set; }

		/// <summary>
		/// This property has the same name as the GameStatus enum; inside Game that name refers to
		/// this number, not the enum type.
		/// </summary>
		public uint GameStatus { get; set; } = 0;

		/// <summary> The linked game is the game on the opponent's database </summary>
		public DocumentRef LinkedGame { get; set; }

		/// <summary>
		/// The date set when a game is done with pre-game and is ready for logging.
		/// Used for batters eye data. Should not be used for any other data quality metrics.
		/// </summary>
		[Obsolete("Use BaseballTeamLoggerBaseballGameAnnotation.LogDate")]
		public DateTime? LogDate { get; set; }

		/// <summary>
		/// Enumeration value for which phase of logging a game currently is in. Can be logging phase 0, 1, 2, 3, or Complete.
		/// </summary>
		public LoggingPhase Phase { get; set; }

		public OpsPhase OpsPhase { get; set; }

		public bool IsTrainingGame { get; set; }

		public VideoSource VideoSource { get; set; }

		public string Comment { get; set; }

		/// <summary>
		/// Null unless filled in; there is no initializer.
		/// </summary>
		public List<ExternalSourceId> ExternalSourceIds { get; set; }
		#endregion Public Properties
	}
}
