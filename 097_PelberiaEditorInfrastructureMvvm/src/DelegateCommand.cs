using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Editor.Mvvm;
namespace Pelberia.Editor.Infrastructure.Mvvm.Reactive;
#pragma warning disable CA1062 // Validate arguments of public methods
/// <summary>
/// Command used to execute action from the UI
/// </summary>
/// <seealso cref="ICommand" />
internal class DelegateCommand : ReactiveObject, IDelegateCommand
{
    private readonly Action _action;
    /// <summary>
    /// Stays null when only the action is given, and CanExecute then always returns true.
    /// </summary>
    private readonly Func<bool> _canExecuteFunc;
    /// <summary>
    /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
    /// </summary>
    /// <param name="executeMethod">The execute method.</param>
    public DelegateCommand(Action executeMethod)
    {
        _action = executeMethod;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
    /// </summary>
    /// <param name="executeMethod">The execute method.</param>
    /// <param name="canExecute">The can execute method.</param>
    public DelegateCommand(Action executeMethod, Func<bool> canExecute)
    {
        _action = executeMethod;
        _canExecuteFunc = canExecute;
    }
    #region ICommand Members
#pragma warning disable CA2219 // Do not raise exceptions in finally clauses
    /// <summary>
    /// Determines whether this instance can execute the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    /// <returns>true if this instance can execute the specified parameter; otherwise, false.</returns>
    public bool CanExecute(object? parameter)
    {
        // The parameter is ignored. Without a predicate the command is always executable.
        return _canExecuteFunc == null || _canExecuteFunc();
    }
    /// <summary>
    /// Executes the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    public void Execute(object? parameter)
    {
        // A null action makes Execute do nothing rather than throw.
        _action?.Invoke();
    }
#pragma warning restore CA2219 // Do not raise exceptions in finally clauses
    /// <summary>
    /// Occurs when [can execute changed].
    /// </summary>
    public event EventHandler? CanExecuteChanged;
    #endregion
    /// <summary>
    /// Raises the can execute changed.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        // The event is queued on the main-thread scheduler so handlers run on the UI thread,
        // possibly after this method returns. Subscribers are read when the work runs, not when it
        // is queued.
        Scheduler.Schedule(RxApp.MainThreadScheduler, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
    }
}
/// <summary>
/// Command used to execute action from the UI
/// </summary>
/// <typeparam name="T">The type of the argument.</typeparam>
internal class DelegateCommand<T> : IDelegateCommand<T>
{
    private readonly Action<T?> _action;
    /// <summary>
    /// Null means every argument is accepted.
    /// </summary>
    private readonly Func<T?, bool>? _canExecuteFunc;
    /// <summary>
    /// Initializes a new instance of the <see cref="DelegateCommand{T}" /> class.
    /// </summary>
    /// <param name="executeMethod">The execute method.</param>
    public DelegateCommand(Action<T?> executeMethod)
    {
        _action = executeMethod;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="DelegateCommand{T}" /> class.
    /// </summary>
    /// <param name="executeMethod">The execute method.</param>
    /// <param name="canExecute">The can execute method.</param>
    public DelegateCommand(Action<T?> executeMethod, Func<T?, bool> canExecute)
    {
        _action = executeMethod;
        _canExecuteFunc = canExecute;
    }
    /// <summary>
    /// Determines whether this instance can execute the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    /// <returns>true if this instance can execute the specified parameter; otherwise, false.</returns>
    public bool CanExecute(object? parameter)
    {
        // A null argument becomes default(T), so for T = int the predicate sees 0. An argument of
        // another type throws InvalidCastException from the cast.
        return _canExecuteFunc is null || _canExecuteFunc.Invoke(parameter is null ? default : (T)parameter);
    }
    /// <summary>
    /// Executes the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    public void Execute(object? parameter)
    {
        // Converts the argument the same way as CanExecute, so both see the same value.
        _action(parameter is null ? default : (T)parameter);
    }
    /// <summary>
    /// Occurs when [can execute changed].
    /// </summary>
    public event EventHandler? CanExecuteChanged;
    /// <summary>
    /// Raises the can execute changed.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        // Uses the same UI-thread scheduling as the non-generic command.
        Scheduler.Schedule(RxApp.MainThreadScheduler, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
    }
}
#pragma warning restore CA1062 // Validate arguments of public methods
