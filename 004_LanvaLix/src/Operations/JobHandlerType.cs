namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining job handler type
    /// </summary>
    public enum JobHandlerType
    {
        /// <summary>
        /// Unknown is 0 and the values are explicit.
        /// </summary>
        Unknown = 0,
 
        DvdEncoding = 1,

        TvEncoding = 2,

        LiveStreamEncoding = 3,

        FileEncoding = 4,

        None = Unknown
    }
}
