namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one fielding report row: the ids it is grouped by and the fielding dimensions.
    /// </summary>
    public class FieldingReportId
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
        public int Trajectory { get; set; }
        public int HardSoft { get; set; }
        public int FieldingType { get; set; }
        public int FieldingExtraEffort { get; set; }
        public int FieldingDirections { get; set; }
    }
}
