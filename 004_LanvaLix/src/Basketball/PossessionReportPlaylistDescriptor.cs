/*
 * Playlist request built on a possession report id. It carries the same ids and play slots, plus a
 * statistic, a filter expression and sort keys. The constructors and Combine copy fields one at a
 * time from another id or descriptor, so Idd, the league to player ids and Plays0–Plays4 always
 * move together. LineupIds and Sort are not among the copied fields.
 */
namespace LanvaLix.Basketball
{
	public class PossessionReportPlaylistDescriptor : PossessionReportId
    {
		public FiltrationStatistic Statistic { get; set; }
		
		public string Expression { get; set; }

		public string[] Sort { get; set; }

		public PossessionReportPlaylistDescriptor()
		{
		}

		/// <summary>
		/// Copies the ids and play slots from a plain report id, then sets the given statistic and
		/// expression.
		/// </summary>
		public PossessionReportPlaylistDescriptor(PossessionReportId other, FiltrationStatistic statistic, string expression)
		{
			Idd = other.Idd;
			Leagueid = other.Leagueid;
			Seasonid = other.Seasonid;
			Compid = other.Compid;
			Teamid = other.Teamid;
			Gameid = other.Gameid;
			Playerid = other.Playerid;
			Plays0 = other.Plays0;
			Plays1 = other.Plays1;
			Plays2 = other.Plays2;
			Plays3 = other.Plays3;
			Plays4 = other.Plays4;
			Statistic = statistic;
			Expression = expression;
		}

		/// <summary>
		/// Copies ids, play slots and the expression from another descriptor but takes a new
		/// statistic, so one scope can be reused across statistics.
		/// </summary>
		public PossessionReportPlaylistDescriptor(PossessionReportPlaylistDescriptor other, FiltrationStatistic statistic)
		{
			Idd = other.Idd;
			Leagueid = other.Leagueid;
			Seasonid = other.Seasonid;
			Compid = other.Compid;
			Teamid = other.Teamid;
			Gameid = other.Gameid;
			Playerid = other.Playerid;
			Plays0 = other.Plays0;
			Plays1 = other.Plays1;
			Plays2 = other.Plays2;
			Plays3 = other.Plays3;
			Plays4 = other.Plays4;
			Statistic = statistic;
			Expression = other.Expression;
		}

		/// <summary>
		/// Overwrites ids, play slots and expression with the other descriptor's values while
		/// keeping this descriptor's Statistic. For example, a descriptor for statistic X combined
		/// with one scoped to another team takes that team's ids and expression but still reports
		/// X.
		/// </summary>
		public void Combine(PossessionReportPlaylistDescriptor other)
		{
			Idd = other.Idd;
			Leagueid = other.Leagueid;
			Seasonid = other.Seasonid;
			Compid = other.Compid;
			Teamid = other.Teamid;
			Gameid = other.Gameid;
			Playerid = other.Playerid;
			Plays0 = other.Plays0;
			Plays1 = other.Plays1;
			Plays2 = other.Plays2;
			Plays3 = other.Plays3;
			Plays4 = other.Plays4;
			Expression = other.Expression;
		}

		/// <summary>
		/// Prints only the statistic, so descriptors that share a statistic but differ in scope
		/// print the same text.
		/// </summary>
		public override string ToString()
		{
			return Statistic.ToString();
		}
	}
}
