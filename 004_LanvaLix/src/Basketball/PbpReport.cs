/*
 * Attaches a composite PbpReportId and team, league, season, player and game references to the
 * counters inherited from PbpReportData.
 */
using Newtonsoft.Json;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PbpReport : PbpReportData
	{
		public PbpReportId Id { get; set; }
		public MonikerRef Team { get; set; }
		public MonikerRef League { get; set; }
		public BasicMonikerRef Season { get; set; }
		public BasicMonikerRef Player { get; set; }
		public GameRef Game { get; set; }
	}
}
