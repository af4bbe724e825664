/*
 * Wraps a delegate that returns a task as a command. Execute starts it without waiting, and
 * ExecuteAsync can be awaited. The can-execute predicate defaults to always true, and change
 * notifications are scheduled on RxApp.MainThreadScheduler before CanExecuteChanged fires.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using ReactiveUI;
using Serilog;

namespace Pelberia.Editor.Mvvm;

public class AsyncCommand : IAsyncCommand
{
    private readonly Func<bool> _canExecute;
    private readonly Func<Task> _command;

    public AsyncCommand(Func<Task> command, Func<bool>? canExecute = null)
    {
        _command = command;
        _canExecute = canExecute ?? (() => true);
    }

    public virtual bool CanExecute(object? parameter)
    {
        return _canExecute();
    }

    public void Execute(object? parameter)
    {
        // Execute does not await. The task goes to Forget with a callback that logs the error and
        // the parameter; the delegate itself never receives the parameter.
        ExecuteAsync().Forget(ex => Log.Error(ex, "Execute command with {Parameter} failed", parameter));
    }

    public virtual Task ExecuteAsync()
    {
        return _command();
    }

    public async Task<bool> ExecuteIfCanAsync()
    {
        // Returns false without running when the predicate fails. Exceptions from the delegate
        // reach the awaiting caller.
        if (!CanExecute(null)) return false;

        await ExecuteAsync();
        return true;
    }

    public void Invalidate()
    {
        RaiseCanExecuteChanged();
    }

    public void RaiseCanExecuteChanged()
    {
        Scheduler.Schedule(RxApp.MainThreadScheduler, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
    }

    public event EventHandler? CanExecuteChanged;
}
