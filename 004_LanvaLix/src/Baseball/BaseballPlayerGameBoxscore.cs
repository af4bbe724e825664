using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
	/// <summary>
	/// Player boxscore data for baseball.
	/// </summary>
	public class BaseballPlayerGameBoxscore : PlayerGameBoxscore
	{
		/// <summary>
		/// Gets or sets the amount of at bat for you.
		/// </summary>
		/// <value>
		/// At bat count.
		/// </value>
		public int? AtBats { get; set; }

		/// <summary>
		/// Gets or sets the amount of runs you have scored if you are the batter.
		/// </summary>
		/// <value>
		/// Amount of runs.
		/// </value>
		public int? BatterRunsScored { get; set; }

		/// <summary>
		/// Gets or sets the amount of runs your team have scored if you are the pitcher.
		/// </summary>
		/// <value>
		/// Amount of runs.
		/// </value>
		public int? PitcherRunsScored { get; set; }

		/// <summary>
		/// Gets or sets the amount of hits you have gotten if you are the batter.
		/// </summary>
		/// <value>
		/// Amount of hits.
		/// </value>
		public int? BatterHits { get; set; }

		/// <summary>
		/// Gets or sets the amount of hits your team got if you are the pitcher.
		/// </summary>
		/// <value>
		/// Amount of hits.
		/// </value>
		public int? PitcherHitsAllowed { get; set; }

		/// <summary>
		/// Gets or sets the amount of runs you have batted in.
		/// </summary>
		/// <value>
		/// Amount of runs batted in.
		/// </value>
        public int? RunsBattedIn { get; set; }

		/// <summary>
		/// Gets or sets the amount of walks you got while you are the batter.
		/// </summary>
		/// <value>
		/// Amount of walks.
		/// </value>
		public int? BatterWalks { get; set; }

		/// <summary>
		/// Gets or sets the amount of walks you allowed while you are pitching.
		/// </summary>
		/// <value>
		/// Amount of walks.
		/// </value>
		public int? PitcherWalksAllowed { get; set; }

		/// <summary>
		/// Gets or sets the amount of strikeouts you have as a batter.
		/// </summary>
		/// <value>
		/// Amount of strikeouts.
		/// </value>
		public int? BatterStrikeouts { get; set; }

		/// <summary>
		/// Gets or sets the amount of strikeouts you had while pitching.
		/// </summary>
		/// <value>
		/// Amount of strikeouts.
		/// </value>
		public int? PitcherStrikeouts { get; set; }

		/// <summary>
		/// Gets or sets the amount of doubles.
		/// </summary>
		/// <value>
		/// Amount of doubles.
		/// </value>
		public int? Doubles { get; set; }

		/// <summary>
		/// Gets or sets the amount of triples.
		/// </summary>
		/// <value>
		/// Amount of triples.
		/// </value>
		public int? Triples { get; set; }

		/// <summary>
		/// Gets or sets the amount of total bases.
		/// </summary>
		/// <value>
		/// Amount of total bases.
		/// </value>
		public int? TotalBases { get; set; }

		/// <summary>
		/// Gets or sets the amount of homeruns if you are a batter.
		/// </summary>
		/// <value>
		/// Amount of homeruns.
		/// </value>
		public int? BatterHomeRuns { get; set; }

		/// <summary>
		/// Gets or sets the amount of homeruns your team got if you are pitching.
		/// </summary>
		/// <value>
		/// Amount of homeruns.
		/// </value>
		public int? PitcherHomeRuns { get; set; }

		/// <summary>
		/// Gets or sets the amount of steals gotten.
		/// </summary>
		/// <value>
		/// Amount of steals.
		/// </value>
		public int? StolenBases { get; set; }

		/// <summary>
		/// Gets or sets the amount of caught steals.
		/// </summary>
		/// <value>
		/// Amount of caught steals.
		/// </value>
		public int? CaughtStealing { get; set; }

		/// <summary>
		/// Gets or sets the amount of pick offs.
		/// </summary>
		/// <value>
		/// Amount of pick offs.
		/// </value>
		public int? PickOffs { get; set; }

		/// <summary>
		/// Gets or sets the amount of outs you caused while you are a fielder.
		/// </summary>
		/// <value>
		/// The amount of outs.
		/// </value>
		public int? Putouts { get; set; }

		/// <summary>
		/// Gets or sets the amount of errors.
		/// </summary>
		/// <value>
		/// The amount of errors.
		/// </value>
		public int? Errors { get; set; }

		/// <summary>
		/// Gets or sets the amount of sacrifice hits.
		/// </summary>
		/// <value>
		/// The sacrifice hits count.
		/// </value>
		public int? SacrificeHits { get; set; }

		/// <summary>
		/// Gets or sets the amount of innings pitched while pitching.
		/// </summary>
		/// <value>
		/// The innings pitched.
		/// </value>
		public string InningsPitched { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether you are the winning pitcher.
		/// </summary>
		/// <value>
		/// <c>true</c> if the player is the winning pitcher; otherwise, <c>false</c>.
		/// </value>
		public bool? WinningPitcher { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether you are the losing pitcher.
		/// </summary>
		/// <value>
		/// <c>true</c> if the player is the losing pitcher; otherwise, <c>false</c>.
		/// </value>
		public bool? LosingPitcher { get; set; }

		/// <summary>
		/// Gets or sets if you pitched while getting a save.
		/// </summary>
		/// <value>
		/// Save count.
		/// </value>
		public int? PitcherSave { get; set; }

		/// <summary>
		/// Gets or sets the earned runs you got while you are the batter or you allowed while you are the pitcher.
		/// </summary>
		/// <value>
		/// Earned run count.
		/// </value>
		public int? EarnedRuns { get; set; }

		/// <summary>
		/// Gets or sets the amount of hit by pitches you got as a batter.
		/// </summary>
		/// <value>
		/// Amount of hit by pitches as a batter.
		/// </value>
		public int? BatterHitByPitch { get; set; }

		/// <summary>
		/// Gets or sets the amount of hit batters you had while pitching.
		/// </summary>
		/// <value>
		/// Amount of hit batters as a pitcher.
		/// </value>
		public int? PitcherHitBatters { get; set; }

		/// <summary>
		/// Gets or sets the amount of batters faced.
		/// </summary>
		/// <value>
		/// Amount of batters faced.
		/// </value>
		public int? BattersFaced { get; set; }

		/// <summary>
		/// Gets or sets the amount of wild pitches while you are the pitcher.
		/// </summary>
		/// <value>
		/// Amount of wild pitches.
		/// </value>
		public int? WildPitches { get; set; }

		/// <summary>
		/// Gets or sets the total pitches thrown.
		/// </summary>
		/// <value>
		/// The pitches thrown.
		/// </value>
		public int? PitchesThrown { get; set; }
    }
}
