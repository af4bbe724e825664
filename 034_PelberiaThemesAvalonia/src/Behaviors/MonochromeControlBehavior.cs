/*
 * Declares two attached properties that hold an optional palette value on a control, one
 * registered for Button hosts and one for TextBox hosts. The static Get and Set pairs are the
 * accessors XAML uses to read and write them. This class only stores the values and applies
 * nothing itself.
 */
using Avalonia;
using Avalonia.Controls;


namespace Pelberia.Themes.Avalonia.Behaviors;

public class MonochromeControlBehavior : AvaloniaObject
{
    public static readonly AttachedProperty<ButtonPalette?> ButtonPaletteProperty =
        AvaloniaProperty.RegisterAttached<MonochromeControlBehavior, Button, ButtonPalette?>(
            "ButtonPalette");

    public static readonly AttachedProperty<TextBoxPalette?> TextBoxPaletteProperty =
        AvaloniaProperty.RegisterAttached<MonochromeControlBehavior, TextBox, TextBoxPalette?>(
            "TextBoxPalette");

    public static void SetButtonPalette(AvaloniaObject element, ButtonPalette? value)
    {
        element.SetValue(ButtonPaletteProperty, value);
    }

    public static ButtonPalette? GetButtonPalette(AvaloniaObject element)
    {
        return element.GetValue(ButtonPaletteProperty);
    }

    public static void SetTextBoxPalette(AvaloniaObject element, TextBoxPalette? value)
    {
        element.SetValue(TextBoxPaletteProperty, value);
    }

    public static TextBoxPalette? GetTextBoxPalette(AvaloniaObject element)
    {
        return element.GetValue(TextBoxPaletteProperty);
    }
}
