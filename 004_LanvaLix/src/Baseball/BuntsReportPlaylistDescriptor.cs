namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a bunts report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class BuntsReportPlaylistDescriptor : BuntsReportId
    {
        public BuntsReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public BuntsReportPlaylistDescriptor(BuntsReportId other, BuntsReportStatistic statistic, string expression)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;
            Outs = other.Outs;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
