/*
 * Enqueued notification for pending baseball game assets, tied to one game id.
 */
namespace LanvaLix.Notification.Enqueue
{
	public class BaseballPendingGameAssets : EnqueueNotification
	{
		public string GameId { get; set; }
	}
}
