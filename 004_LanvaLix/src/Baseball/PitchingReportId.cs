namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one pitching report row: the ids it is grouped by and the delivery dimensions.
    /// </summary>
    public class PitchingReportId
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
        public int ArmReleaseAngle { get; set; }
        public int MoundPosition { get; set; }
        public int PitchDelivery { get; set; }
        public int PitcherLegKick { get; set; }
    }
}
