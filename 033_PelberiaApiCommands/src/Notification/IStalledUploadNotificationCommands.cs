/*
 * Sends a notification for one stalled upload; the cancellation token is optional.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Notification.Enqueue;

namespace Pelberia.Api.Commands.Notification
{
    public interface IStalledUploadNotificationCommands
    {
        Task Notify(StalledUpload command, CancellationToken cancellationToken = default);
    }
}
