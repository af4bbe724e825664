using System.Collections.Generic;
namespace LanvaLix.Notification.Enqueue
{
	/// <summary>
	/// Base request for queuing a notification; subclasses add the data each notification kind
	/// needs.
	/// </summary>
	public class EnqueueNotification
	{
		public NotificationType Type { get; set; }

		/// <summary>
		/// 0 (zero) to never retry, default is 3
		/// </summary>
		public int MaxRetryCount { get; set; }

		/// <summary>
		/// A list of receipients for this notification
		/// </summary>
		public List<string> Recipients { get; set; }

		/// <summary>
		/// A user ID to override the notification sender reference
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// Overrides the automatically generated recipient list
		/// </summary>
		public bool OverrideGeneratedRecipientInput { get; set; }

		/// <summary>
		/// Defaults apply only when the parameterless constructor runs, so deserialized payloads
		/// missing these fields keep them.
		/// </summary>
		public EnqueueNotification()
		{
			this.MaxRetryCount = 3;
			// Email is the channel unless a caller sets Type explicitly.
			this.Type = NotificationType.Email;
		}
	}
}
