/*
 * Reports that a tree view handles the four arrow keys itself; the control argument is not
 * consulted.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Editor.View.Behaviors;

public class TreeViewKeyHandler : IWillHandleKey
{
    public bool WillHandleKey(KeyEventArgs e, Control control)
    {
        // Arrow keys
        return e.Key is Key.Up or Key.Down or Key.Left or Key.Right;
    }
}
