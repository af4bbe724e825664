namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a throwing report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class ThrowingReportPlaylistDescriptor : ThrowingReportId
    {
        public ThrowingReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public ThrowingReportPlaylistDescriptor(ThrowingReportId other, ThrowingReportStatistic statistic, string expression)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;
            Trajectory = other.Trajectory;
            ThrowType = other.ThrowType;
            ThrowToPosition = other.ThrowToPosition;
            ThrowAccuracies = other.ThrowAccuracies;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
