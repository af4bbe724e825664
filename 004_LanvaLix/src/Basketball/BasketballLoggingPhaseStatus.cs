namespace LanvaLix.Basketball
{
    /// <summary>
    /// Represents the status of a logging phase within a chain.
    /// </summary>
    public enum BasketballLoggingPhaseStatus
    {
        /// <summary>
        /// Logging phase is not started yet.
        /// </summary>
        NotStarted = 0,
        
        /// <summary>
        /// Logging phase is currently in progress.
        /// </summary>
        InProgress = 1,
        
        /// <summary>
        /// Logging phase has been completed successfully.
        /// </summary>
        Completed = 2,
        
        /// <summary>
        /// Logging phase has failed.
        /// </summary>
        Failed = 3,
        
        /// <summary>
        /// Logging phase is NOT part of the logging chain.
        /// </summary>
        NotInChain = 4
    }
}
