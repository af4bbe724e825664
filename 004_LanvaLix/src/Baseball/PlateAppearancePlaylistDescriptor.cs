using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a plate appearance report: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class PlateAppearancePlaylistDescriptor : PitchReportId
    {
        public PlateAppearanceReportColumns statistic { get; set; }

        public string expression { get; set; }

        public EventType eventType { get; set; }

        public EventType[] EventTypes { get; set; }

        public PlateAppearancePlaylistDescriptor(PitchReportId other, PlateAppearanceReportColumns statistic, string expression, EventType eventType)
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
            this.eventType = eventType;
        }
    }
}
