namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a pitch summary report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class PitchSummaryPlaylistDescriptor : PitchReportId
    {
        public PitchSummaryReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public PitchSummaryPlaylistDescriptor(PitchReportId other, PitchSummaryReportStatistic statistic, string expression)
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
