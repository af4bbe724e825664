/*
 * ReactiveUI object that owns a CompositeDisposable for subclasses and disposes it on the first
 * Dispose call. The _isDisposed flag makes later calls do nothing.
 */
using System.Collections.Immutable;
using System.Reactive.Disposables;
using DynamicData;
using Pelberia.Editor.Infrastructure.Services;
using ReactiveUI;

namespace Pelberia.Editor.Services;

public abstract class ReactiveServiceBase : ReactiveObject, IDisposable
{
    private bool _isDisposed;

    #region Disposal

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_isDisposed)
        {
            if (disposing)
                Disposables?.Dispose();

            _isDisposed = true;
        }
    }

    protected CompositeDisposable Disposables { get; } = new();

    #endregion
}
