/*
 * Ticket priorities from Low at 1 up to Critical at 4, so comparing values ranks them.
 */
namespace LanvaLix.Ticketing
{
    public enum TicketPriority
    {
        Low = 1,
        Medium = 2,
        High = 3,
        Critical = 4
    }
}
