namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one throwing report row: the ids it is grouped by and the throw dimensions.
    /// </summary>
    public class ThrowingReportId
    {
        public uint Idd { get; set; }
        public uint Leagueid { get; set; }
        public uint Seasonid { get; set; }
        public uint Competitionid { get; set; }
        public uint Teamid { get; set; }
        public uint Gameid { get; set; }
        public uint Playerid { get; set; }
        public int Trajectory { get; set; }
        public int ThrowType { get; set; }
        public int ThrowToPosition { get; set; }
        public int ThrowAccuracies { get; set; }
    }
}
