namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a pitch count report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class PitchReportPlaylistDescriptor : PitchCountReportId
    {
        public PitchReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public PitchReportPlaylistDescriptor(PitchCountReportId other, PitchReportStatistic statistic, string expression)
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
