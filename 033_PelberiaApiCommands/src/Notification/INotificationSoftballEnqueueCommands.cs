/*
 * Enqueues softball notifications for missing game assets and for pending game assets, with the
 * same method names as the baseball enqueuer but softball command types.
 */
using System.Threading.Tasks;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationSoftballEnqueueCommands
    {
        Task EnqueueMissingGameAssets(SoftballMissingGamesAssets command);
        Task EnqueuePendingGameAssets(SoftballPendingGameAssets command);
    }
}
