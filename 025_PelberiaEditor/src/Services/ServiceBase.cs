/*
 * Gives services one CompositeDisposable: AddChildDisposable registers children, and Dispose
 * releases them together. Unlike the reactive base, no flag guards repeated Dispose calls.
 */
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services;

public abstract class ServiceBase : IDisposable
{
    public void AddChildDisposable(IDisposable disposable) => Disposables.Add(disposable);

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            Disposables?.Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected CompositeDisposable Disposables { get; } = new();
}
