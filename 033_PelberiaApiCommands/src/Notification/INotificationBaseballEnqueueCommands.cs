/*
 * Enqueues baseball notifications for missing game assets and for pending game assets, each with
 * its own command type.
 */
using System.Threading.Tasks;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationBaseballEnqueueCommands
    {
        Task EnqueueMissingGameAssets(BaseballMissingGamesAssets command);
        Task EnqueuePendingGameAssets(BaseballPendingGameAssets command);
    }
}
