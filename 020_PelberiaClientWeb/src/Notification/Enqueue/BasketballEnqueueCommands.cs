/*
 * Posts basketball video commands to the notification service under "/basketball/enqueue". Its
 * single method joins UrlPath with "missinggamesvideo" and returns webApiClient's POST task with
 * the command as the body. Nothing is validated or awaited here.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix.Notification;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Client.Web.Notification.Enqueue
{
    public class BasketballEnqueueCommands : ReadOnlyCommands<QueueItem>, INotificationBasketballEnqueueCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;
                
        public BasketballEnqueueCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath
        {
            get { return settings.NotificationBaseAddress + "/basketball/enqueue"; }
        }

        /// <summary>
        /// The route segment has no hyphens, unlike the "missing-games-assets" segments used for
        /// baseball and softball.
        /// </summary>
        public Task EnqueueBasketballMissingGamesVideo(BasketballMissingGamesVideo command)
        {
            var uri = uriBuilder.Create(UrlPath, "missinggamesvideo");

            return webApiClient.Post(uri, command);
        }
    }
}
