/*
 * Hides any visual while the view mode is not default and fullscreen navigation is off. On leaving
 * that state it binds IsVisible to OriginalIsVisible instead of restoring a saved value.
 */
using Avalonia;
using Avalonia.Controls;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.View.Behaviors {
    public class CollapsedWhenFullscreenUIElementBehavior : BaseFullscreenBehavior<Visual> {
        /// <summary>
        /// Defaults to false, so if it is never set, restoring binds IsVisible to false and the
        /// element stays hidden.
        /// </summary>
        public static readonly StyledProperty<bool> OriginalIsVisibleProperty =
            AvaloniaProperty.Register<CollapsedWhenFullscreenUIElementBehavior, bool>(
                nameof(OriginalIsVisible), false);

        public bool OriginalIsVisible {
            get => GetValue(OriginalIsVisibleProperty);
            set => SetValue(OriginalIsVisibleProperty, value);
        }

        protected override void OnViewModeChanged(object sender, ViewModeChangedEventArgs args) {
            if (args.NewViewMode == AppViewMode.Default || PlayerPlacement.IsFullScreenNavigation) {
                TryRestorePreviousVisibility();
                return;
            }
            
            // Nothing is saved first; the value shown again comes only from OriginalIsVisible.
            AssociatedObject.IsVisible = false;
        }

        private void TryRestorePreviousVisibility() {
            AssociatedObject.Bind(Visual.IsVisibleProperty, this.GetObservable(OriginalIsVisibleProperty));
        }
    }
}
