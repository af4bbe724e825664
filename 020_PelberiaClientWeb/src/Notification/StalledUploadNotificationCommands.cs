/*
 * Reports stalled uploads to the notification service by POSTing the command to UrlPath plus
 * "notify". The class stands alone rather than deriving from the command base classes, so it keeps
 * its own settings, client and URI builder. Its constructor takes settings first, unlike the other
 * command classes.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Client.Web.Notification
{
    public class StalledUploadNotificationCommands : IStalledUploadNotificationCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public StalledUploadNotificationCommands(IWebClientSettings settings, IWebApiClient webApiClient, IUriBuilder uriBuilder)
        {
            this.settings = settings;
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }

        protected string UrlPath
        {
            get { return settings.NotificationBaseAddress + "/stalled-upload"; }
        }

        /// <summary>
        /// The caller's cancellation token is passed through to the POST, and the returned task is
        /// not awaited here.
        /// </summary>
        public Task Notify(StalledUpload command, CancellationToken cancellationToken = new CancellationToken())
        {
            var uri = uriBuilder.Create(UrlPath, "notify");

            return webApiClient.Post(uri, command, cancellationToken);
        }
    }
}
