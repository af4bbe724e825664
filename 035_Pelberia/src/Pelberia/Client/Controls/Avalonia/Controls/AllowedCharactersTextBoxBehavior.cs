using System.Text.RegularExpressions;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Client.Controls.Avalonia.Controls;

/// <summary>
/// Lets a text box take only input after which its whole text still matches RegularExpression
/// and is no longer than MaxLength (0: no limit); other typed or pasted text is dropped.
/// </summary>
public class AllowedCharactersTextBoxBehavior : Behavior<TextBox>
{
    public static readonly StyledProperty<string?> RegularExpressionProperty =
        AvaloniaProperty.Register<AllowedCharactersTextBoxBehavior, string?>(nameof(RegularExpression));

    public static readonly StyledProperty<int> MaxLengthProperty =
        AvaloniaProperty.Register<AllowedCharactersTextBoxBehavior, int>(nameof(MaxLength));

    public string? RegularExpression
    {
        get => GetValue(RegularExpressionProperty);
        set => SetValue(RegularExpressionProperty, value);
    }

    public int MaxLength
    {
        get => GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        // Tunnel runs before the text box inserts the text itself.
        AssociatedObject?.AddHandler(InputElement.TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);
        AssociatedObject?.AddHandler(TextBox.PastingFromClipboardEvent, OnPasting, RoutingStrategies.Bubble);
    }

    protected override void OnDetaching()
    {
        AssociatedObject?.RemoveHandler(InputElement.TextInputEvent, OnTextInput);
        AssociatedObject?.RemoveHandler(TextBox.PastingFromClipboardEvent, OnPasting);
        base.OnDetaching();
    }

    private void OnTextInput(object? sender, TextInputEventArgs e)
    {
        if (AssociatedObject != null && !IsAllowed(TextAfterInput(AssociatedObject, e.Text)))
        {
            e.Handled = true;
        }
    }

    private async void OnPasting(object? sender, RoutedEventArgs e)
    {
        var textBox = AssociatedObject;
        var clipboard = textBox == null ? null : TopLevel.GetTopLevel(textBox)?.Clipboard;
        if (clipboard == null)
        {
            return;
        }

        e.Handled = true;
        var text = await clipboard.GetTextAsync();
        var result = TextAfterInput(textBox!, text);
        if (IsAllowed(result))
        {
            var caret = System.Math.Min(textBox!.SelectionStart, textBox.SelectionEnd) + (text?.Length ?? 0);
            textBox.Text = result;
            textBox.SelectionStart = textBox.SelectionEnd = textBox.CaretIndex = caret;
        }
    }

    /// <summary>The text the box would hold once <paramref name="input"/> replaces the selection.</summary>
    private static string TextAfterInput(TextBox textBox, string? input)
    {
        var text = textBox.Text ?? string.Empty;
        var start = System.Math.Clamp(System.Math.Min(textBox.SelectionStart, textBox.SelectionEnd), 0, text.Length);
        var end = System.Math.Clamp(System.Math.Max(textBox.SelectionStart, textBox.SelectionEnd), 0, text.Length);
        return text.Substring(0, start) + (input ?? string.Empty) + text.Substring(end);
    }

    public bool IsAllowed(string text)
    {
        if (MaxLength > 0 && text.Length > MaxLength)
        {
            return false;
        }

        return string.IsNullOrEmpty(RegularExpression) || Regex.IsMatch(text, RegularExpression);
    }
}
