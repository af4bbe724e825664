namespace LanvaLix.Notification
{
    /// <summary>
    /// An enumeration defining dispatcher types enum
    /// </summary>
    public enum DispatcherType
    {
        /// <summary>
        /// Dispatcher Template
        /// </summary>
        DispatcherTemplate = 1,

        /// <summary>
        /// Html
        /// </summary>
        Html = 2,

        /// <summary>
        /// No-Op
        /// </summary>
        NoOp = 3
    }
}
