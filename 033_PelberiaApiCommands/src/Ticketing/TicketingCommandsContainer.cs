/*
 * Groups the ticket, group and template command objects into one ITicketingCommandsContainer. The
 * constructor sets each of them, but the properties have public setters, so code with the concrete
 * class can replace any of them later and readers get the latest assignment.
 */
namespace Pelberia.Api.Commands.Ticketing
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="TicketingCommandsContainer"]/*'/>
    /// </summary>
    public class TicketingCommandsContainer : ITicketingCommandsContainer
    {
        /// <inheritdoc/>
        public ITicketingTicketCommands Ticket { get; set; }
        /// <inheritdoc/>
        public ITicketingGroupCommands Group { get; set; }
        /// <inheritdoc/>
        public ITicketingTemplateCommands Template { get; set; }

        public TicketingCommandsContainer(ITicketingTicketCommands ticket,
            ITicketingGroupCommands group,
            ITicketingTemplateCommands template)
        {
            Ticket = ticket;
            Group = group;
            Template = template;
        }
    }
}
