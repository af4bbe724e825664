/*
 * Triggers scheduling of report uploads on the notification service's conference-schedule route;
 * the constructor stores the settings, HTTP client and URI builder that the single call uses.
 */
#region

using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix;

#endregion

namespace Pelberia.Client.Web.Notification
{
    public class ConferenceScheduleCommands : IConferenceScheduleCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ConferenceScheduleCommands(IWebClientSettings settings, IWebApiClient webApiClient, IUriBuilder uriBuilder)
        {
            this.settings = settings;
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }

        protected string UrlPath => $"{settings.NotificationBaseAddress}/conference-schedule";

        public Task ScheduleUploadReports(CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "schedule");

            // The body is an empty string and no query is added, so the path ending in schedule is
            // the whole request; the task carries no result.
            return webApiClient.Post(path, string.Empty, cancellationToken);
        }
    }
}
