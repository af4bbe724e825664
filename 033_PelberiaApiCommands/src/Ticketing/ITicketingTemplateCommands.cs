using LanvaLix.Ticketing;

namespace Pelberia.Api.Commands.Ticketing
{
    public interface ITicketingTemplateCommands : IReadWriteCommands<Template>
    {
    }
}
