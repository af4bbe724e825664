namespace LanvaLix.Notification
{
    /// <summary>
    /// An enumeration defining notificaton types enum
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Email
        /// </summary>
        Email = 1,

        /// <summary>
        /// No-Op
        /// </summary>
        NoOp = 2
    }
}
