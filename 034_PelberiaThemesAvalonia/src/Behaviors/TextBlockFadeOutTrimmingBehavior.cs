/*
 * Adds an attached flag that gives a single-line TextBlock a fading right edge and a full-text
 * tooltip whenever its text is cut off. Setting the flag hooks the block's LayoutUpdated event so
 * each layout pass recomputes the mask and tooltip, and clearing it unhooks the handler and tries
 * to remove the mask.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBlockFadeOutTrimmingBehavior : AvaloniaObject
{
    public static readonly AttachedProperty<bool> IsFadeOutTrimmingProperty =
        AvaloniaProperty.RegisterAttached<TextBlockFadeOutTrimmingBehavior, TextBlock, bool>("IsFadeOutTrimming");

    public static void SetIsFadeOutTrimming(AvaloniaObject element, bool value)
    {
        element.SetValue(IsFadeOutTrimmingProperty, value);
    }

    public static bool GetIsFadeOutTrimming(AvaloniaObject element)
    {
        return element.GetValue(IsFadeOutTrimmingProperty);
    }

    static TextBlockFadeOutTrimmingBehavior()
    {
        // The static constructor wires one shared change handler for every TextBlock that uses the
        // attached property.
        IsFadeOutTrimmingProperty.Changed.Subscribe(OnIsFadeOutTrimmingChanged);
    }

    private static void OnIsFadeOutTrimmingChanged(AvaloniaPropertyChangedEventArgs<bool> args)
    {
        if (args.Sender is not TextBlock textBlock)
            return;

        if (args.NewValue.GetValueOrDefault())
        {
            textBlock.LayoutUpdated += OnTextBlockLayoutUpdated;
            UpdateOpacityMask(textBlock);
        }
        else
        {
            textBlock.LayoutUpdated -= OnTextBlockLayoutUpdated;
            // Forcing false clears the mask and tooltip, but only when the early checks in
            // UpdateOpacityMask pass and a mask is currently set.
            UpdateOpacityMask(textBlock, false);
        }
    }

    private static void OnTextBlockLayoutUpdated(object? sender, EventArgs e)
    {
        UpdateOpacityMask((TextBlock) sender!);
    }

    private static void UpdateOpacityMask(TextBlock tb, bool? forcedValue = null)
    {
        // Multi-line blocks are left untouched, so the fade is only applied while the text fits on
        // one line.
        if ((tb.Bounds.Width == 0 && tb.Bounds.Height == 0) || // Control is not visible on the screen
            tb.Text == null || // Control is empty
            tb.TextLayout == null || // Text layout is not ready yet.
            tb.TextLayout.TextLines.Count != 1) // Found out the overflow checking is better for single line only.
        {
            return;
        }

        // A forced value overrides the layout check; with no forced value the line is trimmed when
        // it collapsed or overflowed.
        var isTrimmed = forcedValue ?? tb.TextLayout.TextLines.Any(x => x.HasCollapsed || x.HasOverflowed);
        if (isTrimmed)
        {
            tb.OpacityMask = GetFadeOutForeground(tb.Bounds.Width, tb.Margin.Left, tb.Padding.Left, tb.Padding.Right);
            ToolTip.SetTip(tb, tb.Text);
        }
        else if (tb.OpacityMask != null)
        {
            tb.OpacityMask = null; // When the text has enough space to display, clear fade mask, and also unset the tooltip too.
            ToolTip.SetTip(tb, null);
        }
    }

    /// <summary>
    /// The fade starts 20 pixels plus padding and margin before the right edge and ends at the
    /// inner right edge; for width 200, margin 0, padding 5 and 5: start = (200-5-20-5-0)/200 =
    /// 0.85, end = 1-(0+5+5)/200 = 0.95.
    /// </summary>
    private static IBrush GetFadeOutForeground(double lineWidth, double leftMargin, double leftPadding, double rightPadding)
    {
        // Opaque black keeps text fully visible, alpha 50 at 80% of the span dims it, and alpha 0
        // at the end hides it.
        var s1 = new GradientStop(Colors.Black, 0);
        var s2 = new GradientStop(Color.FromArgb(50, 0, 0, 0), 0.8); // should be near width
        var s3 = new GradientStop(Color.FromArgb(0, 0, 0, 0), 1);

        LinearGradientBrush bg = new()
        {
            StartPoint = new RelativePoint((lineWidth - rightPadding - 20 - leftPadding - leftMargin) / lineWidth, 0.0, RelativeUnit.Relative),
            EndPoint = new RelativePoint(1.0 - ((leftMargin + leftPadding + rightPadding) / lineWidth), 0.0, RelativeUnit.Relative)
        };

        bg.GradientStops.Add(s1);
        bg.GradientStops.Add(s2);
        bg.GradientStops.Add(s3);

        return bg;
    }
}
