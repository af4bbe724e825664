namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one pitch box score row: the ids it is grouped by, with the pitch type and kind.
    /// </summary>
    public class PitchBoxscoreId
    {
        public uint Idd { get; set; }
        public uint Leagueid { get; set; }
        public uint Seasonid { get; set; }
        public uint Competitionid { get; set; }
        public uint Teamid { get; set; }
        public uint Gameid { get; set; }
        public uint Playerid { get; set; }
        public int Type { get; set; }
        public int Kind { get; set; }
    }
}
