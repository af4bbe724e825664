/*
 * Lets a TextBox carry an IMinMaxTextBoxHelper as an attached property and hands the box to that
 * helper's SetValueBack whenever it loses focus. Setting the property triggers the static
 * subscription, which wires the focus handler. The handler reads the property again when the event
 * fires, so whichever helper is set at that moment is used.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Baseball.App.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
public sealed class MinMaxTextBoxHelper
{
    public static readonly AttachedProperty<IMinMaxTextBoxHelper?> SetBackOnFocusLostProperty =
            AvaloniaProperty.RegisterAttached<MinMaxTextBoxHelper, TextBox, IMinMaxTextBoxHelper?>(
                "SetBackOnFocusLost", null);

    static MinMaxTextBoxHelper()
    {
        // Each change of this property on a TextBox attaches the LostFocus handler once. Changes on any
        // other kind of sender are ignored.
        SetBackOnFocusLostProperty.Changed.Subscribe(v =>
        {
            if (v.Sender is TextBox textBox)
            {
                textBox.LostFocus -= LostFocus;
                textBox.LostFocus += LostFocus;
            }
        });
    }

    public static IMinMaxTextBoxHelper? GetSetBackOnFocusLost(AvaloniaObject obj)
    {
        return obj.GetValue(SetBackOnFocusLostProperty);
    }

    public static void SetSetBackOnFocusLost(AvaloniaObject obj, IMinMaxTextBoxHelper? value)
    {
        obj.SetValue(SetBackOnFocusLostProperty, value);
    }


    private static void LostFocus(object? sender, RoutedEventArgs e)
    {
        var textBox = (TextBox)sender!;
        // If the property has since been cleared to null, the handler stays attached but does
        // nothing.
        GetSetBackOnFocusLost(textBox)?.SetValueBack(textBox);
    }
}
}
