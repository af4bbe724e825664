/*
 * On every GotFocus of a TextBox, calls the SelectAllWithSetCaretStart extension with the UI
 * dispatcher; the handler is added on attach and removed on detach.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Extensions;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxSelectAllOnFocusBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.GotFocus += OnAssociatedObjectGotFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

         AssociatedObject.GotFocus -= OnAssociatedObjectGotFocus;
    }

    /// <summary>
    /// Static because it needs only the sender, which the cast assumes is the TextBox the handler
    /// was added to.
    /// </summary>
    private static void OnAssociatedObjectGotFocus(object? sender, GotFocusEventArgs e)
        => ((TextBox)sender!).SelectAllWithSetCaretStart(Dispatcher.UIThread);
}
