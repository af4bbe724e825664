/*
 * Read and write commands for event video group entities.
 */
using LanvaLix.Assets;

namespace Pelberia.Api.Commands.Assets
{
    public interface IEventVideoGroupsCommands : IReadWriteCommands<EventVideoGroup>
    {
    }
}
