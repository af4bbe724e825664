namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one pickoff report row: the ids it is grouped by and the pickoff type.
    /// </summary>
    public class PickoffReportId
    {
        public uint Idd { get; set; }
        public uint Leagueid { get; set; }
        public uint Seasonid { get; set; }
        public uint Competitionid { get; set; }
        public uint Teamid { get; set; }
        public uint Gameid { get; set; }
        public uint Playerid { get; set; }
        public int Type { get; set; }
    }
}
