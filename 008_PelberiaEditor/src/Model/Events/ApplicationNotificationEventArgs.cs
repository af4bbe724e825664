using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Model.Events;

/// <summary>
/// Event args for application notification events.
/// </summary>
public class ApplicationNotificationEventArgs : EventArgs
{
    /// <summary>
    /// Unique identifier for this notification instance.
    /// </summary>
    public Guid Id { get; set; }
    
    /// <summary>
    /// Main message content for the notification.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Optional link for the notification; left null when it has no learn more target.
    /// </summary>
    public string LearnMoreUri { get; set; }

    /// <summary>
    /// Callback invoked when the notification is dismissed.
    /// </summary>
    public Func<Task> OnDismiss { get; init; }
    
}
