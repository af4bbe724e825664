namespace LanvaLix.Encode
{
    /// <summary>
    /// Unknown is 0, so an unset source type is never taken as a file encode.
    /// </summary>
    public enum EncodeSourceType
    {
        /// <summary>
        /// Unknown source encoding type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Set if the source encoding type is of standard file encode
        /// </summary>
        FileEncode = 1,

        /// <summary>
        /// Set it the streaming source encoding type
        /// </summary>
        LiveEncode = 2,
        None = Unknown
    }
}
