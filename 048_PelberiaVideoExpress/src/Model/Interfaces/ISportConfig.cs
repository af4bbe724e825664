namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Basic sport configuration properties.
	/// </summary>
	public interface ISportConfig
	{
		/// <summary>
		/// The sport.
		/// </summary>
		Sport Sport { get; }
		/// <summary>
		/// True if we downoad full games and not segments.
		/// </summary>
		bool FullGameDownloads { get; }

		/// <summary>
		/// True if the sport uses multiple camera angles.
		/// </summary>
		bool MultiAngle { get; }
	}
}
