namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one practice event box score row: the ids it is grouped by (a practice has no game or competition).
    /// </summary>
    public class PracticeEventBoxScoreId
    {
        public uint Idd { get; set; }
        public uint Leagueid { get; set; }
        public uint Seasonid { get; set; }
        public uint Teamid { get; set; }
        public uint Playerid { get; set; }
    }
}
