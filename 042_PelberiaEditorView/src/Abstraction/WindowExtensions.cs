using System.Linq;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;
using Pelberia.Editor.View.Abstraction;

namespace Pelberia.Editor.View.Abstraction;

public static class WindowExtensions
{
    /// <summary>
    /// Gets the window which should be parent for dialogs.
    /// This will be main window if there is no other window in the application or none of the windows are active.
    /// </summary>
    /// <param name="window"></param>
    /// <returns></returns>
    public static Window? GetActiveWindow(this Window window)
    {
        // If desired owner is set, it wins over any other rule.
        if (window is AbstractWindow { DesiredOwner: not null } aw)
        {
            return aw.DesiredOwner;
        }

        var owner = Application.Current
            .Windows()
            .FirstOrDefault(w => w.IsActive);

        // With no active window, the most recently activated one is chosen. Windows without
        // IWindowActivationTime are never picked at this step.
        owner ??= Application.Current.Windows().OfType<IWindowActivationTime>()
            .OrderByDescending(w => w.ActivationTime)
            .FirstOrDefault() as Window;

        owner ??= Application.Current.MainWindow();

        // A window is never returned as its own owner, and null then means the dialog gets no
        // parent.
        return window == owner ? null : owner;
    }
}
