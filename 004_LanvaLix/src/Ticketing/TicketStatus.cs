/*
 * Ticket statuses numbered 1 to 6; the default 0 matches no member.
 */
namespace LanvaLix.Ticketing
{
    public enum TicketStatus
    {
        Created = 1,
        Open = 2,
        InProgress = 3,
        NeedMoreInfo = 4,
        Done = 5,
        Closed = 6
    }
}
