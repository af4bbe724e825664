using System;
using System.Windows.Input;

namespace TelvaRia.Core.Extensions
{
    // Summary:
    //     Basic implementation of the System.Windows.Input.ICommand interface.
    public class DelegateCommand<T> : ICommand, IDelegateCommand
    {
        // Summary:
        //     Creates a new instance of a System.Windows.Input.ICommand, specifying only
        //     the execute action; the command can always execute.
        //
        // Parameters:
        //   execute:
        //     The action invoked by System.Windows.Input.ICommand.Execute(System.Object).
        public DelegateCommand(Action<T> execute) : this(execute, null) { }

        // Summary:
        //     Creates a new instance of a System.Windows.Input.ICommand, specifying both
        //     the execute action and the can execute function.
        //
        // Parameters:
        //   execute:
        //     The action invoked by System.Windows.Input.ICommand.Execute(System.Object).
        //
        //   canExecute:
        //     The function evaluated by System.Windows.Input.ICommand.CanExecute(System.Object).
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            // Neither delegate is checked for null; a null execute fails only when Execute runs.
            _execute = execute;
            _canExecute = canExecute;
        }

        // Summary:
        //     Occurs when changes occur that affect whether the command should execute.
        public event EventHandler CanExecuteChanged;

        // Summary:
        //     Defines the method that determines whether the command can execute in its
        //     current state.
        //
        // Parameters:
        //   parameter:
        //     The command parameter.
        //
        // Returns:
        //     true if this command can be executed; otherwise, false.
        public bool CanExecute(T parameter)
        {
            // Without a canExecute function the command is always enabled.
            return _canExecute?.Invoke(parameter) ?? true;
        }

        // Summary:
        //     Defines the method that determines whether the command can execute in its
        //     current state.
        //
        // Parameters:
        //   parameter:
        //     The command parameter.
        //
        // Returns:
        //     true if this command can be executed; otherwise, false.
        bool ICommand.CanExecute(object parameter) { return CanExecute((T)parameter); }

        // Summary:
        //     Defines the method to be called when the command is invoked.
        //
        // Parameters:
        //   parameter:
        //     The command parameter.
        public void Execute(T parameter) { _execute(parameter); }

        // Summary:
        //     Defines the method to be called when the command is invoked.
        //
        // Parameters:
        //   parameter:
        //     The command parameter.
        void ICommand.Execute(object parameter) { Execute((T)parameter); }

        // Summary:
        //     Raises CanExecuteChanged so that the CanExecute value is re-evaluated.
        public void RaiseCanExecuteChanged() { CanExecuteChanged?.Invoke(this, EventArgs.Empty); }

        private Action<T> _execute;
        private Func<T, bool> _canExecute;
    }
}
