using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;

namespace ReactiveUI
{
    /// <summary>
    /// <para>ReactiveCommand is an implementation of ICommand whose invocations
    /// are asynchronous. While this isn't normally visible to users of ICommand
    /// (who will simply Execute() the ReactiveCommand and get notified on
    /// CanExecuteChanged via the standard mechanism), it can be useful to know
    /// when your Command is actually executing in order to provide visual
    /// feedback that something is occurring (for example, how the WPF
    /// application at http://j.mp/Zq1Ryy shows a busy indicator when your
    /// login credentials are verified).</para>
    ///
    /// <para>ReactiveCommand also exposes IObservables which tell you about
    /// the asynchronous command invocations - because it is an Observable,
    /// it can be used to power other Observables/Subscribes using the Rx
    /// extension methods like CombineLatest, are also supported starting with
    /// ReactiveUI 5.5.</para>
    ///
    /// <para>ReactiveCommand is conceptually similar in purpose to ReactiveAsyncCommand.</para>
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class wraps IReactiveCommand message bus calls.")]
    public class ReactiveCommand<TResult> : ReactiveCommandBase<object, TResult>, IObservable<TResult>, System.Windows.Input.ICommand
    {
        /// <summary>
        /// Every member forwards to this wrapped command; this class holds no command state of its
        /// own.
        /// </summary>
        private ReactiveCommandBase<object, TResult> _command;

        private ReactiveCommand(ReactiveCommandBase<object, TResult> command)
        {
            _command = command;
        }

        public override IObservable<bool> CanExecute => _command.CanExecute;

        public override IObservable<bool> IsExecuting => _command.IsExecuting;

        public override IObservable<Exception> ThrownExceptions => _command.ThrownExceptions;

        /// <summary>
        /// The wrapped command is disposed whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing) => _command.Dispose();

        protected override bool ICommandCanExecute(object parameter) => ((System.Windows.Input.ICommand)_command).CanExecute(parameter);

        protected override void ICommandExecute(object parameter) => ((System.Windows.Input.ICommand)_command).Execute(parameter);

        /// <summary>
        /// The only way to build one, because the constructor is private.
        /// </summary>
        internal static ReactiveCommand<TResult> Wrap(ReactiveUI.ReactiveCommand<object, TResult> command) => new ReactiveCommand<TResult>(command);

        /// <summary>
        /// The explicit ICommand.Execute goes through the overridable ICommandExecute, which
        /// forwards to the wrapped command's ICommand.Execute.
        /// </summary>
        void System.Windows.Input.ICommand.Execute(object parameter) => ICommandExecute(parameter);

        public override IDisposable Subscribe(IObserver<TResult> observer) => _command.Subscribe(observer);

        public override IObservable<TResult> Execute(object parameter = default) => _command.Execute(parameter);

        public override IObservable<TResult> Execute() => _command.Execute();

        #region ICommand Members
        /// <summary>
        /// Handlers are attached to the wrapped command, so it is the wrapped command that raises
        /// CanExecuteChanged.
        /// </summary>
        event EventHandler System.Windows.Input.ICommand.CanExecuteChanged
        {
            add
            {
                ((System.Windows.Input.ICommand)_command).CanExecuteChanged += value;
            }
            remove
            {
                ((System.Windows.Input.ICommand)_command).CanExecuteChanged -= value;
            }
        }
        #endregion
    }
}
