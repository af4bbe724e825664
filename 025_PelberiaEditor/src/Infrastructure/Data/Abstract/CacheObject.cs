using System;
using System.Reactive.Disposables;
using System.Threading;

namespace Pelberia.Editor.Infrastructure.Data.Abstract;

/// <summary>
/// Starts at one reference for the creator. Dispose drops one reference per call until the count reaches zero, and
/// ChainedResources is released by the cache when the count reaches zero.
/// </summary>
public class CacheObject : IDisposable
{
    public int RefCount = 1;
    private bool _disposed;

    public CompositeDisposable ChainedResources { get; } = new CompositeDisposable();

    public virtual void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        if (Interlocked.Decrement(ref RefCount) <= 0)
        {
            _disposed = true;
        }
    }
}
