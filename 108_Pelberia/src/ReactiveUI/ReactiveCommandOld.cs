/*
 * Builds old-style commands on ReactiveCommand.CreateFromObservable: every overload ends in the
 * three-argument CreateAsyncObservable, which creates the modern command and hands it to
 * ReactiveCommand<T>.Wrap. Task-based overloads turn the task into an observable of Unit through
 * Observable.FromAsync.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ReactiveUI
{
    /// <summary>
    /// The old-style command factory: each command takes an untyped parameter and is wrapped in the
    /// legacy <see cref="ReactiveCommand{TResult}"/>.
    /// </summary>
    public static class ReactiveCommandOld
    {
        /// <summary>A command whose result is its parameter.</summary>
        public static ReactiveCommand<object> Create(IObservable<bool> canExecute = null, IScheduler scheduler = null)
            => CreateAsyncObservable(canExecute, Observable.Return, scheduler);

        /// <summary>
        /// Passes a null canExecute, which ReactiveUI takes as a command that can always run.
        /// </summary>
        public static ReactiveCommand<T> CreateAsyncObservable<T>(Func<object, IObservable<T>> executeAsync, IScheduler scheduler = null)
            => CreateAsyncObservable(null, executeAsync, scheduler);

        public static ReactiveCommand<T> CreateAsyncObservable<T>(IObservable<bool> canExecute, Func<object, IObservable<T>> executeAsync, IScheduler scheduler = null)
            => ReactiveCommand<T>.Wrap(ReactiveUI.ReactiveCommand.CreateFromObservable(executeAsync, canExecute, scheduler));

        public static ReactiveCommand<Unit> CreateAsyncTask(Func<object, Task> executeAsync, IScheduler scheduler = null)
            => CreateAsyncTask(null, executeAsync, scheduler);

        /// <summary>
        /// FromAsync calls executeAsync only when the observable is subscribed, so each execution
        /// starts a fresh task with its own parameter.
        /// </summary>
        public static ReactiveCommand<Unit> CreateAsyncTask(IObservable<bool> canExecute, Func<object, Task> executeAsync, IScheduler scheduler = null)
            => CreateAsyncObservable(canExecute, p => Observable.FromAsync(() => executeAsync(p)), scheduler);

        /// <summary>
        /// Here FromAsync hands in a token that is cancelled when the execution's subscription is
        /// disposed.
        /// </summary>
        public static ReactiveCommand<Unit> CreateAsyncTask(IObservable<bool> canExecute, Func<object, CancellationToken, Task> executeAsync, IScheduler scheduler = null)
            => CreateAsyncObservable(canExecute, p => Observable.FromAsync(token => executeAsync(p, token)), scheduler);
    }
}
