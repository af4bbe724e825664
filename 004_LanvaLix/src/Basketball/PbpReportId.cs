/*
 * Composite key of uint league, season, competition, team, game and player ids. Period, Shot and
 * JumperDistance are nullable, so they may be absent.
 */
namespace LanvaLix.Basketball
{
	public class PbpReportId
	{
		public uint Idd { get; set; }

		public uint Leagueid { get; set; }

		public uint Seasonid { get; set; }

		public uint Compid { get; set; }

		public uint Teamid { get; set; }

		public uint Gameid { get; set; }

		public uint Playerid { get; set; }

		public uint? Period { get; set; }

		public uint? Shot { get; set; }

		// ReSharper disable once InconsistentNaming
		public uint? JumperDistance { get; set; }
	}
}
