using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Data;

namespace Pelberia.Controls;

// This is hack class for setting in avalonia view's additional ViewModel properties (hence it is a view's properties)
// that implement ICommand
// It usually needed in CustomControls in styles for binding Commands from Control's datacontext
public class CommandRelay : Avalonia.AvaloniaObject, ICommand
{
    public static readonly Avalonia.DirectProperty<CommandRelay, ICommand> CommandProperty =
        Avalonia.AvaloniaProperty.RegisterDirect<CommandRelay, ICommand>(
            nameof(Command),
            s => s.Command,
            (s, c) => s.Command = c);

    private ICommand _command;
    private IDisposable _subscription;

    public ICommand Command
    {
        get => _command;
        set
        {
            // Assigning the same command again keeps the existing subscription and raises nothing.
            if (_command != value)
            {
                // The old subscription goes first, so events from a replaced command no longer
                // reach listeners.
                _subscription?.Dispose();
                SetAndRaise(CommandProperty, ref _command, value);
                var command = _command;
                // StartWith raises CanExecuteChanged once right away, so listeners re-query
                // CanExecute for the new command.
                if (command != null)
                    _subscription = System.Reactive.Linq.Observable.FromEventPattern<EventHandler, EventArgs>(
                            a => command.CanExecuteChanged += a, r => command.CanExecuteChanged -= r)
                        .StartWith(new System.Reactive.EventPattern<EventArgs>(command, EventArgs.Empty))
                        .Subscribe(v => command_CanExecuteChanged(v.Sender, v.EventArgs));
            }
        }
    }

    private void command_CanExecuteChanged(object sender, EventArgs e)
    {
        CanExecuteChanged?.Invoke(sender, e);
    }

    /// <summary>
    /// With no command set, CanExecute is false and Execute does nothing.
    /// </summary>
    public bool CanExecute(object parameter) => _command?.CanExecute(parameter) ?? false;

    public void Execute(object parameter) => _command?.Execute(parameter);

    public event EventHandler CanExecuteChanged;
}
