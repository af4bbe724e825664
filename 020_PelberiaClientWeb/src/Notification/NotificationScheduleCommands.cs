/*
 * Gives read-only access to notification schedules through ReadOnlyCommands, pointing it at the
 * notification base address plus "/schedule". Its only addition to the base class is the UrlPath
 * override.
 */
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Transport;
using LanvaLix.Notification;

namespace Pelberia.Client.Web.Notification
{
    public class NotificationScheduleCommands : ReadOnlyCommands<Schedule>, INotificationScheduleCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;
       
        public NotificationScheduleCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Read on each access, so the base class's requests follow the current
        /// NotificationBaseAddress setting.
        /// </summary>
        protected override string UrlPath
        {
            get { return settings.NotificationBaseAddress + "/schedule"; }
        }
    }
}
