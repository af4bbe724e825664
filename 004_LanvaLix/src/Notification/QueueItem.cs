using System;
using System.Collections.Generic;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Notification;

/// <summary>
/// Queued notification waiting to be sent, with retry limit, template, recipients and attachments.
/// </summary>
public class QueueItem : ApiEntity
{
    public string BatchId { get; set; }

    public DateTime StartDate { get; set; }

    /// <summary>
    /// Upper bound on retries for this item.
    /// </summary>
    public int MaxRetryCount { get; set; }

    public NotificationType Type { get; set; }

    public string TemplateName { get; set; }

    public string TemplateId { get; set; }

    public string ContextualEntityId { get; set; }

    public string ContextKey { get; set; }

    public object ContentParameters { get; set; }

    public List<string> Recipients { get; set; }

    public List<string> BccList { get; set; }

    public UserRef UserCreated { get; set; }

    public string FromName { get; set; }

    public string FromEmail { get; set; }

    /// <summary>
    /// Attachments are stored as document references, not inline bytes.
    /// </summary>
    public List<DocumentRef> Attachments { get; set; }

    public DispatcherType? DispatcherType { get; set; }

    /// <summary>
    /// HTML to send in place of rendering the template.
    /// </summary>
    public string PregeneratedHtml { get; set; }

    /// <summary>
    /// Overrides the subject parsed from the email template
    /// </summary>
    public string Subject { get; set; }

    /// <summary>
    /// Marks the item as one whose recipients are sent in chunks.
    /// </summary>
    public bool IsChunked { get; set; }
}
