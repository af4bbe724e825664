/*
 * Collects the notification command objects for configuration, queueing, auditing, scheduling,
 * per-sport enqueueing, conference schedules and stalled uploads into one
 * INotificationCommandsContainer. Every property has a public setter. The constructor therefore
 * only supplies starting values, and any holder of the concrete class can replace a command object
 * later. Code that reads a property gets whatever was assigned last.
 */
using Pelberia.Api.Commands.Notification;

namespace Pelberia.Api.Commands.Notification
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="NotificationCommandsContainer"]/*'/>
    /// </summary>
    public class NotificationCommandsContainer : INotificationCommandsContainer
    {
        /// <inheritdoc/>
        public INotificationConfigCommands Config { get; set; }
        /// <inheritdoc/>
        public INotificationQueueCommands Queue { get; set; }
        /// <inheritdoc/>
        public INotificationAuditCommands Audit { get; set; }

        /// <inheritdoc/>
        public INotificationScheduleCommands Schedule { get; set; }

        /// <inheritdoc/>
        public INotificationBaseballEnqueueCommands BaseballEnqueue { get; set; }
        /// <inheritdoc/>
        public INotificationSoftballEnqueueCommands SoftballEnqueue { get; set; }

        /// <inheritdoc/>
        public INotificationBasketballEnqueueCommands BasketballEnqueue { get; set; }
        /// <summary>
        /// ConferenceSchedule and StalledUploads fall outside the Notification-prefixed interface
        /// names, but they are supplied and set the same way as the other properties.
        /// </summary>
        public IConferenceScheduleCommands ConferenceSchedule { get; set; }
        public IStalledUploadNotificationCommands StalledUploads { get; set; }

        /// <summary>
        /// Nine arguments, each stored in its matching property without a null check; because the
        /// properties have setters, these values can be overwritten after construction.
        /// </summary>
        public NotificationCommandsContainer(INotificationConfigCommands config,
            INotificationQueueCommands queue,
            INotificationAuditCommands audit,
            INotificationScheduleCommands schedule,
            INotificationBaseballEnqueueCommands baseballEnqueue,
            INotificationSoftballEnqueueCommands softballEnqueue,
            INotificationBasketballEnqueueCommands basketballEnqueue,
            IConferenceScheduleCommands conferenceSchedule,
            IStalledUploadNotificationCommands stalledUploads)
        {
            Config = config;
            Queue = queue;
            Audit = audit;
            Schedule = schedule;
            BaseballEnqueue = baseballEnqueue;
            SoftballEnqueue = softballEnqueue;
            BasketballEnqueue = basketballEnqueue;
            ConferenceSchedule = conferenceSchedule;
            StalledUploads = stalledUploads;
        }
    }
}
