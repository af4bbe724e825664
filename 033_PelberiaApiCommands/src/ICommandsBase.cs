namespace Pelberia.Api.Commands
{
    /// <summary>
    /// Marks a command group by the entity type it serves.
    /// </summary>
    public interface ICommandsBase<T>
    {
    }
}
