namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Counts of one kind of sacrifice bunt attempt.
    /// </summary>
    public class SacrificeBuntGrid
    {
        public int ShowingBunt { get; set; }
        public int Attempt { get; set; }
        public int Bip { get; set; }
        public int Success { get; set; }
        public int Other { get; set; }
    }
}
