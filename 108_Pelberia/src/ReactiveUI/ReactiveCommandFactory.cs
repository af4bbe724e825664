/*
 * Builds commands from plain actions, task-returning functions and can-execute streams by passing
 * an execution function to ReactiveCommandOld. The private ObservableStart helpers wrap
 * synchronous actions and run them on the given scheduler, or on RxApp.MainThreadScheduler when
 * none is given. The command parameter arrives as object and is cast to T inside the execution
 * function. The ToCommand methods are extension forms that pass the receiving can-execute stream
 * to the matching Create or CreateAsyncTask overload.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace ReactiveUI
{
    public static class ReactiveCommandFactory
    {
        /// <summary>
        /// Each execution calls the lambda, which starts the action once. The incoming parameter is
        /// ignored.
        /// </summary>
        public static ReactiveCommand<Unit> Create(Action execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncObservable(_ => ObservableStart(execute, scheduler), scheduler);

        /// <summary>
        /// The cast to T runs inside the started action, so a parameter that isn't a T surfaces as
        /// an error of the started observable when the command executes, not when it is created.
        /// </summary>
        public static ReactiveCommand<Unit> Create<T>(Action<T> execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncObservable(_ => ObservableStart(() => execute((T)_), scheduler), scheduler);

        public static ReactiveCommand<T> CreateWithParameter<T>(Action<T> execute, IScheduler scheduler = null)
        {
            return ReactiveCommandOld.CreateAsyncObservable(_ =>
            {
                // Runs the action and returns the same parameter, so the command's results are the
                // values it was executed with.
                T Execute()
                {
                    execute((T)_);
                    return (T)_;
                }

                return ObservableStart(Execute, scheduler);
            }, scheduler);
        }

        public static ReactiveCommand<Unit> Create<T>(IObservable<bool> canExecute, Action<T> execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncObservable(canExecute, _ => ObservableStart(() => execute((T)_), scheduler), scheduler);

        public static ReactiveCommand<Unit> Create(IObservable<bool> canExecute, Action execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncObservable(canExecute, _ => ObservableStart(execute, scheduler), scheduler);

        /// <summary>
        /// Task-based overloads hand the function straight to CreateAsyncTask. The scheduler is
        /// passed on, but the main-thread fallback of ObservableStart does not apply.
        /// </summary>
        public static ReactiveCommand<Unit> CreateAsyncTask(IObservable<bool> canExecute, Func<Task> execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncTask(canExecute, _ => execute(), scheduler);

        public static ReactiveCommand<Unit> CreateAsyncTask(Func<Task> execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncTask(_ => execute(), scheduler);

        public static ReactiveCommand<Unit> CreateAsyncTask<T>(Func<T, Task> execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncTask(parameter => execute((T)parameter), scheduler);

        public static ReactiveCommand<Unit> CreateAsyncTask<T>(IObservable<bool> canExecute, Func<T, Task> execute, IScheduler scheduler = null)
            => ReactiveCommandOld.CreateAsyncTask(canExecute, parameter => execute((T)parameter), scheduler);


        public static ReactiveCommand<Unit> ToCommand(this IObservable<bool> _this, Action execute, IScheduler scheduler = null)
            => Create(_this, execute, scheduler);

        public static ReactiveCommand<Unit> ToCommand<T>(this IObservable<bool> _this, Action<T> execute, IScheduler scheduler = null)
            => Create<T>(_this, execute, scheduler);

        public static ReactiveCommand<Unit> ToCommandAsync(this IObservable<bool> _this, Func<Task> execute, IScheduler scheduler = null)
            => CreateAsyncTask(_this, execute, scheduler);


        private static IObservable<Unit> ObservableStart(Action action, IScheduler scheduler = null)
        {
            // Observable.Start invokes the action on the scheduler right away and emits a single
            // Unit when it finishes, or the exception if it throws.
            return Observable.Start(action, scheduler ?? RxApp.MainThreadScheduler);
        }

        private static IObservable<T> ObservableStart<T>(Func<T> action, IScheduler scheduler = null)
        {
            // Works like the Action overload but emits the function's return value.
            return Observable.Start(action, scheduler ?? RxApp.MainThreadScheduler);
        }
    }
}
