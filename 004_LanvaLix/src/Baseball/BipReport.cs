/*
 * Report row that pairs BipReportData with the same PitchReportId key and the same league, season,
 * competition, team, game, player, pitch type and pitch kind properties as AveragesReport.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
	public class BipReport: BipReportData
	{
		public PitchReportId Id { get; set; }

		public MonikerRef League { get; set; }

		public BasicMonikerRef Season { get; set; }

		public BasicMonikerRef Competition { get; set; }

		public MonikerRef Team { get; set; }

		public GameRef Game { get; set; }

		public BaseballEventPlayer Player { get; set; }

		public PitchType Type { get; set; }

		public PitchKind Kind { get; set; }
	}
}
