/*
 * Defines the ticketing data shapes: tickets with their comments, audit trail and links to other
 * documents, the templates and groups that classify them, user notifications, and a filter for
 * listing tickets. A ticket carries its template, group, job type, priority and status, and its
 * audit entries record who changed a value, from what and to what. SecurityUserRef is an alias for
 * the security namespace's user reference.
 */
namespace LanvaLix.Ticketing
{
    using System;
    using System.Collections.Generic;
    using SecurityUserRef = LanvaLix.Security.UserRef;

    /// <summary>
    /// Previous and new values are typed as object, so one audit entry shape can record a change to
    /// a field of any type.
    /// </summary>
    public class TicketAudit
    {
        public DateTime Updated { get; set; }

        public AuditType Type { get; set; }

        public Security.UserRef Author { get; set; }

        public object PreviousValue { get; set; }
        public object NewValue { get; set; }
    }

    /// <summary>
    /// Author and target each have both a user slot and a group slot, so a comment can come from or
    /// be aimed at either.
    /// </summary>
    public class Comment
    {
        public string Id { get; set; }

        public DateTime CreationDate { get; set; }

        public string Message { get; set; }

        public SecurityUserRef AuthorUser { get; set; }
        public MonikerRef AuthorGroup { get; set; }
        public MonikerRef TargetGroup { get; set; }
        public SecurityUserRef TargetUser { get; set; }
    }

    /// <summary>
    /// A group is itself a moniker reference and also a stored document, so the same object serves
    /// as both; it adds an address and a flag for mail on new tickets.
    /// </summary>
    public class Group : MonikerRef, IApiEntity, IDocument
    {
        public string Email { get; set; }
        public bool SendEmailOnNewTickets { get; set; }
        public DateTime Updated { get; set; }
        public OwnerRef Owner { get; set; }
        public bool Internal { get; set; }
    }

    public class Notification : ApiEntity
    {
        public SecurityUserRef TargetUser { get; set; }
        public SecurityUserRef CreatedBy { get; set; }
        public string Message { get; set; }
        public string TicketName { get; set; }
        public bool IsRead { get; set; }
    }

    /// <summary>
    /// Filter fields for a ticket list request: lists of values to match, Skip and Take for paging,
    /// an update time, and flags for checked-out or invalid tickets.
    /// </summary>
    public class GetTicketList
    {
        public IList<string> Assignees { get; set; }
        public IList<string> Creators { get; set; }
        public IList<string> Templates { get; set; }
        public IList<TicketEntityLinkType> LinkTypes { get; set; }
        public IList<DocumentRef> Links { get; set; }
        public IList<TicketPriority> Priorities { get; set; }
        public IList<string> Groups { get; set; }
        public IList<TicketStatus> Statuses { get; set; }
        public IList<LanvaLix.Operations.JobType> JobTypes { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public DateTime? Updated { get; set; }
        public string GameId { get; set; }
        public LanvaLix.TurnstileType? PurchaseItemType { get; set; }
        public bool IncludeCheckedOut { get; set; }
        public bool ReturnInvalidTickets { get; set; }
    }

    public class Template : ApiEntity
    {
        public string Name { get; set; }
        public string Abbr { get; set; }
        public string Description { get; set; }
        public IList<LanvaLix.Operations.JobType> JobTypes { get; set; }
        public MonikerRef Group { get; set; }
        public BasicMonikerRef Sport { get; set; }
        public int TicketCounter { get; set; }
    }

    public class Ticket : ApiEntity
    {
        public DateTime CreationDate { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Number is an integer and FullNumber a separate string; both are stored as given and
        /// neither is derived in this class.
        /// </summary>
        public int Number { get; set; }

        public string FullNumber { get; set; }

        public string Description { get; set; }
        public SecurityUserRef Creator { get; set; }
        public SecurityUserRef Assignee { get; set; }
        public TicketStatus Status { get; set; }
        public IList<TicketEntityLink> Links { get; set; }
        public Template Template { get; set; }
        public MonikerRef Group { get; set; }
        public LanvaLix.Operations.JobType JobType { get; set; }
        public TicketPriority Priority { get; set; }
        public DateTime? ClosedDate { get; set; }
        public IList<TicketAudit> Audit { get; set; }
        public IList<Comment> Comments { get; set; }
    }

    /// <summary>
    /// Links a ticket to any document, typed by the kind of link.
    /// </summary>
    public class TicketEntityLink
    {
        public DocumentRef Entity { get; set; }
        public TicketEntityLinkType Type { get; set; }
    }

    /// <summary>
    /// Ticketing settings holding a comment notification template and a default group for loggers.
    /// </summary>
    public class TicketingContext : ApiEntity
    {
        public string CommentNotificationTemplate { get; set; }

        public MonikerRef DefaultLoggerGroup { get; set; }
    }
}
