namespace LanvaLix.Sport
{
	/// <summary>
	/// Modeled after GameDay gameaattributes, quantitity added by Synergy for postponed
	/// and delayed games
	/// </summary>
	public enum GameStatus
	{
		None,
		Unknown,
		CompletedEarly,
		Final,
		InProgress,
		Postponed,
		PreGame,
		Preview,
		Warmup,
		Cancelled,
		GameOver,
		DelayedStart,
		Delayed,

		// Named by the data builders and converters of 077.
		Canceled,
		RainDelay,
		Scheduled,

		// Logging states, named by the game builders of 077.
		Recorded,
		NotScored,
		Exhibition,
		Suspended,
		Rescheduled,
		Temporary,
		Deleted,
		ReplayReview,
		Logged,
		Legacy
	}
}
