/*
 * Exposes a Window's screens, state, position and size through IWindowWrapper, reading and writing
 * the wrapped window directly.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Platform;
using System.Collections.Generic;

namespace Pelberia.Controls.Wrappers
{
    public class WindowWrapper : IWindowWrapper
    {
        /// <summary>
        /// Leaves Window null; it must be assigned before any other member is used, since each one
        /// dereferences it.
        /// </summary>
        public WindowWrapper()
        {

        }

        public WindowWrapper(Window wnd)
        {
            Window = wnd;
        }

        public Screen ScreenFromWindow()
        {
            // Asks the window's screens service which screen holds this window.
            return Window.Screens.ScreenFromWindow(Window);
        }

        public IReadOnlyList<Screen> AllScreens => Window.Screens.All;

        public Window Window { get; set; }

        public WindowState WindowState { get => Window.WindowState; set => Window.WindowState = value; }

        public Avalonia.PixelPoint Position { get => Window.Position; set => Window.Position = value; }
        public double Height { get => Window.Height; set => Window.Height = value; }
        public double Width { get => Window.Width; set => Window.Width = value; }
    }
}
