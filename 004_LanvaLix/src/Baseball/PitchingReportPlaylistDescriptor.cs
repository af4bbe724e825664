namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a pitching report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class PitchingReportPlaylistDescriptor : PitchingReportId
    {
        public PitchingReportStatistic statistic { get; set; }

        public string expression { get; set; }

        public PitchingReportPlaylistDescriptor(PitchingReportId other, PitchingReportStatistic statistic, string expression)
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
            ArmReleaseAngle = other.ArmReleaseAngle;
            MoundPosition = other.MoundPosition;
            PitchDelivery = other.PitchDelivery;
            PitcherLegKick = other.PitcherLegKick;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
