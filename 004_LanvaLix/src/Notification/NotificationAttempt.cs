/*
 * Records one try at sending a notification: when it was made, the template used, its parameters
 * and its recipients.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Notification;

public class NotificationAttempt
{
    public DateTime Created { get; set; }

    public string TemplateId { get; set; }

    public object ContentParameters { get; set; }

    public List<string> Recipients { get; set; }
}
