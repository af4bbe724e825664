namespace LanvaLix.Encode
{
    /// <summary>
    /// Values are implicit, and Pending is 0, which is also the default.
    /// </summary>
    public enum RtmpStage
    {
        /// <summary>
        /// Initial state.
        /// </summary>
        Pending,

        /// <summary>
        /// Stream is ongoing.
        /// </summary>
        Streaming,

        /// <summary>
        /// Stream completed.
        /// The job is complete at this point
        /// </summary>
        Complete,

        /// <summary>
        /// An error occured.
        /// For more information please consult stream's
        /// <see cref="P:LanvaLix.Encode.Stream.Error"/>
        /// </summary>
        Failed
    }
}
