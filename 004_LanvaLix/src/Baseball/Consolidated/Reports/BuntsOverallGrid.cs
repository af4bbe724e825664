namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Counts of all bunts: showing bunt, offers, results and balls in play.
    /// </summary>
    public class BuntsOverallGrid
    {
        public int ShowingBunt { get; set; }
        public int Offer { get; set; }
        public int Result { get; set; }
        public int Bip { get; set; }
    }
}
