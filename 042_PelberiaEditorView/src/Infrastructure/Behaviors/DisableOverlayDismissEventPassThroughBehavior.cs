/*
 * Stops the click that dismisses a context menu from also reaching whatever lies under it. Each
 * time the menu opens, the handler checks whether the menu's parent is a Popup and, if so, turns
 * off its OverlayDismissEventPassThrough; menus with any other parent are left alone.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Infrastructure.Behaviors
{
    public class DisableOverlayDismissEventPassThroughBehavior : Behavior<ContextMenu>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Opened += AssociatedObjectOnOpened;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Opened -= AssociatedObjectOnOpened;
            }
            base.OnDetaching();
        }

        private static void AssociatedObjectOnOpened( object? sender, RoutedEventArgs e )
        {
            if (sender is Control parent)
            {
                if (parent.Parent is Popup popup)
                {
                    popup.OverlayDismissEventPassThrough = false;
                }
            }
        }
    }
}
