/*
 * Sets the padding of the Border it is attached to from two flags, working it out again when
 * attached and on every property change of the behavior.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.Behaviors
{
    public class MainWindowBorderBehavior : Behavior<Border>
    {
        #region Properties

        public static readonly StyledProperty<bool> ShowStatusBarProperty =
            AvaloniaProperty.Register<MainWindowBorderBehavior, bool>(nameof(ShowStatusBar));

        public bool ShowStatusBar
        {
            get { return GetValue(ShowStatusBarProperty); }
            set { SetValue(ShowStatusBarProperty, value); }
        }

        public static readonly StyledProperty<bool> IsHeaderVisibleProperty =
            AvaloniaProperty.Register<MainWindowBorderBehavior, bool>(nameof(IsHeaderVisible));

        public bool IsHeaderVisible
        {
            get { return GetValue(IsHeaderVisibleProperty); }
            set { SetValue(IsHeaderVisibleProperty, value); }
        }

        #endregion

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateAssociatedObjectPadding();
        }

        /// <summary>
        /// Runs for any property of the behavior, not just the two flags, and may run while no
        /// Border is attached, hence the null check below.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            UpdateAssociatedObjectPadding();
        }

        private void UpdateAssociatedObjectPadding()
        {
            if (AssociatedObject == null) return;

            // Hidden header means no padding on any side, whatever ShowStatusBar says.
            if (!IsHeaderVisible)
            {
                AssociatedObject.Padding = new Thickness(0);
                return;
            }

            // With the header shown, left and right get 19; without the status bar the bottom gets
            // 19 as well, so ShowStatusBar false gives (19, 0, 19, 19).
            if (ShowStatusBar)
                AssociatedObject.Padding = new Thickness(19, 0, 19, 0);
            else
                AssociatedObject.Padding = new Thickness(19, 0, 19, 19);
        }

        #endregion
    }
}
