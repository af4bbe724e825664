namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a plate discipline report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class PlateDisciplineReportPlaylistDescriptor : PitchReportId
    {
        public PlateDisciplineReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public PlateDisciplineReportPlaylistDescriptor(PitchReportId other, PlateDisciplineReportStatistic statistic, string expression)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;
            Type = other.Type;
            Kind = other.Kind;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
