using System;
using Pelberia.Infrastructure.Telemetry;

namespace Pelberia.Baseball
{
    /// <summary>
    /// Carries the video player's user actions and angle layout to the video telemetry, and lets the
    /// view models mute the layout change that opening the player causes by itself (it is no user
    /// action).
    /// </summary>
    public static class VideoPlayerTelemetryBridge
    {
        /// <summary>
        /// Set while the player is being opened by the app; the view models clear it once opened.
        /// </summary>
        public static bool SuppressLayoutChangeTelemetry { get; set; }

        /// <summary>
        /// How many layout changes still to come are the app's own while the flag is set.
        /// </summary>
        public static int SuppressNextLayoutChangeTelemetryCount { get; set; }

        /// <summary>
        /// Run once the player opened from the practice session list is shown.
        /// </summary>
        public static Action OnVideoPlayerDisplayedFromSessionListHandler { get; set; }

        /// <summary>
        /// True for a layout change that the app made while opening the player; each such change
        /// uses up one of the suppressed count.
        /// </summary>
        public static bool ShouldSuppressLayoutChangeTelemetry()
        {
            if (!SuppressLayoutChangeTelemetry || SuppressNextLayoutChangeTelemetryCount <= 0)
            {
                return false;
            }

            SuppressNextLayoutChangeTelemetryCount--;
            return true;
        }

        public static void TrackUserAction(string activityName, string description, string actionContext) =>
            TelemetryVideoEvents.TrackUserAction(activityName, description, actionContext);

        public static void UpdateVisibleAnglesContext(string visibleAnglesLayout) =>
            TelemetryVideoEvents.UpdateVideoAngleCount(visibleAnglesLayout);

        public static void UpdateSelectedAnglesContext(string selectedAngles) =>
            TelemetryVideoEvents.UpdateSelectedAngles(selectedAngles);
    }
}
