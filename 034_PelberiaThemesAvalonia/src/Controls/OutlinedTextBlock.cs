using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A text block whose text is drawn with an outline (<see cref="Stroke"/>, <see cref="StrokeThickness"/>)
/// under its fill, so it stays readable over video.
/// </summary>
public class OutlinedTextBlock : TextBlock
{
    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<OutlinedTextBlock, IBrush?>(nameof(Stroke), Brushes.Black);

    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<OutlinedTextBlock, double>(nameof(StrokeThickness), 2);

    static OutlinedTextBlock()
    {
        AffectsRender<OutlinedTextBlock>(StrokeProperty, StrokeThicknessProperty);
    }

    protected override Type StyleKeyOverride => typeof(TextBlock);

    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    protected override void RenderTextLayout(DrawingContext context, Point origin)
    {
        if (string.IsNullOrEmpty(Text) || Stroke is null || StrokeThickness <= 0)
        {
            base.RenderTextLayout(context, origin);
            return;
        }

        var text = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection,
            new Typeface(FontFamily, FontStyle, FontWeight), FontSize, Foreground)
        {
            MaxTextWidth = Math.Max(0, Bounds.Width - Padding.Left - Padding.Right),
            TextAlignment = TextAlignment,
        };
        var geometry = text.BuildGeometry(origin);
        if (geometry is null)
        {
            base.RenderTextLayout(context, origin);
            return;
        }

        // The outline is drawn first so the fill covers its inner half.
        context.DrawGeometry(null, new Pen(Stroke, StrokeThickness * 2), geometry);
        context.DrawGeometry(Foreground, null, geometry);
    }
}
