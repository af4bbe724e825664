/*
 * Notification-service version of the shared ConfigCommands client; it adds nothing and hands the
 * base the notification base address, which is read once at construction.
 */
using Pelberia.Api.Commands.Config;
using Pelberia.Api.Commands.Notification;
using Pelberia.Client.Web.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Client.Web.Notification
{
    public class NotificationConfigCommands : ConfigCommands, INotificationConfigCommands
    {
        public NotificationConfigCommands(IWebApiClient webApiClient, IUriBuilder uriBuilder, IWebClientSettings settings)
            : base(webApiClient, uriBuilder, settings.NotificationBaseAddress)
        {
        }
    }
}
