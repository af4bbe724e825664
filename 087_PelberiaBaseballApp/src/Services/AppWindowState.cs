using Avalonia.Controls;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.App.Services;

/// <summary>
/// The main window's placement as AppWindowService keeps it in local storage: its position, size
/// and state, and the screen it was on.
/// </summary>
public sealed class AppWindowState
{
    public double LocationX { get; set; }

    public double LocationY { get; set; }

    public double Width { get; set; }

    public double Height { get; set; }

    public WindowState WindowState { get; set; }

    public ScreenInfo Screen { get; set; }

    public static AppWindowState Get(IWindowWrapper windowWrapper)
    {
        var screen = windowWrapper.ScreenFromWindow();

        return new AppWindowState
        {
            LocationX = windowWrapper.Position.X,
            LocationY = windowWrapper.Position.Y,
            Width = windowWrapper.Width,
            Height = windowWrapper.Height,
            WindowState = windowWrapper.WindowState,
            Screen = screen == null ? null : new ScreenInfo
            {
                Left = screen.Bounds.X,
                Top = screen.Bounds.Y,
                Width = screen.Bounds.Width,
                Height = screen.Bounds.Height,
                Primary = screen.IsPrimary,
                PixelDensity = screen.Scaling,
            },
        };
    }

    /// <summary>The bounds, scaling and primary flag that tell a screen again on restore.</summary>
    public sealed class ScreenInfo
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool Primary { get; set; }

        public double PixelDensity { get; set; }
    }
}
