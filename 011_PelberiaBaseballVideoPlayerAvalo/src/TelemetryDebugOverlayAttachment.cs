using Avalonia.Controls;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// Puts the telemetry debug overlay over a player's root grid when the app has given a factory
/// for it (MultiVideoPlayerControl.TelemetryDebugOverlayFactory); otherwise the grid stays as it is.
/// </summary>
internal static class TelemetryDebugOverlayAttachment
{
    public static void AttachIfConfigured(Grid grid)
    {
        if (MultiVideoPlayerControl.TelemetryDebugOverlayFactory?.Invoke() is not { } overlay)
            return;

        Grid.SetRowSpan(overlay, int.MaxValue);
        Grid.SetColumnSpan(overlay, int.MaxValue);
        grid.Children.Add(overlay);
    }
}
