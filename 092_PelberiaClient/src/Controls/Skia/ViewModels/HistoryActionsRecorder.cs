/*
 * Forwards snapshots and transactions to whichever multi-level history is current.
 * SetCurrentRecorder retargets later calls, while a transaction already begun stays with the
 * history that returned it.
 */
using System;
using Pelberia.Client.History;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public class HistoryActionsRecorder : IHistoryActionsRecorder
{
    public IMultiLevelHistory CurrentRecorder { get; private set; }

    public void SetCurrentRecorder(IMultiLevelHistory history)
    {
        CurrentRecorder = history;
    }

    public HistoryActionsRecorder(IMultiLevelHistory history)
    {
        CurrentRecorder = history;
    }

    public void Snapshot(Action undo, Action redo, string batchId = null)
    {
        CurrentRecorder.Snapshot(undo, redo, batchId);
    }

    public IDisposable BeginTransaction(string batchId = null)
    {
        return CurrentRecorder.BeginTransaction(batchId);
    }
}
