/*
 * Request that lists report expressions, with flags for play-by-play stats and partially logged
 * games.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
	public class PossessionReportExpressionsDescriptor
	{
	    public List<string> Expressions { get; set; }

		public bool IncludePlayByPlayStats { get ; set; }

		public bool IncludePartiallyLoggedGames { get; set; }
	}
}
