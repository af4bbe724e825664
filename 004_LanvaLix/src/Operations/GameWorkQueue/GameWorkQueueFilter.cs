namespace LanvaLix.Operations.GameWorkQueue
{
    /// <summary>
    /// An enumeration defining game work queue filters
    /// </summary>
    public enum GameWorkQueueFilter
    {
        /// <summary>
        /// AllJobs is 0, so an unset filter returns every job.
        /// </summary>
        AllJobs = 0,
        ActiveJobs = 1,
        ReadyJobs = 2
    }
}
