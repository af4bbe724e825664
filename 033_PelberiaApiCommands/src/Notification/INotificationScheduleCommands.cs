/*
 * Read-only commands for notification schedule entities.
 */
using LanvaLix.Notification;

namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationScheduleCommands : IReadOnlyCommands<Schedule>
    {
    }
}
