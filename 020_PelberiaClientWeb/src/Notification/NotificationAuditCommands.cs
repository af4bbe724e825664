/*
 * Reads notification audit data over HTTP. It inherits the read-only operations of
 * ReadOnlyCommands<Audit> and overrides UrlPath with the audit route. It also adds a count of
 * attempts for one notification, fetched as a GET with the filter values in the query string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix.Notification;

namespace Pelberia.Client.Web.Notification
{
    public class NotificationAuditCommands : ReadOnlyCommands<Audit>, INotificationAuditCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public NotificationAuditCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.NotificationBaseAddress}/audit";

        public Task<long> GetAttemptCount(NotificationType type, string templateName, string contextualEntityId, string contextKey)
        {
            var path = uriBuilder.Create(UrlPath, "notification", "attempt-summary");

            // The enum goes by member name via ToString, and the strings are added as given, so a
            // null one becomes a null-valued entry.
            var query = new Dictionary<string, string>
            {
                ["type"] = type.ToString(),
                ["templateName"] = templateName,
                ["contextualEntityId"] = contextualEntityId,
                ["contextKey"] = contextKey
            };

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Get<long>(path);
        }
    }
}
