/*
 * Defines the undo history contracts: IHistory offers single-step undo and clearing, and
 * IMultiLevelHistory adds redo, pausing, and recording of undo/redo pairs grouped by batch id or
 * transaction.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Splat;

namespace Pelberia.Client.History;

public interface IHistory : IReactiveObject, IEnableLogger
{
    bool CanUndo { get; }
    void Undo();
    void Clear();
}

public interface IMultiLevelHistory : IHistory
{
    bool CanRedo { get; }
    bool IsPaused { get; set; }
    void Snapshot(Action undo, Action redo, string? batchId = null);
    IDisposable BeginTransaction(string? batchId = null);
    void Pause();
    void Redo();
}
