/*
 * Notification for missing basketball game video; keeps the base email and three-retry defaults.
 */
namespace LanvaLix.Notification.Enqueue
{
	public class BasketballMissingGamesVideo : EnqueueNotification
	{
	}
}
