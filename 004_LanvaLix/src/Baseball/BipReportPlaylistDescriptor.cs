namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a ball-in-play report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class BipReportPlaylistDescriptor : PitchReportId
    {
        public BipReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public BipReportPlaylistDescriptor(PitchReportId other, BipReportStatistic statistic, string expression)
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
