/*
 * Publishes whether a TextBlock's text is trimmed as the read-only-style attached IsTextTrimmed
 * value, so styles and bindings can react to it. Turning on ExposeIsTextTrimmedProperty hooks the
 * block's LayoutUpdated event, and every layout pass then recomputes the flag.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBlockTrimmingBehavior : AvaloniaObject
{
    public static readonly AttachedProperty<bool> ExposeIsTextTrimmedPropertyProperty =
        AvaloniaProperty.RegisterAttached<TextBlockTrimmingBehavior, TextBlock, bool>("ExposeIsTextTrimmedProperty");

    public static readonly AttachedProperty<bool> IsTextTrimmedProperty =
        AvaloniaProperty.RegisterAttached<TextBlockTrimmingBehavior, TextBlock, bool>("IsTextTrimmed");

    public static void SetExposeIsTextTrimmedProperty(AvaloniaObject element, bool value)
    {
        element.SetValue(ExposeIsTextTrimmedPropertyProperty, value);
    }

    public static bool GetExposeIsTextTrimmedProperty(AvaloniaObject element)
    {
        return element.GetValue(ExposeIsTextTrimmedPropertyProperty);
    }

    public static void SetIsTextTrimmed(AvaloniaObject element, bool value)
    {
        element.SetValue(IsTextTrimmedProperty, value);
    }

    public static bool GetIsTextTrimmed(AvaloniaObject element)
    {
        return element.GetValue(IsTextTrimmedProperty);
    }

    static TextBlockTrimmingBehavior()
    {
        // A single static handler serves every TextBlock; only ExposeIsTextTrimmedProperty is
        // watched, while IsTextTrimmed is an output.
        ExposeIsTextTrimmedPropertyProperty.Changed.Subscribe(OnExposeIsTextTrimmedPropertyChanged);
    }

    private static void OnExposeIsTextTrimmedPropertyChanged(AvaloniaPropertyChangedEventArgs<bool> args)
    {
        if (args.Sender is not TextBlock textBlock)
            return;

        if (args.NewValue.GetValueOrDefault())
        {
            textBlock.LayoutUpdated += OnTextBlockLayoutUpdated;
            // Computes the value at once so it is correct before the next layout pass.
            UpdateIsTrimmed(textBlock);
        }
        else
        {
            // Turning the feature off only stops updates; IsTextTrimmed keeps whatever value it
            // last had.
            textBlock.LayoutUpdated -= OnTextBlockLayoutUpdated;
        }
    }

    private static void OnTextBlockLayoutUpdated(object? sender, EventArgs e)
    {
        if (sender is not TextBlock tb)
            return;

        UpdateIsTrimmed(tb);
    }

    private static void UpdateIsTrimmed(TextBlock tb)
    {
        // When text or layout is missing, the previous IsTextTrimmed value is kept rather than
        // reset to false.
        if (tb.Text == null || // Control is empty
            tb.TextLayout == null) // Text layout is not ready yet.
            return;

        // Any collapsed or overflowed line counts as trimmed, so multi-line blocks are also
        // covered here.
        var isTrimmed = tb.TextLayout.TextLines.Any(x => x.HasCollapsed || x.HasOverflowed);

        SetIsTextTrimmed(tb, isTrimmed);
    }
}
