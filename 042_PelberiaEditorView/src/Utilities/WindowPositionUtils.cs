/*
 * Saves and restores window placement through WindowPositionInfo. Capture records the last normal
 * position and size, so a maximized window saves its restored bounds, along with its state and
 * content scale. ApplyWindowPositionConfiguration runs before showing and applies position, size
 * and scale by persistence flags. ApplyWindowPositionConfigurationPostShow then restores the
 * maximized state. GetScreensInfoString describes the attached screens.
 */
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Utilities;

public static class WindowPositionUtils
{
    public static WindowPositionInfo GetWindowPositionConfiguration(this CustomWindow window)
    {
        PixelPoint position = window.LastNormalPosition;
        Size size = window.LastNormalSize;
        return new WindowPositionInfo(position.X, position.Y, size.Width, size.Height, (WindowPositionInfo.CommonWindowState)window.WindowState, window.ContentScale.Scale);
    }

    public static void ApplyWindowPositionConfiguration(this CustomWindow window,
        WindowPositionInfo config, WindowPersistenceMode persistenceMode, IApplication application)
    {
        if (config == null)
        {
            return;
        }

        // The position is restored only when some screen contains the saved top-left point.
        // Otherwise the window keeps its default startup location, so it does not open off-screen
        // after a monitor is removed.
        if (persistenceMode.HasFlag(WindowPersistenceMode.Position)
            && application.SystemInfo.AllScreensBounds.Any(sb => sb.Contains(config.X, config.Y)))
        {
            PixelPoint point = new(config.X, config.Y);
            window.Position = point;
            window.LastNormalPosition = point;

            // Manual startup location keeps the platform from re-centering the window over the
            // position just set.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
        }

        if (persistenceMode.HasFlag(WindowPersistenceMode.Size))
        {
            // SizeToContent is switched off first, or the window would size itself to its content
            // and ignore the stored Width and Height.
            window.SizeToContent = SizeToContent.Manual;
            window.Width = config.Width;
            window.Height = config.Height;
            window.LastNormalSize = new(config.Width, config.Height);
        }

        // A stored scale of 0 or less is treated as absent and the current scale is kept.
        if (persistenceMode.HasFlag(WindowPersistenceMode.ContentScale) && config.ContentScale > 0d)
        {
            window.ContentScale.Scale = config.ContentScale;
        }
    }

    public static void ApplyWindowPositionConfigurationPostShow(this CustomWindow window,
        WindowPositionInfo config, WindowPersistenceMode persistenceMode, IApplication application)
    {
        if (config == null)
        {
            return;
        }

        // The maximized state is restored only after the window is shown, and only under the Size
        // flag. Any other saved state, such as minimized, is not reapplied.
        if (persistenceMode.HasFlag(WindowPersistenceMode.Size))
        {
            WindowState state = (WindowState)config.State;
            if (state == WindowState.Maximized)
            {
                window.WindowState = state;
            }
        }
    }

    public static string GetScreensInfoString(this Window window)
    {
        // Screens are joined with "|", and each screen's fields are separated by commas.
        return string.Join("|", window.Screens.All.Select(ToInfoString));
    }

    private static string ToInfoString(Screen screen)
    {
        string primaryInfo = screen.IsPrimary ? "T" : "F";
        // Invariant culture keeps 1.5 as "1.5". A comma decimal separator would collide with the
        // field separator.
        string scaling = screen.Scaling.ToString(CultureInfo.InvariantCulture);
        string bounds = screen.Bounds.ToString().Replace(" ", "");
        return $"{primaryInfo},{scaling},{bounds}";
    }
}
