/*
 * Extends the generic read-write commands for Ticket with filtered listing, commenting and status
 * changes; none of these four members takes a CancellationToken.
 */
using LanvaLix;
using LanvaLix.Ticketing;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Ticketing
{
    public interface ITicketingTicketCommands : IReadWriteCommands<Ticket>
    {
        Task<PagedResponse<Ticket>> GetFiltered(GetTicketList filter);
        Task<PagedResponse<Ticket>> GetFilteredExtended(GetTicketList filter);
        Task AddComment(string id, Comment comment);
        Task SetTicketStatus(string id, TicketStatus status);
    }
}
