namespace Pelberia.Api.Commands.Operations
{
    /// <summary>
    /// Game data commands of baseball.
    /// </summary>
    public interface IBaseballGameDataCommands : IBatballGameDataCommands
    {
    }

    /// <summary>
    /// Game data commands of softball.
    /// </summary>
    public interface ISoftballGameDataCommands : IBatballGameDataCommands
    {
    }
}
