/*
 * Query for a possession playlist: a statistic, a filter expression, a partial-games flag, sort
 * keys and optional paging.
 */
namespace LanvaLix.Basketball
{
	public class PossessionPlaylistQueryDescriptor
    {
		public FiltrationStatistic Statistic { get; set; }
		
		public string Expression { get; set; }

		public bool IncludePartiallyLoggedGames { get ; set; }

		public string[] Sort { get; set; }

		/// <summary>
		/// Both are nullable, so paging can be left out.
		/// </summary>
		public int? Skip { get; set; }

		public int? Take { get; set; }
	}
}
