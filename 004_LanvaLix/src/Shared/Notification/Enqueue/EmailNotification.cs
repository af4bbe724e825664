using System.Collections.Generic;
using Newtonsoft.Json;
using LanvaLix.Notification;

namespace LanvaLix.Shared.Notification.Enqueue;

/// <summary>
/// Represents the content portion of email notifications
/// </summary>
public class EmailNotification
{
    public List<string> Recipients { get; set; }

    public string Subject { get; set; }

    public string FromName { get; set; }

    public string FromEmail { get; set; }

    public string Body { get; set; }
}
