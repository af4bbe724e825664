/*
 * Read and write commands for permission entities.
 */
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    public interface IPermissionsCommands : IReadWriteCommands<Permission>
    {
    }
}
