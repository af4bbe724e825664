/*
 * Builds commands by wrapping the given delegates in DelegateCommand instances, which raise
 * CanExecuteChanged on the ReactiveUI main-thread scheduler.
 */
using System;
using Pelberia.Editor.Mvvm;
namespace Pelberia.Editor.Infrastructure.Mvvm.Reactive;
public class ReactiveMvvmManager : IMvvmManager
{
    public IDelegateCommand CreateCommand(Action executeMethod)
    {
        return new DelegateCommand(executeMethod);
    }
    public IDelegateCommand CreateCommand(Action executeMethod, Func<bool> canExecute)
    {
        return new DelegateCommand(executeMethod, canExecute);
    }
    /// <summary>
    /// The command casts a non-null parameter to T and passes default(T) when the parameter is
    /// null.
    /// </summary>
    public IDelegateCommand<T> CreateCommand<T>(Action<T?> executeMethod)
    {
        return new DelegateCommand<T>(executeMethod);
    }
    public IDelegateCommand<T> CreateCommand<T>(Action<T?> executeMethod, Func<T?, bool> canExecute)
    {
        return new DelegateCommand<T>(executeMethod, canExecute);
    }
}
