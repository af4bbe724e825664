using Avalonia.Controls;
using Avalonia.Platform;
using System.Collections.Generic;

namespace Pelberia.Controls.Wrappers
{
    /// <summary>
    /// A window's placement (state, position, size, screens) behind an interface, so view models
    /// can save and restore it without a real window.
    /// </summary>
    public interface IWindowWrapper
    {
        Screen ScreenFromWindow();

        IReadOnlyList<Screen> AllScreens { get; }

        Window Window { get; set; }

        WindowState WindowState { get; set; }

        Avalonia.PixelPoint Position { get; set; }

        double Height { get; set; }

        double Width { get; set; }
    }
}
