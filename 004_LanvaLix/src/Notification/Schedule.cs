/*
 * Pairs a notification type and template with a schedule expression string.
 */
using System;

namespace LanvaLix.Notification;

public class Schedule : ApiEntity
{
    public NotificationType Type { get; set; }

    public string TemplateName { get; set; }

    public string TemplateId { get; set; }

    public string ScheduleExpression { get; set; }
}
