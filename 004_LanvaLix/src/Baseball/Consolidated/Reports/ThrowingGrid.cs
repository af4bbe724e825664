namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Throw counts for one throw outcome, by where the throw went.
    /// </summary>
    public class ThrowingGrid
    {
        public int AllThrows { get; set; }
        public int ToFirstBase { get; set; }
        public int ToSecondBase { get; set; }
        public int ToThirdBase { get; set; }
        public int ToHome { get; set; }
        public int ToCutoff { get; set; }
    }
}
