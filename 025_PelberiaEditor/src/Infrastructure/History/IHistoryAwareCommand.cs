/*
 * Command that can be executed and then reversed through Undo.
 */
namespace Pelberia.Editor.Infrastructure.History;

public interface IHistoryAwareCommand
{
    void Execute();
    void Undo();
}
