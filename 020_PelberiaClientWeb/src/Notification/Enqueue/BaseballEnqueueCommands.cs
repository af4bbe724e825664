/*
 * Posts baseball game-asset commands to the notification service under "/baseball/enqueue", with
 * one method for each kind of command. Each call joins UrlPath with a fixed segment and returns
 * webApiClient's POST task without awaiting it. Any request failure therefore surfaces to whoever
 * awaits the returned task.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix.Notification;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Client.Web.Notification.Enqueue
{
    public class BaseballEnqueueCommands : ReadOnlyCommands<QueueItem>, INotificationBaseballEnqueueCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public BaseballEnqueueCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath
        {
            get { return settings.NotificationBaseAddress + "/baseball/enqueue"; }
        }

        /// <summary>
        /// Sends the command object as the body to ".../baseball/enqueue/missing-games-assets",
        /// with no checks on it here.
        /// </summary>
        public Task EnqueueMissingGameAssets(BaseballMissingGamesAssets command)
        {
            var uri = uriBuilder.Create(UrlPath, "missing-games-assets");

            return this.webApiClient.Post(uri, command);

        }

        /// <summary>
        /// Same shape as the missing-assets call, but targets "pending-game-assets". The softball
        /// commands use these same two segments under their own path.
        /// </summary>
        public Task EnqueuePendingGameAssets(BaseballPendingGameAssets command)
        {
            var uri = uriBuilder.Create(UrlPath, "pending-game-assets");

            return this.webApiClient.Post(uri, command);
        }
    }
}
