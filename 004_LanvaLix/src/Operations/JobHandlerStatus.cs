namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining job handler status
    /// </summary>
    public enum JobHandlerStatus
    {
        /// <summary>
        /// Unknown job handler status
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Values are explicit and not in lifecycle order, for example Running is 5 while Stopped
        /// is 3.
        /// </summary>
        New = 1,

        Initialized = 2,

        Stopped = 3,

        Canceled = 4,

        Running = 5,

        Stopping = 6,

        Cancelling = 7,

        Disabled = 8,

        Terminated = 9
    }
}
