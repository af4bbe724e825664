/*
 * Enqueues a notification about basketball games that are missing video.
 */
using System.Threading.Tasks;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationBasketballEnqueueCommands
    {
        Task EnqueueBasketballMissingGamesVideo(BasketballMissingGamesVideo command);
    }
}
