/*
 * Shows a TextBlock's full text as a tooltip only while the text is cut off. After every layout
 * pass of the TextBlock it inspects the text lines and sets or clears the tooltip on the target
 * control, or on the TextBlock itself when no target is set.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBlockAutoToolTipWhenTrimmedBehavior : Behavior<TextBlock>
{
    public static readonly DirectProperty<TextBlockAutoToolTipWhenTrimmedBehavior, Control?> ToolTipTargetControlProperty =
        AvaloniaProperty.RegisterDirect<TextBlockAutoToolTipWhenTrimmedBehavior, Control?>(nameof(ToolTipTargetControl),
            o => o.ToolTipTargetControl, (o, value) => o.ToolTipTargetControl = value);

    private Control? _toolTipTargetControl;

    public Control? ToolTipTargetControl
    {
        get => _toolTipTargetControl;
        set => SetAndRaise(ToolTipTargetControlProperty, ref _toolTipTargetControl, value);
    }

    public static readonly StyledProperty<bool> IsAutoTooltipUpdateEnabledProperty =
        AvaloniaProperty.Register<TextBlockAutoToolTipWhenTrimmedBehavior, bool>(
            nameof(IsAutoTooltipUpdateEnabled), defaultValue: true);

    public bool IsAutoTooltipUpdateEnabled
    {
        get => GetValue(IsAutoTooltipUpdateEnabledProperty);
        set => SetValue(IsAutoTooltipUpdateEnabledProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        // The check runs on every LayoutUpdated, so the tooltip follows resizes and text changes
        // without other triggers.
        AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
    }

    private void AssociatedObject_LayoutUpdated(object? sender, EventArgs e)
    {
        UpdateTooltip();
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;
        }

        base.OnDetaching();
    }

    private void UpdateTooltip()
    {
        // A TextBlock with no layout yet or zero size is skipped, because its lines would not
        // reflect the real trimming.
        if (AssociatedObject?.TextLayout == null || (AssociatedObject.Bounds.Width == 0 && AssociatedObject.Bounds.Height == 0))
        {
            return;
        }

        if (!IsAutoTooltipUpdateEnabled)
        {
            return;
        }

        // Any exception while reading the layout is swallowed, leaving the tooltip unchanged for
        // that pass.
        try
        {
            // Trimmed means any line is collapsed or overflowed, or the text is not empty yet
            // every laid-out line has zero width.
            var isTrimmed = AssociatedObject.TextLayout.TextLines.Any(x => x.HasCollapsed || x.HasOverflowed) ||
                            !string.IsNullOrEmpty(AssociatedObject.Text) &&
                            AssociatedObject.TextLayout.TextLines.All(l => l.Width == 0);

            // Passing null when the text fits removes the tooltip.
            ToolTip.SetTip(ToolTipTargetControl ?? AssociatedObject, isTrimmed ? AssociatedObject.Text : null);
        }
        catch (Exception)
        {
        }
    }
}
