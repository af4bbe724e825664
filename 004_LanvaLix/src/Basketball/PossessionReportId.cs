/*
 * Extends PbpReportId with five play slots and a list of lineup ids.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
	public class PossessionReportId : PbpReportId
	{
		public int Plays0 { get; set; }

		public int Plays1 { get; set; }

		public int Plays2 { get; set; }

		public int Plays3 { get; set; }

		public int Plays4 { get; set; }

		public List<uint> LineupIds { get; set; }
	}
}
