/*
 * Raises CanExecuteChanged on one or more delegate commands, called as an extension on an object
 * that sends property-change notifications.
 */
using System.ComponentModel;
using System.Linq;

namespace Pelberia.Editor.Mvvm;

public static class INotifyPropertyChangedExtensions
{
    public static void InvalidateCommands(this INotifyPropertyChanged obj, params IDelegateCommand[] commands)
    {
        if (commands == null) return;

        // Distinct makes a command listed twice raise only once. A null array returns early, and
        // null entries are skipped in InvalidateCommand.
        foreach (var cmd in commands.Distinct()) InvalidateCommand(obj, cmd);
    }

    public static void InvalidateCommand(this INotifyPropertyChanged obj, IDelegateCommand command)
    {
        command?.RaiseCanExecuteChanged();
    }
}
