/*
 * Extension operators for Rx sequences that turn each item into a task-backed observable and then
 * choose how those tasks run: as raw inner observables, one at a time with Concat, concurrently
 * with Merge, or with the previous one cancelled through Switch. Other helpers dispose the prior
 * item as each new one arrives, await one item as a Task, move delivery onto a thread-pool
 * context, report errors to ReactiveUI before resubscribing, and step an int BehaviorSubject.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Common
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Observable.FromAsync starts the projection only when its inner observable is subscribed,
        /// so nothing runs until the caller concatenates, merges or subscribes to the inner
        /// sequences; each inner sequence yields one Unit.
        /// </summary>
        public static IObservable<IObservable<Unit>> SelectAsync<T>(this IObservable<T> source, Func<T, Task> projection) =>
            source.Select(t => Observable.FromAsync(() => projection(t)));

        public static IObservable<IObservable<Unit>> SelectAsync<T>(this IObservable<T> source, Func<T, Task> projection, IScheduler scheduler) =>
            source.Select(t => Observable.FromAsync(() => projection(t), scheduler));

        public static IDisposable SubscribeWithDebug<T>(this IObservable<T> source, Action<T> onNext, string debugMessage)
        {
            IDisposable compositeDisposable = source
                .Subscribe(onNext);
            return compositeDisposable;
        }

        // Task-based subscribe

        public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<Task> onNextAsync) =>
            source.Select(t => Observable.FromAsync(onNextAsync)).Concat().Subscribe();

        /// <summary>
        /// Concat subscribes to each inner task observable only after the previous one completes,
        /// so callbacks run one after another in item order and items arriving meanwhile wait; this
        /// overload discards the item value.
        /// </summary>
        public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<Task> onNextAsync, IScheduler scheduler) =>
            source.Select(t => Observable.FromAsync(onNextAsync, scheduler)).Concat().Subscribe();

        /// <summary>
        /// Items 1, 2, 3 give onNextAsync(1), then onNextAsync(2) once that task finishes, then
        /// onNextAsync(3).
        /// </summary>
        public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<T, Task> onNextAsync) =>
            source.Select(t => Observable.FromAsync(() => onNextAsync(t))).Concat().Subscribe();

        public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<T, Task> onNextAsync, IScheduler scheduler) =>
            source.Select(t => Observable.FromAsync(() => onNextAsync(t), scheduler)).Concat().Subscribe();

        /// <summary>
        /// Merge subscribes to every inner observable as it arrives, so callbacks for successive
        /// items may overlap.
        /// </summary>
        public static IDisposable SubscribeAsyncConcurrent<T>(this IObservable<T> source, Func<Task> onNextAsync) =>
            source.Select(number => Observable.FromAsync(onNextAsync)).Merge().Subscribe();


        /// <summary>
        /// With maxConcurrent 2, a third item's callback starts only after one of the first two has
        /// completed.
        /// </summary>
        public static IDisposable SubscribeAsyncConcurrent<T>(this IObservable<T> source, Func<Task> onNextAsync, int maxConcurrent) =>
            source.Select(number => Observable.FromAsync(onNextAsync)).Merge(maxConcurrent).Subscribe();

        public static IObservable<T> DisposePrevious<T>(this IObservable<T> source)
            where T : IDisposable
        {
            // Assigning to SerialDisposable.Disposable disposes the value it held, so each new
            // item disposes the previous one. Observable.Using disposes the SerialDisposable, and
            // with it the last item, when the subscription ends, and each subscription gets its
            // own.
            return Observable.Using(
                () => new SerialDisposable(),
                serial => source.Do(x => serial.Disposable = x)
            );
        }

        public static IObservable<TSource> DisposePrevious<TSource, TDisposable>(this IObservable<TSource> source, Func<TSource, TDisposable> selector)
                where TDisposable : IDisposable
        {
            // The selector picks what to dispose for each item, while the item itself passes
            // through unchanged.
            return Observable.Using(
                () => new SerialDisposable(),
                serial => source.Do(x => serial.Disposable = selector(x))
            );
        }


        public static Task<T> AwaitNext<T>(this IObservable<T> source)
        {
            var completion = new TaskCompletionSource<T>();
            // Only the first item completes the task; if the source completes or errors before any
            // item, the task fails.
            source.Take(1).Subscribe(
                x => completion.TrySetResult(x),
                ex => completion.TrySetException(ex),
                () => completion.TrySetException(new InvalidOperationException("Sequence contains no elements.")));
            return completion.Task;
        }

        /// <summary>
        /// ObserveOn with a plain SynchronizationContext posts each notification through the thread
        /// pool.
        /// </summary>
        public static IObservable<T> ObserveOnThreadPool<T>(this IObservable<T> source) =>
            source.ObserveOn(new SynchronizationContext());

        public static IObservable<T> ObserveOnThreadPoolIf<T>(this IObservable<T> source, bool condition) =>
            condition ? source.ObserveOnThreadPool() : source;

        public static IObservable<T> CancelPrevOnNext<T>(this IObservable<T> source, Func<CancellationToken, Task> callback) =>
            source.CancelPrevOnNext((item, cancel) => callback(cancel));

        /// <summary>
        /// For each OnNext, create a task which is passed a cancellation token.  If OnNext receives another new item
        /// then cancel the cancellation token for the callback from the previous OnNext
        /// </summary>
        /// <typeparam name="T">The type of items being observed.</typeparam>
        /// <param name="source">Source.</param>
        /// <param name="callback">Callback to execute for each new OnNext, cancellation token will be canceled when another OnNext happens.</param>
        /// <returns>Items from the original observable.</returns>
        public static IObservable<T> CancelPrevOnNext<T>(this IObservable<T> source, Func<T, CancellationToken, Task> callback)
        {
            // Switch drops the previous inner observable when a new item arrives, which cancels
            // the token DeferAsync handed to that callback. Each callback that finishes yields
            // default(T) rather than the source item.
            return source.Select(item => Observable.DeferAsync<T>(async cancellation =>
            {
                // Exceptions for which IsGracefulCancel holds are swallowed; any other exception
                // becomes an error of the returned sequence.
                try
                {
                    await callback(item, cancellation);
                }
                catch (Exception ex) when (ex.IsGracefulCancel(cancellation))
                {
                    // ignore cancellation exceptions
                }

                return Observable.Return<T>(default);
            })).Switch();
        }

        public static IObservable<T> ReportErrorAndRetry<T>(this IObservable<T> source)
        {
            // Each error goes to RxApp.DefaultExceptionHandler and is rethrown, and Retry then
            // resubscribes to the source with no limit on attempts.
            return source
                .Catch((Exception ex) =>
                {
                    RxApp.DefaultExceptionHandler.OnNext(ex);
                    // after reporting exception pass exception to any higher handlers
                    return Observable.Throw<T>(ex);
                })
                .Retry();
        }

        /// <summary>
        /// Reads Value and pushes Value + 1, so a subject holding 3 emits 4.
        /// </summary>
        public static void Increase(this BehaviorSubject<int> subject) => subject.OnNext(subject.Value + 1);

        /// <summary>
        /// A subject holding 0 goes to -1; there is no lower bound.
        /// </summary>
        public static void Decrease(this BehaviorSubject<int> subject) => subject.OnNext(subject.Value - 1);
    }
}
