namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Pitch counts for one pitch outcome, by pitch group.
    /// </summary>
    public class PitchingGrid
    {
        public int AllPitches { get; set; }
        public int Fastballs { get; set; }
        public int BreakingBalls { get; set; }
        public int OffSpeed { get; set; }
        public int Other { get; set; }
    }
}
