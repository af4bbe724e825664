/*
 * Holds one reversible change as an undo and redo action pair, with optional names and batch id.
 * It stamps its creation time in UTC, which MultilevelHistory uses for its two-second batch merge
 * window.
 */
namespace Pelberia.Client.History;

public class UndoState
{
    public Action Undo { get; }
    public Action Redo { get; }
    public string? UndoName { get; }
    public string? RedoName { get; }
    public string? BatchId { get; }
    public DateTime Timestamp { get; }

    public UndoState(Action undo, Action redo, string? undoName = null, string? redoName = null, string? batchId = null)
    {
        Undo = undo ?? throw new ArgumentNullException(nameof(undo));
        Redo = redo ?? throw new ArgumentNullException(nameof(redo));
        UndoName = undoName;
        RedoName = redoName;
        BatchId = batchId;
        Timestamp = DateTime.UtcNow;
    }
}
