/*
 * Opens a Button's flyout as soon as the pointer enters it, subscribing to PointerEntered when the
 * behavior is attached and unsubscribing on detach.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Behaviors
{
    /// <summary>
    /// Opens a small button's Flyout when the mouse pointer hovers over it.
    /// </summary>
    public class AutoOpenFlyoutButtonBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                AssociatedObject.PointerEntered += Button_PointerEntered;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PointerEntered -= Button_PointerEntered;
            }

            base.OnDetaching();
        }

        private static void Button_PointerEntered(object? sender, PointerEventArgs e)
        {
            // Hovering over a button in an inactive window does nothing: the root from
            // GetRootParent must be a WindowBase with IsActive true, and a button without a flyout
            // is skipped.
            if (sender is Button button && (button.GetRootParent() as WindowBase)?.IsActive == true)
            {
                button.Flyout?.ShowAt(button);
            }
        }
    }
}
