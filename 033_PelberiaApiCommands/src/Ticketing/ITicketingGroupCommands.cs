using LanvaLix.Ticketing;

namespace Pelberia.Api.Commands.Ticketing
{
    public interface ITicketingGroupCommands : IReadWriteCommands<Group>
    {
    }
}
