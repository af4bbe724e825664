/*
 * A synchronous command around an Action, with an optional predicate that defaults to true.
 * Execute and CanExecute both ignore the parameter.
 */
using System;
using System.Windows.Input;

namespace Pelberia.Editor.Mvvm;

public class Command : ICommand
{
    private readonly Func<bool> _canExecute;
    private Action _command;

    public Command(Action command, Func<bool>? canExecute = null)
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
        _command();
    }

    /// <summary>
    /// Raises the event on the calling thread. AsyncCommand instead schedules it on the main thread
    /// scheduler.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? CanExecuteChanged;
}
