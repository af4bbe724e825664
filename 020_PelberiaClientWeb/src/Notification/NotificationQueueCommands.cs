/*
 * Drives the notification queue over HTTP. It fetches the next batch of queued items, marks each
 * one dequeued or sent back for retry, reads an item's attachments and email chunks, and enqueues
 * new email notifications. Every URI starts from UrlPath, which is the notification base address
 * plus "/queue". State changes are sent as JSON strings built with Newtonsoft.Json. Binary content
 * is read raw and turned into lists by the AttachmentEx and EmailChunkEx helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix.Notification;
using Newtonsoft.Json;

namespace Pelberia.Client.Web.Notification
{
    public class NotificationQueueCommands : ReadOnlyCommands<QueueItem>, INotificationQueueCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public NotificationQueueCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath
        {
            get { return settings.NotificationBaseAddress + "/queue"; }
        }

        public Task<List<QueueItem>> GetNextQueuedItems(NotificationType? type = null, DateTime? startDate = null, string templateName = null, int? take = null)
        {
            var uri = uriBuilder.Create(UrlPath, "next");

            // Only the filters that were supplied become query parameters. With none supplied, the
            // dictionary stays empty and the request still goes to ".../queue/next".
            var parameters = new Dictionary<string, string>();
            if (type.HasValue)
            {
                parameters.Add("type", type.Value.ToString());
            }

            if (startDate.HasValue)
            {
                // The "s" format is the sortable pattern yyyy-MM-ddTHH:mm:ss and carries no time
                // zone part.
                parameters.Add("startDate", startDate.Value.ToString("s"));
            }

            // Template names that are only whitespace are dropped, just like null ones.
            if (!string.IsNullOrWhiteSpace(templateName))
            {
                parameters.Add("templateName", templateName);
            }

            if (take.HasValue)
            {
                parameters.Add("take", take.ToString());
            }

            uri = uriBuilder.AppendQueryParameters(uri, parameters.ToArray());

            return this.webApiClient.Get<List<QueueItem>>(uri);
        }

        public Task DequeueItem(string id, string resolvedTemplateId)
        {

            // Ids that are empty or only whitespace are rejected as if they were null, before any
            // request is made.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var uri = uriBuilder.Create(UrlPath, "dequeue");
            // The anonymous object produces JSON with the property names "id" and
            // "resolvedTemplateId". With Newtonsoft's default settings, a null resolvedTemplateId
            // is written out as null.
            var payload = JsonConvert.SerializeObject(new { id, resolvedTemplateId });

            return webApiClient.Put(uri, payload);
        }

        public Task RetryItem(string id, string resolvedTemplateId, string error)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var uri = uriBuilder.Create(UrlPath, "retry");
            // Uses the same payload as DequeueItem, plus an "error" property carrying the reason
            // for the retry.
            var payload = JsonConvert.SerializeObject(new { id, resolvedTemplateId, error });

            return webApiClient.Put(uri, payload);
        }

        public async Task<List<Attachment>> GetAttachments(string queueItemId)
        {
            var uri = uriBuilder.Create(UrlPath, "attachments", queueItemId);
            // The Data of the raw content is passed to AttachmentEx.ReadFromStream, which produces
            // the returned list.
            var content = await this.webApiClient.GetContent(uri);

            return AttachmentEx.ReadFromStream(content.Data);
        }

        public async Task<List<EmailChunk>> GetEmailChunks(string queueItemId)
        {
            var uri = uriBuilder.Create(UrlPath, "chunks", queueItemId);
            var content = await webApiClient.GetContent(uri);

            return EmailChunkEx.ReadFromStream(content.Data);
        }

        /// <summary>
        /// The notification is serialized to a JSON string here, and that string is posted as the
        /// body.
        /// </summary>
        public Task EnqueueEmailNotification(LanvaLix.Shared.Notification.Enqueue.EmailNotification emailNotification)
        {
            var uri = uriBuilder.Create(UrlPath, "enqueue/email");

            return webApiClient.Post(uri, JsonConvert.SerializeObject(emailNotification));
        }
    }
}
