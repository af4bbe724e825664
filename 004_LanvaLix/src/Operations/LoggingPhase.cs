namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining logging phases
    /// </summary>
    public enum LoggingPhase
    {
        /// <summary>
        /// Values are explicit. P1_5 is 6, so ordering by value does not follow phase order.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Phase 1
        /// </summary>
        P1 = 1,

        /// <summary>
        /// Phase 2
        /// </summary>
        P2 = 2,

        /// <summary>
        /// Phase 3
        /// </summary>
        P3 = 3,

        /// <summary>
        /// Phase 4
        /// </summary>
        P4 = 4,

        /// <summary>
        /// Phase 5
        /// </summary>
        P5 = 5,

        /// <summary>
        /// Phase 1.5
        /// The "storage" phase - A new phase with empty events between "Phase 1" and "Phase 2"
        /// </summary>
        P1_5 = 6,

        /// <summary>
        /// Computer Vision Quality Assurance
        /// Currently not a used job handler
        /// RunCVQA is no longer a logging job; it now happens on the encoder automatically
        /// </summary>
        CVQA = 7,

        // Named by the data builders and converters of 077.
        Ball = 8,
        Court = 9,
        Line = 10
    }
}
