/*
 * Recording-only view of history, using the same Snapshot and BeginTransaction signatures as
 * IMultiLevelHistory.
 */
namespace Pelberia.Client;

public interface IHistoryActionsRecorder
{
    void Snapshot(Action undo, Action redo, string? batchId = null);
    IDisposable BeginTransaction(string? batchId = null);
}
