namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for the events behind one cell of a event box score: the row's key, the statistic of the
    /// column and the query expression of the row.
    /// </summary>
    public class EventBoxscorePlaylistDescriptor : EventBoxscoreId
    {
        public EventBoxscoreStatistic statistic { get; set; }

        public string expression { get; set; }

        public EventBoxscorePlaylistDescriptor(EventBoxscoreId other, EventBoxscoreStatistic statistic, string expression)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;

            this.statistic = statistic;
            this.expression = expression;
        }
    }
}
