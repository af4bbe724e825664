/*
 * Wraps an observable and records every value it emits from construction onward, for counting or
 * inspection; Reset clears the record and Dispose ends recording. Subscribe passes straight
 * through to the wrapped observable, so outside subscribers get their own separate subscription.
 */
namespace Pelberia;

public sealed class ObservableWatcher<T> : IObservable<T>, IDisposable
{
    private readonly IObservable<T> _observable;

    private readonly List<T> _emittedValues = new();

    private readonly IDisposable _subscription;

    public int EmitCount => this._emittedValues.Count;

    public IReadOnlyList<T> EmittedValues => this._emittedValues;

    internal ObservableWatcher(IObservable<T> observable)
    {
        this._observable = observable ?? throw new ArgumentNullException(nameof(observable));

        _subscription = observable.Subscribe(x => this._emittedValues.Add(x));
    }

    public void Reset() => this._emittedValues.Clear();

    public IDisposable Subscribe(IObserver<T> observer) => this._observable.Subscribe(observer);

    public void Dispose() => _subscription.Dispose();
}

public static class ObservableWatcher
{
    public static ObservableWatcher<T> Watch<T>(this IObservable<T> observable) => new(observable);
}
