/*
 * Classifies a playlist type as a basketball format by its opening modes, and builds a display
 * title from that check and the transient flag.
 */
namespace Pelberia.Editor.Model.Extensions
{
	public static class PlaylistTypeExtensions
	{
		public static bool IsBasketballFormat(this PlaylistType playlistType, PlaylistOpeningModes playlistOpeningModes)
		{
			return playlistType is BasketballPlaylistType basketballPlaylistType &&
				basketballPlaylistType.OpeningModes.HasFlag(playlistOpeningModes);
		}

		public static string GetTitle(this PlaylistType playlistType)
		{
			if(playlistType.IsBasketballFormat(PlaylistOpeningModes.FullGame))
			{
				return playlistType.IsTransient ? "Full Game Web" : "Full Game";
			}

			// A type that is neither full game nor transient gets an empty title.
			return playlistType.IsTransient ? "Web" : string.Empty;
		}
	}
}
