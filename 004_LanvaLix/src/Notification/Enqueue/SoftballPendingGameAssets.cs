/*
 * Enqueued notification for pending softball game assets, tied to one game id.
 */
namespace LanvaLix.Notification.Enqueue
{
	public class SoftballPendingGameAssets : EnqueueNotification
	{
		public string GameId { get; set; }
	}
}
