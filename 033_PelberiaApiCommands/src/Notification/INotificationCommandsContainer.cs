/*
 * Groups the notification command interfaces, from config and queue handling to the sport-specific
 * enqueuers and stalled uploads.
 */
namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationCommandsContainer
    {
        /// <summary>
        /// Every property here has a setter, unlike the editor, encode and mobile containers, so a
        /// command set can be replaced after construction.
        /// </summary>
        INotificationConfigCommands Config { set; get; }
        INotificationQueueCommands Queue { set; get; }
        INotificationAuditCommands Audit { set; get; }
        INotificationScheduleCommands Schedule { set; get; }
        INotificationBaseballEnqueueCommands BaseballEnqueue { set; get; }
        INotificationSoftballEnqueueCommands SoftballEnqueue { set; get; }
        INotificationBasketballEnqueueCommands BasketballEnqueue { set; get; }
        IConferenceScheduleCommands ConferenceSchedule { set; get; }
        IStalledUploadNotificationCommands StalledUploads { set; get; }
    }
}
