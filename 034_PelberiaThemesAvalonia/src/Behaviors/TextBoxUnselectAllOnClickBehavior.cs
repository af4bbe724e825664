/*
 * Clears the text selection of a separate TextBox when the associated Button is clicked. The
 * target is a styled property, so it can be bound in XAML; the Click handler is added on attach
 * and removed on detach.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxUnselectAllOnClickBehavior : Behavior<Button>
{
    /// <summary>
    /// Defaults to null, and while it stays null a click does nothing.
    /// </summary>
    public static readonly StyledProperty<TextBox?> TargetTextBoxProperty =
        AvaloniaProperty.Register<TextBoxUnselectAllOnClickBehavior, TextBox?>(nameof(TargetTextBox));

    public TextBox? TargetTextBox
    {
        get => GetValue(TargetTextBoxProperty);
        set => SetValue(TargetTextBoxProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.Click += OnClick;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.Click -= OnClick;
    }

    private void OnClick(object? sender, RoutedEventArgs e)
    {
        if (TargetTextBox == null)
            return;

        TargetTextBox.ClearSelection();
    }
}
