/*
 * Gives a TextBox keyboard focus each time it is attached to the visual tree; OnAttached
 * subscribes to AttachedToVisualTree and OnDetaching unsubscribes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxFocusOnAppearBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.AttachedToVisualTree += OnAssociatedObjectAttachedToVisualTree;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.AttachedToVisualTree -= OnAssociatedObjectAttachedToVisualTree;
    }

    /// <summary>
    /// The cast assumes the sender is the TextBox the handler was added to, so the box that just
    /// joined the tree is focused.
    /// </summary>
    private void OnAssociatedObjectAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e) => ((TextBox)sender!).Focus();
}
