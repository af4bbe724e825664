/*
 * Enqueued notification for missing baseball game assets, tied to one game id.
 */
namespace LanvaLix.Notification.Enqueue
{
	public class BaseballMissingGamesAssets : EnqueueNotification
	{
		public string GameId { get; set; }
	}
}
