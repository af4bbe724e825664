/*
 * Supplies the screen resolution and render scale strings that BaseballTelemetry passes to its app
 * context provider, returning null instead of throwing when no screen data is available.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using Pelberia.Baseball.App;

namespace Pelberia.Baseball.Bootstrapper;

internal static class TelemetryScreenInfo
{
    internal static string? GetPrimaryScreenResolution()
    {
        try
        {
            var screen = GetPrimaryScreen();
            return screen == null
                ? null
                : $"{screen.Bounds.Width}x{screen.Bounds.Height}";
        }
        catch (Exception)
        {
            return null;
        }
    }

    internal static string? GetRenderScale()
    {
        try
        {
            // The app's InitialScaling wins when positive, otherwise the primary screen's Scaling
            // is used. Invariant culture keeps 1.5 as "1.5" under any locale.
            if (Application.Current is App.App app && app.InitialScaling > 0)
                return app.InitialScaling.ToString(CultureInfo.InvariantCulture);

            var screen = GetPrimaryScreen();
            if (screen?.Scaling > 0)
                return screen.Scaling.ToString(CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return null;
        }

        return null;
    }

    private static Screen? GetPrimaryScreen()
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
            return null;

        var screens = desktop.MainWindow?.Screens;
        if (screens == null)
            return null;

        // Screens come only from a classic desktop lifetime with a main window. Primary is
        // preferred, then the first screen flagged IsPrimary.
        return screens.Primary ?? screens.All?.FirstOrDefault(s => s.IsPrimary);
    }
}
