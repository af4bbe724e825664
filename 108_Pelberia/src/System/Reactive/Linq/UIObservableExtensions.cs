/*
 * Provides Rx operators tied to ReactiveUI's main-thread scheduler: observing on it, time-based
 * throttling with three preset windows, a coalescing throttle that forwards only the newest value
 * per InvokeOnUI dispatch, and buffering that groups values into lists flushed by timeout, by
 * count or on completion. Both custom operators create a fresh Subject per subscription and return
 * a CompositeDisposable covering the source subscription.
 */
using DynamicData;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Pelberia.Common;

namespace System.Reactive.Linq
{
    public static class UIObservableExtensions
    {
        private static readonly TimeSpan SmallTimeSpan = TimeSpan.FromMilliseconds(100);
        private static readonly TimeSpan MiddleTimeSpan = TimeSpan.FromMilliseconds(250);
        private static readonly TimeSpan BigTimeSpan = TimeSpan.FromMilliseconds(500);

        public static IObservable<T> ObserveOnUI<T>(this IObservable<T> observable)
        {
            return observable.ObserveOn(RxApp.MainThreadScheduler);
        }

        private static IObservable<T> ThrottleOnUI<T>(this IObservable<T> observable, TimeSpan ts)
        {
            return observable.Throttle(ts, RxApp.MainThreadScheduler);
        }

        public static IObservable<T> ThrottleOnUISmall<T>(this IObservable<T> observable)
        {
            return observable.ThrottleOnUI(SmallTimeSpan);
        }

        public static IObservable<T> ThrottleOnUIMiddle<T>(this IObservable<T> observable)
        {
            return observable.ThrottleOnUI(MiddleTimeSpan);
        }

        public static IObservable<T> ThrottleOnUIBig<T>(this IObservable<T> observable)
        {
            return observable.ThrottleOnUI(BigTimeSpan);
        }

        /// <summary>
        /// Not time-based, unlike the other ThrottleOnUI overloads; the rate is set by how often
        /// ViewModelBase.InvokeOnUI callbacks run.
        /// </summary>
        public static IObservable<T> ThrottleOnUI<T>(this IObservable<T> observable)
        {
            return new ThrottleOnUIObservable<T>(observable);
        }

        public static IObservable<IList<T>> BufferResultsOnUI<T>(this IObservable<T> observable, TimeSpan timespan)
        {
            return new BufferResultsbservable<T>(observable, timespan);
        }

        /// <summary>
        /// Example with count 3: the third value flushes the list at once, while fewer values wait
        /// for timespan.
        /// </summary>
        public static IObservable<IList<T>> BufferResultsOnUI<T>(
            this IObservable<T> observable,
            TimeSpan timespan,
            int count)
        {
            return new BufferResultsbservable<T>(observable, timespan, v => v.Count >= count);
        }

        private class ThrottleOnUIObservable<T> : IObservable<T>
        {
            private IObservable<T> _source;

            public ThrottleOnUIObservable(IObservable<T> source)
            {
                _source = source;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                var s = new Subject<T>();

                var current = default(T);
                // Ensures at most one InvokeOnUI callback is pending; values arriving meanwhile
                // only overwrite current.
                var active = false;

                // All three callbacks go through ViewModelBase.InvokeOnUI, so errors and
                // completion reach the observer the same way values do.
                var sub = _source.Subscribe(
                    v =>
                    {
                        current = v;
                        if (!active)
                        {
                            active = true;
                            ViewModelBase.InvokeOnUI(
                                () =>
                                {
                                    // Cleared before emitting, so a value arriving after this
                                    // starts a new dispatch. Example: 1, 2 and 3 arriving before
                                    // the callback runs produce a single OnNext(3).
                                    active = false;
                                    s.OnNext(current);
                                });
                        }
                    },
                    e => ViewModelBase.InvokeOnUI(() => s.OnError(e)),
                    () => ViewModelBase.InvokeOnUI(() => s.OnCompleted()));

                return new CompositeDisposable(sub, s.Subscribe(observer));
            }
        }

        private class BufferResultsbservable<T> : IObservable<IList<T>>
        {
            /// <summary>
            /// Optional early-flush test on the growing list; when null, only the timer and
            /// completion flush.
            /// </summary>
            Func<IList<T>, bool> _condition;

            IObservable<T> _source;

            TimeSpan _timeout;

            public BufferResultsbservable(
                IObservable<T> source,
                TimeSpan timeout,
                Func<IList<T>, bool> condition = null)
            {
                _source = source;
                _condition = condition;
                _timeout = timeout;
            }

            public IDisposable Subscribe(IObserver<IList<T>> observer)
            {
                var s = new Subject<IList<T>>();
                // Serialises the source callback and the timer callback, which may run on
                // different threads, around current and timeout.
                var gate = new object();
                var observerSub = s.Subscribe(observer);
                List<T> current = null;
                IDisposable timeout = null;

                // Flushes the open buffer: cancels its timer, resets current to null so the next
                // value opens a new list, then emits while still holding gate.
                Action setTimeout = () =>
                {
                    lock (gate)
                    {
                        timeout?.Dispose();
                        timeout = null;
                        if (current != null)
                        {
                            var newItems = current;
                            current = null;
                            s.OnNext(newItems);
                        }
                    }
                };

                var sub = _source.Subscribe(
                    v =>
                    {
                        lock (gate)
                        {
                            if (current == null)
                            {
                                current = new List<T>();

                                // With TimeSpan.Zero no timer starts, so only the condition or
                                // completion flushes.
                                if (_timeout != TimeSpan.Zero)
                                {
                                    timeout =
                                        Observable.Timer(_timeout, RxApp.MainThreadScheduler)
                                            .Subscribe(_ => setTimeout());
                                }
                            }

                            current.Add(v);

                            // setTimeout takes gate again, which is fine because lock is
                            // re-entrant on the same thread. Example: timespan 500 ms, count 3,
                            // values at 0, 100 and 200 ms emit one list of three at 200 ms and
                            // cancel the timer.
                            if (_condition?.Invoke(current) ?? false)
                            {
                                setTimeout();
                            }
                        }
                    },
                    e => s.OnError(e),
                    () =>
                    {
                        // Completion flushes any partial buffer first; an error is forwarded
                        // without flushing, so pending items are dropped.
                        setTimeout();
                        s.OnCompleted();
                    });

                // Disposal also disposes any pending timer.
                return new CompositeDisposable(sub, observerSub, Disposable.Create(() =>
                {
                    timeout?.Dispose();
                }));
            }
        }
    }
}
