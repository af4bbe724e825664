using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Themes.Avalonia;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Infrastructure.Behaviors
{
    public class GridViewKeyHandler : IWillHandleKey
    {
        public bool WillHandleKey(KeyEventArgs e, Control control)
        {
            // Handles Cmd/Ctrl+A only while the grid is not editing, so an editor such as a
            // TextBox gets select-all during editing.
            if (e.Key == Key.A && control is GridView gridView && !gridView.IsEditing &&
                e.KeyModifiers.ToModifiers().HasPlatformCmd())
            {
                // Do not do select all if some other child control handles it, e.g. TextBox
                return true;
            }

            return false;
        }
    }
}
