namespace LanvaLix.Encode
{
    /// <summary>
    /// Values are implicit. Unknown is 0 and the stop states come after Ready, so new statuses must
    /// be appended to keep stored values.
    /// </summary>
    public enum EncodeJobStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// New
        /// </summary>
        New,

        /// <summary>
        /// Claimed
        /// </summary>
        Claimed,

        /// <summary>
        /// Running
        /// </summary>
        Running,

        /// <summary>
        /// Pending
        /// </summary>
        Pending,

        /// <summary>
        /// Cancelled
        /// </summary>
        Cancelled,
        
        /// <summary>
        /// Failed
        /// </summary>
        Failed,

        /// <summary>
        /// Completed
        /// </summary>
        Completed,
        
        /// <summary>
        /// Ready
        /// </summary>
        Ready,

        /// <summary>
        /// Stop requested
        /// each client should ensure to stop latest encode job
        /// </summary>
        StopRequested,

        /// <summary>
        /// Stop request claimed
        /// each client should ensure to stop latest encode job
        /// </summary>
        StopRequestClaimed,

        /// <summary>
        /// Stop request executed
        /// </summary>
        StopRequestExecuted,

        FailedStoppedByUser
    }
}
