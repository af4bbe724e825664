namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Contact quality counts for one kind of ball in play.
    /// </summary>
    public class HittingGrid
    {
        public int AllBIP { get; set; }
        public int HardHit { get; set; }
        public int MediumHit { get; set; }
        public int SoftHit { get; set; }
        public int VerySoftHit { get; set; }
        public int OtherHit { get; set; }
    }
}
