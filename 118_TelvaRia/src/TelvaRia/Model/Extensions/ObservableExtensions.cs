/*
 * Reactive extension helpers that subscribe callbacks with optional error routing to
 * RxApp.DefaultExceptionHandler, run async callbacks with different concurrency rules (concurrent,
 * sequential, latest-only, or on the Avalonia UI thread), and shape or await sequences. Each
 * subscribe helper wraps every message in an error-handling executor and then subscribes with no
 * handlers of its own. With error handling on, a failing callback is reported and the stream keeps
 * going; with it off, the exception flows into the Rx pipeline.
 */
using Avalonia.Threading;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common;
using ReactiveUI;

namespace TelvaRia.Model.Extensions
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// This call resolves to the Subscribe overload below, with safeSubscribe left true.
        /// </summary>
        public static IDisposable SafeSubscribe<T>(this IObservable<T> observable, Action<T> callback)
        {
            return observable.Subscribe(callback);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> observable, Action<T> callback, bool safeSubscribe = true)
        {
            // Select runs the callback for each message and yields Unit. The parameterless
            // Subscribe only drives the pipeline.
            return observable.Select(message => ExecuteAndHandleErrorsIfNeeded(callback, message, safeSubscribe))
                .Subscribe();
        }

        /// <summary>
        /// Concat waits for each task to finish before starting the next. Because FromAsync is
        /// deferred, calls run strictly in message order, one at a time.
        /// </summary>
        public static IDisposable SubscribeSequentialAsync<T>(
            this IObservable<T> observable,
            Func<T, Task> callback,
            IScheduler? scheduler = null,
            bool safeSubscribe = true)
        {
            scheduler ??= CurrentThreadScheduler.Instance;

            return observable
                .Select(message =>
                    Observable.FromAsync(() => ExecuteTaskAndHandleErrorsIfNeeded(callback, message, safeSubscribe),
                        scheduler))
                .Concat()
                .Subscribe();
        }

        public static IDisposable SubscribeAsync<T>(
            this IObservable<T> observable,
            Func<T, CancellationToken, Task> callback,
            IScheduler? scheduler = null,
            bool safeSubscribe = true)
        {
            scheduler ??= CurrentThreadScheduler.Instance;

            // Switch unsubscribes from the previous FromAsync when a new message arrives, which
            // signals its cancellation token. So only the latest call is meant to run to the end,
            // provided the callback honours the token.
            return observable.Select(message => Observable.FromAsync(token => ExecuteTaskAndHandleErrorsIfNeeded(callback, message, token, safeSubscribe), scheduler))
                .Switch()
                .Subscribe();
        }

        public static IDisposable SubscribeAsync<T>(
            this IObservable<T> observable, 
            Func<T, Task> callback, 
            IScheduler? scheduler = null,
            bool safeSubscribe = true)
        {
            scheduler ??= CurrentThreadScheduler.Instance;

            // SelectMany starts each call as its message arrives without waiting, so calls can
            // overlap and finish out of order.
            return observable.Select(message => Observable.FromAsync(() => ExecuteTaskAndHandleErrorsIfNeeded(callback, message, safeSubscribe), scheduler))
                .SelectMany(t => t)
                .Subscribe();
        }

        public static IDisposable SafeSubscribeAsync<T>(
            this IObservable<T> observable,
            Func<T, Task> callback,
            IScheduler? scheduler = null)
        {
            return observable.SubscribeAsync(callback, scheduler, true);
        }

        public static IDisposable SubscribeDispatched<T>(
            this IObservable<T> observable,
            Action<T> callback,
            DispatcherPriority? priority = null,
            bool safeSubscribe = true,
            bool admitUnorderedExecution = true)
        {
            // The UI thread invocation is awaited inside the error wrapper, so exceptions thrown
            // by the callback on the dispatcher reach the handler too. Unless unordered execution
            // is admitted, each call waits for the one before it.
            var calls = observable.Select(message =>
                Observable.FromAsync(() => ExecuteDispatchedTaskAndHandleErrorsIfNeeded(callback, message, priority ?? DispatcherPriority.Normal, safeSubscribe)));
            // SelectMany lets the dispatched calls overlap, while Concat queues them in message
            // order.
            return (admitUnorderedExecution ? calls.SelectMany(t => t) : calls.Concat())
                .Subscribe();
        }

        /// <summary>
        /// The seed gives the first emission a Previous of default(TSource). For example, 1, 2, 3
        /// becomes (default, 1), (1, 2), (2, 3).
        /// </summary>
        public static IObservable<(TSource Previous, TSource Current)> CombineWithPrevious<TSource>(this IObservable<TSource> source)
        {
            return source
                .Scan(Tuple.Create(default(TSource), default(TSource)), (previous, current) => Tuple.Create(previous.Item2, current))
                .Select(t => (t.Item1, t.Item2));
        }

        /// <summary>
        /// Sends a state message and awaits for the first message pushed by <paramref name="source"/>.
        /// The subscription to <paramref name="source"/> is made before the state message is sent.
        /// </summary>
        /// <param name="source">The subject that receives Refreshed messages.</param>
        /// <param name="stateMessage">The state message.</param>
        public static async Task SendAndWaitOnFirstAsync<TSource>(
            this IStateMessage stateMessage,
            IObservable<TSource> source)
        {
            IDisposable? refreshedSubscription = null;

            try
            {
                // TrySetResult is used so that later messages, arriving after the first has set
                // the result, are ignored without throwing.
                var tcs = new TaskCompletionSource<bool>();

                refreshedSubscription = source.Subscribe(_ => tcs.TrySetResult(true));

                stateMessage.Send();

                await tcs.Task;
            }
            finally
            {
                refreshedSubscription?.Dispose();
            }
        }

        /// <summary>
        /// Converts the observable sequence to a Task instance, which will receive the first value pushed by the observable sequence. Subsequent values will be discarded.
        /// </summary>
        /// <param name="observable">Observable sequence to convert to a Task.</param>
        public static async Task<T> ToTask<T>(this IObservable<T> observable)
        {
            var tcs = new TaskCompletionSource<T>();
            IDisposable? subscription = null;

            try
            {
                // If the sequence completes or errors without a value, the task fails.
                subscription = observable.Subscribe(
                    result => tcs.TrySetResult(result),
                    ex => tcs.TrySetException(ex),
                    () => tcs.TrySetException(new InvalidOperationException("Sequence contains no elements.")));

                // After a value has set the result, a later completion makes TrySetException a
                // no-op. The subscription is disposed once the first outcome is known.
                return await tcs.Task;
            }
            finally
            {
                subscription?.Dispose();
            }
        }

        /// <summary>
        /// Returns an observable sequence that doesn't push values except the first, during the specified delay in the specified scheduler.
        /// </summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan delay,
            IScheduler? scheduler = null)
        {
            // Publish shares one subscription to the source across the inner operators. Take(1)
            // lets one value through, then values are dropped until the delay timer fires, and
            // Repeat re-arms the cycle. The outer TakeUntil ends the output when the source
            // completes. For example, with a one-second delay, values at 0 s, 0.5 s and 1.2 s
            // yield 0 s and 1.2 s.
            scheduler ??= DefaultScheduler.Instance;

            return source.Publish(o =>
                o.Take(1)
                    .Concat(o.IgnoreElements()
                        .TakeUntil(Observable.Return(default(T)).Delay(delay, scheduler)))
                        .Repeat()
                    .TakeUntil(o.IgnoreElements()
                        .Concat(Observable.Return(default(T)))));
        }

        /// <summary>
        /// With handleErrors false, the exception filter does not match, so the exception escapes
        /// into the Select that called this method.
        /// </summary>
        private static Unit ExecuteAndHandleErrorsIfNeeded<T>(Action<T> callback, T message, bool handleErrors)
        {
            try
            {
                callback(message);
            }
            catch (Exception ex) when (handleErrors)
            {
                RxApp.DefaultExceptionHandler.OnNext(ex);
            }

            return Unit.Default;
        }

        private static Task ExecuteDispatchedTaskAndHandleErrorsIfNeeded<T>(
            Action<T> callback, T message, DispatcherPriority priority, bool handleErrors)
        {
            // Awaiting the dispatcher operation's task inside the wrapper is what carries
            // UI-thread exceptions back to the handler.
            return ExecuteTaskAndHandleErrorsIfNeeded(
                () =>
                    Dispatcher.UIThread.InvokeAsync(
                        () => callback(message),
                        priority).GetTask(), 
            handleErrors);
        }

        private static async Task ExecuteTaskAndHandleErrorsIfNeeded(Func<Task> callback, bool handleErrors)
        {
            try
            {
                await callback();
            }
            catch (Exception ex) when (handleErrors)
            {
                RxApp.DefaultExceptionHandler.OnNext(ex);
            }
        }

        private static async Task ExecuteTaskAndHandleErrorsIfNeeded<T>(Func<T, Task> callback, T message, bool handleErrors)
        {
            try
            {
                await callback(message);
            }
            catch (Exception ex) when (handleErrors)
            {
                RxApp.DefaultExceptionHandler.OnNext(ex);
            }
        }
        
        private static async Task ExecuteTaskAndHandleErrorsIfNeeded<T>(
            Func<T, CancellationToken, Task> callback, 
            T message,
            CancellationToken token,
            bool handleErrors)
        {
            try
            {
                await callback(message, token);
            }
            catch (Exception ex) when (handleErrors)
            {
                RxApp.DefaultExceptionHandler.OnNext(ex);
            }
        }
    }
}
