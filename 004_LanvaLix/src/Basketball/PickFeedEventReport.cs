/*
 * Counts pick-play outcomes on top of FeedEventReport: shots by type, passes, assists, fouls drawn
 * with free throws, turnovers, and separate breakdowns for the screener and for other players. All
 * counters are uint, which is not CLS-compliant, and the assembly-wide CLSCompliant(false)
 * declared in this file is what allows these public uint members without compliance warnings.
 */
using System;
using Newtonsoft.Json;

[assembly: CLSCompliant(false)]
namespace LanvaLix.Basketball
{
	public class PickFeedEventReport : FeedEventReport
	{
		/// <summary>
		/// Every counter is unsigned, so a difference such as FgAttempt minus FgMade wraps around
		/// in an unchecked context if the result would be negative.
		/// </summary>
		public uint TotalPicks { get; set; }
		public uint PointsScored { get; set; }
		public uint Shot2Attempt { get; set; }
		public uint Shot2Made { get; set; }
		public uint Shot2PointsScored { get; set; }
		public uint Shot3Attempt { get; set; }
		public uint Shot3Made { get; set; }
		public uint Shot3PointsScored { get; set; }
		public uint Shot2Miss { get; set; }
		public uint Shot3Miss { get; set; }
		/// <summary>
		/// The FgAttempt, FgMade and FgMiss totals are stored apart from the Shot2 and Shot3
		/// counters, and nothing here checks that, for example, FgMade equals Shot2Made plus
		/// Shot3Made.
		/// </summary>
		public uint FgAttempt { get; set; }
		public uint FgMade { get; set; }
		public uint FgMiss { get; set; }
		public uint Pass { get; set; }
		public uint PassToScreener { get; set; }
		public uint Assist2Attempt { get; set; }
		public uint Assist2Made { get; set; }
		public uint Assist2Miss { get; set; }
		public uint Assist2PointsScored { get; set; }
		public uint Assist3Attempt { get; set; }
		public uint Assist3Made { get; set; }
		public uint Assist3Miss { get; set; }
		public uint Assist3PointsScored { get; set; }
		/// <summary>
		/// The assist totals are likewise independent of the Assist2 and Assist3 fields.
		/// </summary>
		public uint AssistAttempt { get; set; }
		public uint AssistMade { get; set; }
		public uint AssistMiss { get; set; }
		public uint FoulDrawnWithFt { get; set; }
		public uint FoulDrawnWithFtPointsScored { get; set; }
		public uint ScreenerAssist2Attempt { get; set; }
		public uint ScreenerAssist2Made { get; set; }
		public uint ScreenerAssist2Miss { get; set; }
		public uint ScreenerAssist2PointsScored { get; set; }
		public uint ScreenerAssist3Attempt { get; set; }
		public uint ScreenerAssist3Made { get; set; }
		public uint ScreenerAssist3Miss { get; set; }
		public uint ScreenerAssist3PointsScored { get; set; }
		public uint ScreenerFoul { get; set; }
		public uint ScreenerTurnover { get; set; }
		public uint ScreenerPass { get; set; }
		public uint ScreenerPassPointsScored { get; set; }
		public uint OtherAssist2Attempt { get; set; }
		public uint OtherAssist2Made { get; set; }
		public uint OtherAssist2Miss { get; set; }
		public uint OtherAssist2PointsScored { get; set; }
		public uint OtherAssist3Attempt { get; set; }
		public uint OtherAssist3Made { get; set; }
		public uint OtherAssist3Miss { get; set; }
		public uint OtherAssist3PointsScored { get; set; }
		public uint Turnover { get; set; }		
	}
}
