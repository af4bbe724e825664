/*
 * Focuses a TextBox once, posting the Focus call to the UI dispatcher when the behaviour is
 * attached.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxFocusOnCreateBehavior : Behavior<TextBox>
{
    private bool _shouldSetFocus = true;

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        if (_shouldSetFocus)
        {
            Dispatcher.UIThread.Post(() =>
            {
                AssociatedObject.Focus();
                // The flag clears only after the posted call has run, so a later re-attach of this
                // instance does not focus again.
                _shouldSetFocus = false;
            });
        }
    }
}
