namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a fielding report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class FieldingReportPlaylistDescriptor : FieldingReportId
    {
        public FieldingReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public FieldingReportPlaylistDescriptor(FieldingReportId other, FieldingReportStatistic statistic, string expression)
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
            Trajectory = other.Trajectory;
            HardSoft = other.HardSoft;
            FieldingType = other.FieldingType;
            FieldingExtraEffort = other.FieldingExtraEffort;
            FieldingDirections = other.FieldingDirections;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
