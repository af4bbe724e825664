/*
 * Checks how the bridge's two static settings work together. With SuppressLayoutChangeTelemetry on
 * and a count of one, only the first ShouldSuppressLayoutChangeTelemetry call returns true and the
 * second returns false.
 */
using Pelberia.Baseball;

namespace Pelberia.Tests.BaseballViews;

public class VideoPlayerTelemetryBridgeTests
{
    [Fact]
    public void Opening_the_player_mutes_only_the_layout_change_it_causes()
    {
        // As the view models do when they open the player themselves.
        VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = true;
        VideoPlayerTelemetryBridge.SuppressNextLayoutChangeTelemetryCount = 1;
        try
        {
            Assert.True(VideoPlayerTelemetryBridge.ShouldSuppressLayoutChangeTelemetry());
            Assert.False(VideoPlayerTelemetryBridge.ShouldSuppressLayoutChangeTelemetry());
        }
        finally
        {
            // Both settings are static and shared by every test in the process, so they are reset
            // in finally even when an assertion fails.
            VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = false;
            VideoPlayerTelemetryBridge.SuppressNextLayoutChangeTelemetryCount = 0;
        }
    }
}
