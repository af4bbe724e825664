namespace LanvaLix.Baseball.MergePlayer
{
    /// <summary>
    /// Represents the status of a player merge operation.
    /// </summary>
    public enum MergePlayerStatus
    {
        /// <summary>
        /// Merge has been queued but not yet started.
        /// </summary>
        Pending = 0,

        /// <summary>
        /// Merge operation is currently in progress.
        /// </summary>
        InProgress = 1,

        /// <summary>
        /// Merge completed successfully.
        /// </summary>
        Completed = 2,

        /// <summary>
        /// Merge failed due to an error.
        /// </summary>
        Failed = 3
    }
}
