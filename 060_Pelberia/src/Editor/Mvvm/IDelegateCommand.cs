using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelberia.Editor.Mvvm;

/// <summary>
/// Implemented by a specialized class that takes the delegates of this class, and then exposes it as ICommand.
/// </summary>
public interface IDelegateCommand : ICommand
{
    /// <summary>
    /// Calls the can execute change action, propagates to the hook Pelberia library to raise the event CanExecuteChanged
    /// </summary>
    void RaiseCanExecuteChanged();
}

/// <summary>
/// Defines an implementation of <see cref="IDelegateCommand"/> that fascilitates async calls. This interface is used
/// to separate between the two responsiblities (having delegate based on action or func and the async logic.)
/// </summary>
public interface IAsyncCommand : IDelegateCommand
{
    /// <summary>
    /// Task that is used by WPF to kick off the async command delegate
    /// </summary>
    /// <returns>Task</returns>
    Task ExecuteAsync();

    /// <summary>
    /// Attempt to execute the CanExecute delegate, but catch and ignore any task exceptions when run with await
    /// </summary>
    /// <returns>Task for an await, or .Wait() to swallow the execptions</returns>
    Task<bool> ExecuteIfCanAsync();

    /// <summary>
    /// Invalidate the state of this task and raise PropertyChanged notices to update the IsRunning flags.
    /// </summary>
    void Invalidate();
}
