namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one hitting report row: the ids it is grouped by and the hitting dimensions.
    /// </summary>
    public class HittingReportId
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
        public int HandPosition { get; set; }
        public int Stride { get; set; }
        public int BatterLegKick { get; set; }
        public int SwingType { get; set; }
    }
}
