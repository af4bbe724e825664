namespace LanvaLix.Annotation
{
    /// <summary>
    /// Carries the integer seed stored for this data set.
    /// </summary>
    public class PtgSeedDataAnnotation : OperationsAnnotation
    {
        /// <summary>
        /// ptgdata seed
        /// </summary>
        public int Seed { get; set; }
    }
}
