/*
 * Notification for a stalled upload; keeps the base email and three-retry defaults.
 */
namespace LanvaLix.Notification.Enqueue
{
	public class StalledUpload : EnqueueNotification
	{
	}
}
