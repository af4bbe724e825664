/*
 * Enqueued notification for missing softball game assets, tied to one game id.
 */
namespace LanvaLix.Notification.Enqueue
{
	public class SoftballMissingGamesAssets : EnqueueNotification
	{
		public string GameId { get; set; }
	}
}
