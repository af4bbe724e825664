/*
 * Works the notification queue: it fetches queued items under optional filters, dequeues or
 * retries an item by id, loads an item's attachments and email chunks, and enqueues email
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Notification;
using LanvaLix.Shared.Notification.Enqueue;

namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationQueueCommands
    {
        /// <summary>
        /// All four filters are nullable and default to null, so each may be omitted.
        /// </summary>
        Task<List<QueueItem>> GetNextQueuedItems(NotificationType? type = null, DateTime? startDate = null, string templateName = null, int? take = null);
        Task DequeueItem(string id, string resolvedTemplateId);
        /// <summary>
        /// Takes the same ids as DequeueItem, plus an error string.
        /// </summary>
        Task RetryItem(string id, string resolvedTemplateId, string error);
        Task<List<Attachment>> GetAttachments(string queueItemId);
        Task<List<EmailChunk>> GetEmailChunks(string queueItemId);
        Task EnqueueEmailNotification(EmailNotification command);
    }
}
