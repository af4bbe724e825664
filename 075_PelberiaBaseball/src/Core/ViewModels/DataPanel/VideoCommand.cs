using System;
using System.Windows.Input;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

/// <summary>
/// The play-video command of a report row: the command parameter is the clicked report column,
/// which CanShowVideo checks before ShowVideo runs.
/// </summary>
public sealed class VideoCommand : ICommand
{
    private readonly Action<object> _execute;
    private readonly Func<object, bool> _canExecute;

    public VideoCommand(Action<object> execute, Func<object, bool> canExecute)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
    }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => _canExecute(parameter);

    public void Execute(object parameter)
    {
        if (CanExecute(parameter))
        {
            _execute(parameter);
        }
    }
}
