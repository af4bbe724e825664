/*
 * Groups ticket, group and template commands; every property has a setter, so callers can replace
 * each one after creation.
 */
namespace Pelberia.Api.Commands.Ticketing
{
    public interface ITicketingCommandsContainer
    {
        ITicketingTicketCommands Ticket { get; set; }
        ITicketingGroupCommands Group { get; set; }
        ITicketingTemplateCommands Template { get; set; }
    }
}
