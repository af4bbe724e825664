namespace Pelberia.VideoExpress.Model.Models
{
	/// <summary>
	/// Category of the type of download.
	/// </summary>
	public enum DownloadType
	{
		/// <summary>
		/// Default value; no download category selected.
		/// </summary>
		None,
		GameRaw,
		GameSegments,
		NonGame,
		Data,
	}
}
