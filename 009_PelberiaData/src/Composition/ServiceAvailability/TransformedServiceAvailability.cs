/*
 * Presents another availability source through a boolean transformer applied on every read and
 * notification, and lets that source be replaced while keeping existing observers. Observers are
 * tracked in a set so that SetSourceServiceAvailability can resubscribe them to the new source.
 * Errors and writes pass to the source untouched.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pelberia.Data.Composition.ServiceAvailability;
#pragma warning disable SA1402

internal class TransformedServiceAvailability : IServiceAvailability
{
    private IServiceAvailability _sourceServiceAvailability;
    private readonly Func<bool, bool> _valueTransformer;
    public bool LastStatus => _valueTransformer.Invoke(_sourceServiceAvailability.LastStatus);

    public Exception? LastError => _sourceServiceAvailability.LastError;
    private readonly CompositeDisposable _subscriptions = new();
    private readonly ISet<IObserver<bool>> _observers = new HashSet<IObserver<bool>>();

    public TransformedServiceAvailability(IServiceAvailability sourceServiceAvailability, Func<bool, bool> valueTransformer)
    {
        _sourceServiceAvailability = sourceServiceAvailability;
        _valueTransformer = valueTransformer;
    }

    /// <summary>
    /// The old source is disposed before the swap, and the resubscriptions are held in the shared
    /// composite and released only by Dispose.
    /// </summary>
    public void SetSourceServiceAvailability(IServiceAvailability sourceServiceAvailability)
    {
        _sourceServiceAvailability.Dispose();
        _sourceServiceAvailability = sourceServiceAvailability;
        foreach (var observer in _observers)
        {
            _subscriptions.Add(Subscribe(observer));
        }
    }

    public void Dispose()
    {
        _observers.Clear();
        _subscriptions.Dispose();
        _sourceServiceAvailability.Dispose();
    }

    public IDisposable Subscribe(IObserver<bool> observer)
    {
        _observers.Add(observer);
        var subscription = _sourceServiceAvailability
            .Select(_valueTransformer)
            .Subscribe(observer);
        // Disposing the returned object ends this subscription and drops the observer from the
        // set, so later source swaps no longer resubscribe it.
        return new CompositeDisposable(subscription, Disposable.Create(() => _observers.Remove(observer)));
    }

    public async Task<bool> IsAvailable()
    {
        var s = await _sourceServiceAvailability.IsAvailable();
        return _valueTransformer(s);
    }

    /// <summary>
    /// The raw value is stored, so with a negating transformer SetStatus(t, true) makes LastStatus
    /// report false.
    /// </summary>
    public void SetStatus(DateTime timeStamp, bool available, Exception? error = null) => 
        _sourceServiceAvailability.SetStatus(timeStamp, available, error);
}
