/*
 * Report row that joins the AveragesReportData statistics with a PitchReportId key. It also
 * carries the league, season, competition, team, game, player, pitch type and pitch kind that the
 * row describes.
 */
using System;
using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
	public class AveragesReport: AveragesReportData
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
