namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining operations to update logged events count for game
    /// </summary>
    public enum UpdateLoggedEventsCountOperation
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Increment
        /// </summary>
        Increment = 1,

        /// <summary>
        /// Decrement
        /// </summary>
        Decrement = 2
    }
}
