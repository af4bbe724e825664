/*
 * An async command that reports itself unavailable while a run is in progress, so bound controls
 * are disabled during execution.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Mvvm;

public class AsyncSingleCommand : AsyncCommand
{
    private bool _isExecuting;

    public AsyncSingleCommand(Func<Task> command, Func<bool>? canExecute = null) : base(command, canExecute)
    {
    }

    public override bool CanExecute(object? parameter)
    {
        return !_isExecuting && base.CanExecute(parameter);
    }

    public override async Task ExecuteAsync()
    {
        // The finally block clears the flag and notifies again even when the delegate throws, so
        // the command cannot stay disabled.
        _isExecuting = true;
        RaiseCanExecuteChanged();
        try
        {
            await base.ExecuteAsync();
        }
        finally
        {
            _isExecuting = false;
            RaiseCanExecuteChanged();
        }
    }
}
