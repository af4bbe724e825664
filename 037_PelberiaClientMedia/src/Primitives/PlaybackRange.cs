namespace Pelberia.Client.Media.Primitives
{
    /// <summary>
    /// Both ends are optional; null means no bound on that side.
    /// </summary>
    public class PlaybackRange
	{
		/// <summary>
		/// Start playback at the specified time
		/// </summary>
		/// <value>
		/// Time in milliseconds.
		/// </value>
		public ulong? StartTimeMilliseconds
		{
			get;
			set;
		}

		/// <summary>
		/// Playback will stop at the specified time
		/// </summary>
		/// <value>
		/// Time in milliseconds.
		/// </value>
		public ulong? EndTimeMilliseconds
		{
			get;
			set;
		}
	}
}
