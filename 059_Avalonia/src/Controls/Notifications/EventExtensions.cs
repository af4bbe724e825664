namespace Avalonia.Controls.Notifications
{
    /// <summary>
    /// Events extensions helper class
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Expose a NotificationCard from a source as the RxNotificationCardEvents type
        /// for access to the event helpers
        /// </summary>
        /// <param name="item">An NotificationCard object</param>
        /// <returns>RxNotificationCardEvents event helper type</returns>
        public static RxNotificationCardEvents Events(this NotificationCard item)
        {
            // A new wrapper is built on every call, and each one keeps its own reference to the
            // card.
            return new RxNotificationCardEvents(item);
        }
    }
}
