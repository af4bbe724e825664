/*
 * Builds ReactiveUI commands whose results are delivered on RxApp.MainThreadScheduler unless the
 * caller passes another scheduler. One overload takes a typed parameter and the other takes none.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.Mvvm
{
    public class ReactiveCommandFactory
    {
        public static ReactiveCommand<T, Unit> Create<T>(Action<T> execute, IObservable<bool>? canExecute = null, IScheduler? outputScheduler = null)
        {
            // Only a missing scheduler is replaced; execute and canExecute are passed to
            // ReactiveUI unchanged.
            return ReactiveCommand.Create(execute, canExecute, outputScheduler ?? RxApp.MainThreadScheduler);
        }

        public static ReactiveCommand<Unit, Unit> Create(Action execute, IObservable<bool>? canExecute = null, IScheduler? outputScheduler = null)
        {
            return ReactiveCommand.Create(execute, canExecute, outputScheduler ?? RxApp.MainThreadScheduler);
        }
    }
}
