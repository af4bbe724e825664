using Pelberia.Api.Commands.Config;

namespace Pelberia.Api.Commands.Notification
{
    /// <summary>
    /// Config values of the notification service.
    /// </summary>
    public interface INotificationConfigCommands : IConfigCommands
    {
    }
}
