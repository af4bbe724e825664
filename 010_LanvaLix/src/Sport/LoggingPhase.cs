using System;

namespace LanvaLix.Sport
{
	/// <summary>
	/// Logger tracking variable
	/// </summary>
	[Flags]
	public enum LoggingPhase
	{
		None = 0,

		/// <summary>
		/// Marks a game as ready for logging
		/// </summary>
		ZeroDone = 1,

		/// <summary>
		/// Marks a game as ready for logging when complete line ups are present in the video
		/// </summary>
		OneHalfDone = 32,

		/// <summary>
		/// Marks a game as ready for logging when complete line ups and a 100% of events are logged
		/// </summary>
		OneDone = 2,

		/// <summary>
		/// Marks a game as ready for montage generation
		/// </summary>
		TwoDone = 4,

		/// <summary>
		/// Bit 8 has no description of its own.
		/// </summary>
		ThreeDone = 8,

		/// <summary>
		/// Marks a game as logging complete, game fully determines veracity of the value.
		/// </summary>
		Completed = 16,
	}
}
