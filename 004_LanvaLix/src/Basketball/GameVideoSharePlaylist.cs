/*
 * Describes a shared game video playlist: its URL, type, game name, date and remaining views,
 * which may be null.
 */
using System;

namespace LanvaLix.Basketball
{
	public class GameVideoSharePlaylist
	{
		public string PlaylistUrl { get; set; }

		public PlaylistType PlaylistType { get; set; }

		public string GameName { get; set; }

		public DateTime GameDate { get; set; }

		public int? ViewsRemaining { get; set; }

	}
}
