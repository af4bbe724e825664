/*
 * Ticket audit kinds: assignee update at 1, status update at 2.
 */
namespace LanvaLix.Ticketing
{
    public enum AuditType
    {
        AssigneeUpdate = 1,
        StatusUpdate = 2,
    }
}
