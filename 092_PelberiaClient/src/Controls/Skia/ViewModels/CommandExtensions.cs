/*
 * Runs a command only after CanExecute accepts the same parameter, and reports whether it actually
 * ran.
 */
using System.Windows.Input;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public static class CommandExtensions
{
    public static bool ExecuteIfCan(this ICommand cmd, object parameter = null)
    {
        if (cmd.CanExecute(parameter))
        {
            cmd.Execute(parameter);
            return true;
        }
        return false;
    }
}
