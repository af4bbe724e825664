namespace Pelberia.VideoPlayer.Core
{
    /// <summary>
    /// Defines the different types of log messages.
    /// </summary>
    public enum LogMessageType
    {
        /// <summary>
        /// Bit flags, so values can be combined into a filter, for example Info | Error is 9.
        /// </summary>
        None,
        Info = 1 << 0,
        Debug = 1 << 1,
        Trace = 1 << 2,
        Error = 1 << 3,
        Warning = 1 << 4,
    }
}
