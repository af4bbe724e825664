/*
 * Extension methods that tie focus and Enter-key handling to an input control through Rx
 * subscriptions built from its events. The caller keeps the returned IDisposable; disposing it
 * detaches the handler.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace TelvaRia.Controls.Extensions;

public static class ControlsExtensions
{
    public static IDisposable FocusOnLoad(this InputElement inputElement)
    {
        return Observable.FromEventPattern<VisualTreeAttachmentEventArgs>(inputElement, nameof(InputElement.AttachedToVisualTree))
            .Select(static e => e.EventArgs)
            .Subscribe(_ => inputElement.FocusSafe());
    }

    /// <summary>
    /// Any exception thrown by Focus is caught and discarded, so the attach subscription in
    /// FocusOnLoad never fails because of it.
    /// </summary>
    public static void FocusSafe(this InputElement inputElement)
    {
        try
        {
            inputElement.Focus();
        }
        catch
        {
        }
    }

    public static IDisposable ExecuteOnEnterKey(this InputElement inputElement, Action<string> action)
    {
        return Observable.FromEventPattern<KeyEventArgs>(inputElement, nameof(InputElement.KeyUp))
            .Select(static e => e.EventArgs)
            .Subscribe(e =>
            {
                if ((e.Key == Key.Enter) || (e.Key == Key.Enter))
                {
                    // The action gets the Text of a TextBox or AutoCompleteBox, which may be null;
                    // for any other control, GetTextValue throws NotSupportedException when the
                    // key is released.
                    action(GetTextValue(inputElement));
                }
            });
    }

    private static string? GetTextValue(this InputElement inputElement)
    {
        switch (inputElement)
        {
            case TextBox tb:
                return tb.Text;
            case AutoCompleteBox acb:
                return acb.Text;
            default:
                throw new NotSupportedException("Not supported control: " + inputElement.GetType().Name);
        }
    }
}
