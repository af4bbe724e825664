namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a hitting report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class HittingReportPlaylistDescriptor : HittingReportId
    {
        public HittingReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public HittingReportPlaylistDescriptor(HittingReportId other, HittingReportStatistic statistic, string expression)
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
            HandPosition = other.HandPosition;
            Stride = other.Stride;
            BatterLegKick = other.BatterLegKick;
            SwingType = other.SwingType;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
