namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a pickoff report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class PickoffReportPlaylistDescriptor : PickoffReportId
    {
        public PickoffReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public PickoffReportPlaylistDescriptor(PickoffReportId other, PickoffReportStatistic statistic, string expression)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;
            Type = other.Type;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
