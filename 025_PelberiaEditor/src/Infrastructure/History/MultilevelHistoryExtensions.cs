/*
 * Records commands and whole batches into a multilevel history as undo/redo pairs.
 */
using Pelberia.Client.History;

namespace Pelberia.Editor.Infrastructure.History;

public static class MultilevelHistoryExtensions
{
    public static void BatchSnapshot(this MultilevelHistory history, BatchHistory batch)
    {
        if (batch is null) throw new ArgumentNullException(nameof(batch));

        // The whole batch becomes one history step: undoing it undoes every step in the batch, and
        // redoing it redoes them all.
        history.Snapshot(batch.BatchUndo, batch.BatchRedo);
    }

    public static MultilevelHistory AddCommand(this MultilevelHistory history, IHistoryAwareCommand historyAwareCommand)
    {
        if (historyAwareCommand is null) throw new ArgumentNullException(nameof(historyAwareCommand));

        // The command runs first and is recorded only afterwards, so an exception from Execute
        // leaves the history unchanged.
        historyAwareCommand.Execute();
        history.Snapshot(historyAwareCommand.Undo, historyAwareCommand.Execute);
        return history;
    }

    /// <summary>
    /// This overload returns the batch type, so chained calls keep working on the BatchHistory.
    /// </summary>
    public static BatchHistory AddCommand(this BatchHistory history, IHistoryAwareCommand historyAwareCommand)
    {
        if (historyAwareCommand is null) throw new ArgumentNullException(nameof(historyAwareCommand));

        historyAwareCommand.Execute();
        history.Snapshot(historyAwareCommand.Undo, historyAwareCommand.Execute);
        return history;
    }
}
