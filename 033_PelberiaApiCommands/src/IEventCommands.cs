using LanvaLix;

namespace Pelberia.Api.Commands
{
    /// <summary>
    /// Read and write commands of one kind of sport event.
    /// </summary>
    public interface IEventCommands<T> : IReadWriteCommands<T> where T : class, IApiEntity
    {
    }
}
