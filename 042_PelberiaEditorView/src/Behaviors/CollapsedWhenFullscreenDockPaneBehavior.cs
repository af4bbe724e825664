/*
 * Hides a dock pane group by forcing its view model's IsVisibleAllowed to false while the view
 * mode is not default and fullscreen navigation is off, and puts the saved value back when either
 * of those changes.
 */
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.View.Behaviors {
    public class CollapsedWhenFullscreenDockPaneBehavior : BaseFullscreenBehavior<DockPaneGroup> {
        /// <summary>
        /// Null means nothing is saved; a value means the pane was hidden by this behavior and
        /// holds IsVisibleAllowed from before.
        /// </summary>
        private bool? _visibilityBeforeFullscreen;

        protected override void OnViewModeChanged(object sender, ViewModeChangedEventArgs args) {
            // With no attached group or view model, the change is ignored entirely, so nothing is
            // saved or restored.
            if (AssociatedObject?.ViewModel == null) {
                return;
            }

            if (args.NewViewMode == AppViewMode.Default || PlayerPlacement.IsFullScreenNavigation) {
                TryRestorePreviousVisibility();
                return;
            }
            
            // Only the first fullscreen change saves the value, so a repeat change keeps the
            // original state.
            if (!_visibilityBeforeFullscreen.HasValue) _visibilityBeforeFullscreen = AssociatedObject.ViewModel.IsVisibleAllowed;
            AssociatedObject.ViewModel.IsVisibleAllowed = false;
        }

        private void TryRestorePreviousVisibility() {
            if (_visibilityBeforeFullscreen.HasValue) {
                AssociatedObject.ViewModel.IsVisibleAllowed = _visibilityBeforeFullscreen.Value;
                // Clearing it lets the next hide record a fresh state instead of reusing an old
                // one.
                _visibilityBeforeFullscreen = null;
            }
        }
    }
}
