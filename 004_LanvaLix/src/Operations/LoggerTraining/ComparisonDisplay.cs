namespace LanvaLix.Operations.LoggerTraining
{
    /// <summary>
    /// AllEvents is 0 and is the default.
    /// </summary>
    public enum ComparisonDisplay
    {
        /// <summary>
        /// all events
        /// </summary>
        AllEvents = 0,

        /// <summary>
        /// matching events
        /// </summary>
        OnlyMatchingEvents = 1,

        /// <summary>
        /// mismatched events
        /// </summary>
        OnlyNonMatchingEvents = 2
    }
}
