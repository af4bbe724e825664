/*
 * Holds the media player's placement (docked, or floating with a position and size) and the app's
 * view mode, and announces changes to both. Dock and Undock update the placement and raise
 * PlacementChanged. When the player leaves dock while in a theater mode, Undock first switches to
 * the matching non-theater mode. SetViewMode filters out repeated, re-entrant and disallowed
 * requests. ChangeViewMode then works out the navigation and status-bar settings from the new mode
 * and the current placement, and raises ViewModeChanged, a status-bar event and a theater-panel
 * event through the event manager. The player starts docked.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Telemetry;
using Pelberia.Editor.Model.Events;
using TraceKeys = Pelberia.Editor.Infrastructure.Telemetry.Keys.Activities.Infrastructure;

namespace Pelberia.Editor.Services
{
    /// <summary>
    /// Callers can change TopLeft and Size directly through Position; only Dock and Undock raise
    /// PlacementChanged.
    /// </summary>
    public class PlayerPlacementInfo
    {
        public bool IsDocked { get; set; }

        public Point TopLeft { get; set; } = Point.Empty;

        public Size Size { get; set; } = Size.Empty;
        public PlayerPlacementInfo() { }
    }

    public class ViewModeChangedEventArgs : EventArgs
    {
        public AppViewMode OldViewMode { get; }
        public AppViewMode NewViewMode { get; }
        public ViewModeChangedEventArgs(AppViewMode oldViewMode, AppViewMode newViewMode)
        {
            OldViewMode = oldViewMode;
            NewViewMode = newViewMode;
        }
    }

    public class MediaPlayerPositionService : IMediaPlayerPlacementService
    {
        private readonly IEventManager _eventManager;
        /// <summary>
        /// This is a re-entrancy guard. It is true while ChangeViewMode runs, so if a handler of
        /// the events raised there calls SetViewMode, that request is dropped rather than nested
        /// inside the current change.
        /// </summary>
        private bool _isChangingViewMode;

        public PlayerPlacementInfo Position { get; } = new PlayerPlacementInfo { IsDocked = true };
        public bool IsFullScreenNavigation { get; private set; }

        public AppViewMode ViewMode { get; private set; }

        public event Action PlacementChanged;
        public event EventHandler<ViewModeChangedEventArgs> ViewModeChanged;

        public MediaPlayerPositionService(IEventManager eventManager)
        {
            _eventManager = eventManager;
        }

        public void Dock()
        {
            // This raises PlacementChanged even when the player was already docked, and it leaves
            // the view mode as it is.
            Position.IsDocked = true;
            PlacementChanged?.Invoke();
        }

        /// <summary>
        /// Theater modes require a docked player, so leaving dock first drops to the matching
        /// non-theater mode, laid out for the undocked player: windowed theater to Default,
        /// full-screen theater to FullScreen.
        /// </summary>
        public void Undock()
        {
            // IsDocked must be cleared before SetViewMode runs, so that ChangeViewMode computes
            // its settings for the undocked placement.
            Position.IsDocked = false;
            if (ViewMode == AppViewMode.TheaterWindowed || ViewMode == AppViewMode.TheaterFullScreen)
            {
                var viewMode = ViewMode == AppViewMode.TheaterWindowed ? AppViewMode.Default : AppViewMode.FullScreen;
                SetViewMode(viewMode);
            }

            PlacementChanged?.Invoke();
        }

        public void SetViewMode(AppViewMode viewMode)
        {
            // Asking for the current mode is a no-op that raises no events. A request made during
            // a change is discarded, not queued.
            if (ViewMode == viewMode || _isChangingViewMode)
                return;

            // A theater mode requested while the player is undocked is ignored without any error.
            if ((viewMode == AppViewMode.TheaterWindowed || viewMode == AppViewMode.TheaterFullScreen) && !Position.IsDocked)
                return;

            // The activity may be null, which is why every call on it is null-conditional.
            using var activity = OpenTelemetryClient.Instance.StartActivity(TraceKeys.SetViewMode);
            activity?.SetTag(Keys.Properties.Description, viewMode);

            try
            {
                _isChangingViewMode = true;
                ChangeViewMode(viewMode);
                activity?.SetStatus(ActivityStatusCode.Ok);
            }
            catch (Exception ex)
            {
                activity?.EnrichFromException(ex, "Change view mode failed");
                throw;
            }
            finally
            {
                // The guard is cleared in finally, so an exception thrown by a handler does not
                // leave it set and block every later change.
                _isChangingViewMode = false;
            }
        }

        private void ChangeViewMode(AppViewMode viewMode)
        {
            var oldViewMode = ViewMode;
            // ViewMode is updated before any event is raised, so handlers that read it see the new
            // mode.
            ViewMode = viewMode;

            bool showStatusBar;
            switch (ViewMode)
            {
                case AppViewMode.Default:
                    IsFullScreenNavigation = false;
                    showStatusBar = true;
                    break;
                case AppViewMode.FullScreen:
                    // Docked full screen keeps normal navigation and hides the status bar.
                    // Undocked full screen turns on full-screen navigation and shows the status
                    // bar.
                    IsFullScreenNavigation = !Position.IsDocked;
                    showStatusBar = !Position.IsDocked;
                    break;
                case AppViewMode.TheaterWindowed:
                    IsFullScreenNavigation = true;
                    showStatusBar = true;
                    break;
                case AppViewMode.TheaterFullScreen:
                    IsFullScreenNavigation = true;
                    showStatusBar = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unhandled {viewMode}");
            }

            // The theater panel is closed for every mode except Default and reopened on Default.
            // For example, a switch from FullScreen to TheaterWindowed raises Close again.
            var hasChangedFromDefault = ViewMode != AppViewMode.Default;
            ViewModeChanged?.Invoke(this, new ViewModeChangedEventArgs(oldViewMode, viewMode));
            _eventManager.Raise<StatusBarVisibilityEvent, StatusBarVisibilityEventArgs>(new StatusBarVisibilityEventArgs(showStatusBar));
            _eventManager.Raise<PanelOperationEvent, PanelOperationEventArgs>(new PanelOperationEventArgs
            {
                Placement = PanelPlacement.TheaterMode,
                Type = hasChangedFromDefault ? PanelOperationEventArgs.ActionType.Close : PanelOperationEventArgs.ActionType.Open
            });
        }
    }
}
