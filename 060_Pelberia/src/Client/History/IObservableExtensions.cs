#nullable enable

using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;

namespace Pelberia.Client.History;

public static class IObservableExtensions
{
    /// <summary>
    /// Hooks into a ReactiveUI observable sequence to automatically record
    /// value transitions into an <see cref="IMultiLevelHistory"/> instance.
    /// Pausable via history.IsPaused flag.
    /// </summary>
    /// <typeparam name="T">The type of the value being observed.</typeparam>
    /// <param name="source">The observable sequence (e.g. Settings.Channel.Enabled).</param>
    /// <param name="update">Callback to apply the value back to the settings model.</param>
    /// <param name="currentValue">Initial value.</param>
    /// <param name="history">The MultiLevelHistory manager.</param>
    public static IDisposable ObserveWithHistory<T>(
        this IObservable<T> source,
        Action<T> update,
        T currentValue,
        IMultiLevelHistory history)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(update);
        ArgumentNullException.ThrowIfNull(history);

        var previous = currentValue;

        return source
            .Skip(1)                                // skip initial value
            .Subscribe(next =>
            {
                if (!history.IsPaused)
                {
                    // Copies into locals so each undo and redo closure keeps its own pair of
                    // values, not the later state of previous.
                    var undoValue = previous;
                    var redoValue = next;

                    history.Snapshot(
                        undo: () => update(undoValue),
                        redo: () => update(redoValue));
                }

                // previous updates even while paused, so the next recorded undo returns to the
                // value seen last, not to the value before the pause.
                previous = next;
            });
    }
}
