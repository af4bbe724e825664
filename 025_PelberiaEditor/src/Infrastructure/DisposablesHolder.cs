/*
 * Keeps a set of disposables that are disposed together, each reachable by a key so it can be
 * removed on its own. Every item is wrapped in a MultipleAssignmentDisposable held both in a
 * CompositeDisposable and in a dictionary. Remove detaches the inner item before dropping the
 * wrapper, and Reset disposes everything and starts a fresh composite.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Pelberia.Editor.Infrastructure;

public class DisposablesHolder : IDisposable
{
    private CompositeDisposable _disposables;

    private readonly IDictionary<object, IDisposable> _disposableDictionary = new Dictionary<object, IDisposable>();

    public bool IsDisposed => _disposables.IsDisposed;

    public int Count => _disposableDictionary.Count;

    public DisposablesHolder()
    {
        Reset();
    }

    public void Add(IDisposable disposable)
    {
        // The disposable is its own key, so each instance can be added this way only once.
        Add(disposable, disposable);
    }

    public void Add(object key, IDisposable disposable)
    {
        var holder = new MultipleAssignmentDisposable { Disposable = disposable };
        _disposables.Add(holder);
        _disposableDictionary.Add(key, holder);
    }

    public void RemoveAndDispose(object key)
    {
        Remove(key).Dispose();
    }

    public IDisposable Remove(object key)
    {
        var holder = (MultipleAssignmentDisposable)_disposableDictionary[key];
        _disposableDictionary.Remove(key);
        IDisposable disposable = holder.Disposable;
        // Cleared first because CompositeDisposable.Remove disposes what it removes, so the caller
        // gets the item back undisposed.
        holder.Disposable = null;
        _disposables.Remove(holder);
        return disposable;
    }
    public void Dispose()
    {
        _disposables.Dispose();

        _disposableDictionary.Clear();
    }

    public void Reset()
    {
        // Null on the first call, which comes from the constructor.
        _disposables?.Dispose();
        _disposables = new CompositeDisposable();
        _disposableDictionary.Clear();
    }

    public static implicit operator CompositeDisposable(DisposablesHolder d)
    {
        return d._disposables;
    }
}
