/*
 * Holds a value that a timer resets to a default, or refreshes from a factory, after a timeout
 * computed from the current value, and publishes each accepted change to subscribers. Every write
 * goes through InternalSet, which keeps only strictly newer timestamps and rearms the timer.
 * Without a factory, the first timer run restores the default and disables the timer until Set
 * arms it again.
 */
using System.Reactive.Subjects;
using System.Threading;
using Pelberia.Data.OfflineSupport.Synchronization;

namespace Pelberia.Data.Composition.ServiceAvailability;

internal class ExpiringValue<T> : IDisposable, IObservable<T>
    where T : IEquatable<T>
{
    private readonly object _mutex = new();
    private readonly Func<T, TimeSpan> _nextTimeoutFunc;
    /// <summary>
    /// Set only through the object initializer in CreateWithValueFactory; when it is null, timer
    /// runs reset to the default instead of fetching.
    /// </summary>
    private Func<CancellationToken, Task<T>>? _valueFactory;
    private Timer? _timer;
    private readonly T _defaultValue;
    private readonly BehaviorSubject<T> _valuesStream;
    private CancellationTokenSource? _factoryTokenSource;

    private ExpiringValue(Func<T, TimeSpan> nextTimeoutFunc, T initialValue)
    {
        _nextTimeoutFunc = nextTimeoutFunc;
        _defaultValue = initialValue;
        ValueTimeStamp = DateTime.MinValue;
        Value = initialValue;
        // Important! - Pushes default if no client pushes a value
        _valuesStream = new BehaviorSubject<T>(initialValue);
        // Created disabled; Start makes the timer fire at once, so a factory runs right after construction.
        _timer = new Timer(ResetValue, null, Timers.Disabled, _nextTimeoutFunc(initialValue));
    }

    public static ExpiringValue<T> CreateWithDefaultValue(Func<T, TimeSpan> nextTimeoutFunc, T defaultValue)
        => Start(new(nextTimeoutFunc, defaultValue));

    public static ExpiringValue<T> CreateWithDefaultValue(TimeSpan ts, T defaultValue)
        => CreateWithDefaultValue(_ => ts, defaultValue);

    public static ExpiringValue<T> CreateWithValueFactory(Func<T, TimeSpan> nextTimeoutFunc, T initialValue, Func<CancellationToken, Task<T>> valueFactory)
        => Start(new(nextTimeoutFunc, initialValue) { _valueFactory = valueFactory });

    private static ExpiringValue<T> Start(ExpiringValue<T> value)
    {
        value._timer?.Change(TimeSpan.Zero, value._nextTimeoutFunc(value._defaultValue));
        return value;
    }

    public static ExpiringValue<T> CreateWithValueFactory(TimeSpan ts, T initialValue, Func<CancellationToken, Task<T>> valueFactory)
        => CreateWithValueFactory(_ => ts, initialValue, valueFactory);

    private async void ResetValue(object? state)
    {
        // The timestamp is taken before the factory is awaited, so a Set made during the await
        // with a later timestamp wins and the factory's value is dropped.
        var timeStamp = DateTime.Now;
        T newValue;
        TimeSpan nextTimeStampIn;
        if (_valueFactory is not null)
        {
            // Each run gets a new source, so Dispose can cancel only the most recent factory call.
            _factoryTokenSource = new();
            try
            {
                newValue = await _valueFactory(_factoryTokenSource.Token);
            }
            catch (Exception)
            {
                // A failing factory leaves the value and the timer schedule unchanged, so the next
                // run retries after the current period.
                return;
            }
            nextTimeStampIn = _nextTimeoutFunc(newValue);
        }
        else
        {
            newValue = _defaultValue;
            // Example: after CreateWithDefaultValue(30s, true), a later Set(now, false) arms the
            // timer for 30s; when it fires, this branch restores true with a newer timestamp and
            // stops the timer.
            nextTimeStampIn = Timers.Disabled;
        }
        InternalSet(timeStamp, newValue, nextTimeStampIn);
    }

    public DateTime ValueTimeStamp { get; private set; }

    public T Value { get; private set; }

    public void Set(DateTime timeStamp, T newValue) => InternalSet(timeStamp, newValue, _nextTimeoutFunc(newValue));
    
    private void InternalSet(DateTime timeStamp, T newValue, TimeSpan valueValidFor)
    {
        var optionalUpdate = false;
        lock (_mutex)
        {
            // An equal or older timestamp is ignored, with no timer change and no notification.
            if (ValueTimeStamp < timeStamp)
            {
                ValueTimeStamp = timeStamp;
                Value = newValue;
                _timer?.Change(valueValidFor, valueValidFor);
                optionalUpdate = true;
            }
        }
        if (optionalUpdate)
        {
            // Published outside the lock for every accepted write, even when the value equals the
            // previous one.
            _valuesStream.OnNext(newValue);
        }
    }

    public void Dispose()
    {
        _factoryTokenSource?.Cancel();
        // Exchange makes a repeated Dispose find null and skip the timer, and InternalSet also
        // tolerates the null timer.
        var timer = Interlocked.Exchange(ref _timer, null!);
        timer?.Change(Timers.Disabled, Timers.Disabled);
        timer?.Dispose();
    }

    public IDisposable Subscribe(IObserver<T> observer) => _valuesStream.Subscribe(observer);
}
