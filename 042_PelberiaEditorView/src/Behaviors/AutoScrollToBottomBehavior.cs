using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Behaviors
{
    /// <summary>
    /// Scrolls the bottom of the content into view when the size of the ScrollViewer is expanded.
    /// For example when used with a ListBox, the bottom of the last list Item would be guaranteed to be in view.
    /// </summary>
    /// <remarks>
    /// Attach this behavior to a ScrollViewer.
    /// </remarks>
    public class AutoScrollToBottomBehavior : Behavior<ScrollViewer>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                AssociatedObject.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.ScrollChanged -= ScrollViewer_ScrollChanged;
            }

            base.OnDetaching();
        }

        private void ScrollViewer_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            // If the updated size is bigger than the viewport, then scroll to the bottom of the content
            if (e.ExtentDelta.Y > 0)
            {
                AssociatedObject?.ScrollToEnd();
            }
        }
    }
}
