/*
 * Holds shared IWillHandleKey instances for use as HotKeyBehavior's attached KeyHandler, together
 * with the main menu handler.
 */
using Avalonia.Input;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Infrastructure.Behaviors;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Editor.View.Behaviors
{
    public static class KeyHandlers
    {
        public static readonly IWillHandleKey GridViewKeyHandler = new GridViewKeyHandler();
        public static readonly IWillHandleKey TreeViewKeyHandler = new TreeViewKeyHandler();
        public static readonly IWillHandleKey MainMenuKeyHandler = new MainMenuKeyHandler();
    }

    public class MainMenuKeyHandler : IWillHandleKey
    {
        /// <summary>
        /// Claims the arrow keys only while the menu control itself has focus, so HotKeyBehavior
        /// leaves them to menu navigation.
        /// </summary>
        public bool WillHandleKey(KeyEventArgs e, global::Avalonia.Controls.Control control) =>
            e.Key is Key.Left or Key.Up or Key.Right or Key.Down &&
            control.IsFocused;
    }
}
