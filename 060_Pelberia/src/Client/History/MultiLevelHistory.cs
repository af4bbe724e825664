/*
 * Keeps bounded undo and redo stacks of paired actions. Callers record changes through Snapshot,
 * either directly or inside nested transactions that combine into one entry when the outermost
 * scope is disposed. Push then merges the change into the last entry of the same batch or appends
 * it, trimming to MaxLevel. Undo and Redo move entries between two observable lists, whose counts
 * drive CanUndo and CanRedo.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;

namespace Pelberia.Client.History;

public class MultilevelHistory : ReactiveObject, IMultiLevelHistory, IDisposable
{
    /// <summary>
    /// When true, Snapshot drops incoming changes; Undo and Redo set it while replaying, so
    /// Snapshot calls made by the replayed action are not recorded.
    /// </summary>
    private bool _isPaused;
    /// <summary>
    /// Counts open BeginTransaction scopes. Only the outermost scope sets the batch id and clears
    /// buffered steps, and only a return to zero commits them.
    /// </summary>
    private int _transactionDepth = 0;
    private string? _transactionBatchId;
    private readonly ObservableAsPropertyHelper<bool> _canUndo;
    private readonly ObservableAsPropertyHelper<bool> _canRedo;

    public int MaxLevel { get; set; } = 10;
    public bool CanUndo => _canUndo.Value;
    public bool CanRedo => _canRedo.Value;

    public bool IsPaused
    {
        get => _isPaused;
        set => this.RaiseAndSetIfChanged(ref _isPaused, value);
    }

    public void Pause()
    {
        IsPaused = true;
    }

    /// <summary>
    /// _undos and _redos come from field initializers, which run before this body even though they
    /// are declared below. Counts are observed on the given scheduler, or on the main-thread
    /// scheduler by default, so CanUndo and CanRedo change only when that scheduler runs.
    /// </summary>
    public MultilevelHistory(IScheduler? scheduler = null)
    {
        _canUndo = _undos.CountChanged
            .Select(count => count > 0)
            .ToProperty(this, history => history.CanUndo, scheduler: scheduler ?? RxApp.MainThreadScheduler);

        _canRedo = _redos.CountChanged
            .Select(count => count > 0)
            .ToProperty(this, history => history.CanRedo, scheduler: scheduler ?? RxApp.MainThreadScheduler);
    }
    
    private readonly SourceList<UndoState> _undos = new();
    private readonly SourceList<UndoState> _redos = new();
    private readonly List<(Action Undo, Action Redo)> _transactionSteps = new();

    public void Snapshot(Action undo, Action redo, string? batchId = null)
    {
        ArgumentNullException.ThrowIfNull(undo);
        ArgumentNullException.ThrowIfNull(redo);

        if (IsPaused)
        {
            return;
        }

        // Inside a transaction this batchId is ignored; the combined entry uses the id from the
        // outermost BeginTransaction.
        if (_transactionDepth > 0)
        {
            _transactionSteps.Add((undo, redo));
            return;
        }

        Push(undo, redo, batchId);
    }

    public IDisposable BeginTransaction(string? batchId = null)
    {
        // Nested calls only deepen the count, so their batchId is ignored.
        if (_transactionDepth == 0)
        {
            _transactionBatchId = batchId;
            _transactionSteps.Clear();
        }

        _transactionDepth++;
        // Disposing the returned handle ends this scope; Rx's Disposable.Create runs the action at
        // most once.
        return Disposable.Create(EndTransaction);
    }

    private void EndTransaction()
    {
        _transactionDepth--;
        // An empty transaction adds no entry and leaves the redo stack untouched.
        if (_transactionDepth > 0 || _transactionSteps.Count == 0)
        {
            return;
        }

        // Copies the steps because the shared list is cleared and reused by later transactions.
        var steps = _transactionSteps.ToList();
        _transactionSteps.Clear();

        Push(
            undo: () =>
            {
                // Steps A, B, C undo as C, B, A, while redo below replays A, B, C.
                for (var i = steps.Count - 1; i >= 0; i--)
                {
                    steps[i].Undo();
                }
            },
            redo: () =>
            {
                steps.ForEach(step => step.Redo());
            },
            _transactionBatchId
        );
    }

    private void Push(Action undo, Action redo, string? batchId)
    {
        // Any recorded change discards the redo history, including one that merges into the last
        // entry.
        _redos.Clear();

        _undos.Edit(list =>
        {
            if (batchId != null)
            {
                var last = list.LastOrDefault();
                // Merging needs the same non-null batch id and a last entry less than two seconds
                // old. The replacement gets a fresh Timestamp, so pushes at 0 s, 1.5 s and 3 s in
                // one batch all fold into one entry.
                if (last is not null && last.BatchId == batchId && last.Timestamp.AddSeconds(2) > DateTime.UtcNow)
                {
                    list.Replace(
                        last,
                        new(
                            undo: () => { undo(); last.Undo(); },
                            redo: () => { last.Redo(); redo(); },
                            batchId: batchId
                        )
                    );

                    return;
                }
            }

            // Trimming runs only when a new entry is added, so a merging push keeps the oldest entry.
            if (list.Count >= MaxLevel)
            {
                list.RemoveAt(0);
            }

            list.Add(new(undo, redo, batchId: batchId!));
        });
    }

    public void Undo()
    {
        if (_undos.Count <= 0)
        {
            return;
        }

        // Pausing drops Snapshot calls made by the undo action itself; the finally block sets
        // IsPaused to false even if it was true before the call.
        IsPaused = true;

        try
        {
            // The list's last item is the most recent entry.
            var entry = _undos.Items!.ElementAt(_undos.Count - 1);

            _undos.Remove(entry);
            entry.Undo();
            _redos.Add(entry);
        }
        finally
        {
            IsPaused = false;
        }
    }

    public void Redo()
    {
        if (_redos.Count <= 0)
        {
            return;
        }

        IsPaused = true;

        try
        {
            var entry = _redos.Items!.ElementAt(_redos.Count - 1);

            _redos.Remove(entry);
            entry.Redo();
            // Added directly rather than through Push, so the redo stack is kept and no merge or
            // trim happens.
            _undos.Add(entry);
        }
        finally
        {
            IsPaused = false;
        }
    }

    public void Clear()
    {
        _undos.Clear();
        _redos.Clear();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _undos?.Dispose();
            _redos?.Dispose();
            _canUndo?.Dispose();
            _canRedo?.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
