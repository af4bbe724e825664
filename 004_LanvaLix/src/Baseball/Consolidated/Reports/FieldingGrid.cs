/*
 * Fielding counts for one kind of ball in play, held as plain ints that read 0 when unset.
 */
namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Fielding counts for one kind of ball in play.
    /// </summary>
    public class FieldingGrid
    {
        public int AllFieldingTouches { get; set; }
        /// <summary>
        /// BipOut and BipSafe each head a group of narrower counts below them, and nothing checks
        /// that a group adds up to its head.
        /// </summary>
        public int BipOut { get; set; }
        public int AllOut { get; set; }
        public int FCOut { get; set; }
        public int Sacrifice { get; set; }
        public int DoubleOrTriplePlay { get; set; }
        public int OtherOut { get; set; }
        public int BipSafe { get; set; }
        public int Hits { get; set; }
        public int FCSafe { get; set; }
        public int FieldingErrors { get; set; }
        public int OtherSafe { get; set; }
    }
}
