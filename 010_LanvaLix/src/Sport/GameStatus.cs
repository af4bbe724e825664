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
		Scheduled
	}
}
