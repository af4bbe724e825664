/*
 * Read and write commands for local capture event entities.
 */
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface ILocalCaptureEventCommands : IReadWriteCommands<LocalCaptureEvent>
    {
    }
}
