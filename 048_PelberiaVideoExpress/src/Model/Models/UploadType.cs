namespace Pelberia.VideoExpress.Model.Models
{
	/// <summary>
	/// Category of type of upload.
	/// </summary>
	public enum UploadType
	{
		/// <summary>
		/// Default value; no upload category selected.
		/// </summary>
		None,
		Game,
		BoxScoreOrPlayByPlay,
		NonGame,
		Roster,
		SelfServeAudio,
		FileExchangeAudio,
		HudlAudio,
	}
}
