/*
 * Base class for ReactiveUI view models that owns a CompositeDisposable for subscriptions and
 * releases it once on Dispose.
 */
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Abstract;

public abstract class ReactiveViewModel : ReactiveObject, IDisposable
{
    private bool _isDisposed;

    protected CompositeDisposable Disposables { get; } = [];

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _isDisposed flag makes repeated calls no-ops.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_isDisposed)
        {
            return;
        }
        if (disposing)
        {
            Disposables?.Dispose();
        }
        _isDisposed = true;
    }

    /// <summary>
    /// Runs the action and always returns true, for handlers expecting a handled flag.
    /// </summary>
    protected static bool InvokeAsHandled(Action action)
    {
        action();
        return true;
    }
}
