/*
 * Wraps a pair of delegates as a command with execute and undo, built only through Create. Both
 * delegates are required, and a null one throws at creation.
 */
namespace Pelberia.Editor.Infrastructure.History;

public class HistoryAwareCommand : IHistoryAwareCommand
{
    private readonly Action _doAction;
    private readonly Action _undoAction;

    private HistoryAwareCommand(Action doAction, Action undoAction)
    {
        _doAction = doAction ?? throw new ArgumentNullException(nameof(doAction));
        _undoAction = undoAction ?? throw new ArgumentNullException(nameof(undoAction));
    }

    public void Execute()
    {
        // History uses Execute as the redo step, so this delegate runs again on every redo and
        // must be repeatable.
        _doAction();
    }

    public void Undo()
    {
        _undoAction();
    }

    public static IHistoryAwareCommand Create(Action doAction, Action undoAction) => new HistoryAwareCommand(doAction, undoAction);
}
