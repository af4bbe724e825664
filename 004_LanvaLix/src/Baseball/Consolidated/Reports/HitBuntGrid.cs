namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Counts of one kind of bunt attempt for a hit.
    /// </summary>
    public class HitBuntGrid
    {
        public int ShowingBunt { get; set; }
        public int Attempt { get; set; }
        public int Bip { get; set; }
        public int Hit { get; set; }
        public int Other { get; set; }
    }
}
