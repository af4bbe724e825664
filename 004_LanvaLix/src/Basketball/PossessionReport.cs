/*
 * Possession report data identified by a PossessionReportId and scoped by league, season,
 * competition, team, game, player, lineup and an optional period.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PossessionReport : PbpReportData
	{
		public PossessionReportId Id { get; set; }

		public MonikerRef League { get; set; }

		public BasicMonikerRef Season { get; set; }

		public BasicMonikerRef Comp { get; set; }

		public MonikerRef Team { get; set; }

		public GameRef Game { get; set; }

		public BasicMonikerRef Player { get; set; }

		public List<PlayerRef> Lineup { get; set; }

		/// <summary>
		/// Nullable, so a report that is not tied to one period leaves this null.
		/// </summary>
		public int? Period { get; set; }
	}
}
