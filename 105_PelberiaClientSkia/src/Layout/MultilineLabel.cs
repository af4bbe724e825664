/*
 * Draws a text as a block of lines. With Wrap, TextWrapper breaks it to the frame width using the
 * paint's glyph widths; otherwise it is split only at line feeds. The block is as high as the line
 * count times the font spacing, and each line is aligned on its own measured width.
 */
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Layout;

/// <summary>
/// A text that breaks into lines at word boundaries to fit the frame width (with Wrap), aligned as
/// a block inside the frame, e.g. the message of an empty list.
/// </summary>
public class MultilineLabel : View
{
    private string _text = string.Empty;

    public string Text
    {
        get => _text;
        set
        {
            // Null is stored as empty, so the empty check in RenderSelf also covers it.
            _text = value ?? string.Empty;
            Invalidate();
        }
    }

    public float TextSize { get; set; } = Label.DefaultTextSize;

    public IBrush ForegroundBrush { get; set; } = Label.DefaultForegroundBrush;

    public Alignment HorizontalAlignment { get; set; } = Alignment.Start;

    public Alignment VerticalAlignment { get; set; } = Alignment.Start;

    public TextWrapping TextWrapping { get; set; } = TextWrapping.Wrap;

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (string.IsNullOrEmpty(Text))
        {
            return;
        }

        using var paint = new SKPaint { Color = ForegroundBrush.FillColor, TextSize = TextSize, IsAntialias = true };
        var frame = AbsoluteFrame;
        var lines = TextWrapping == TextWrapping.Wrap
            ? TextWrapper.GetLinesOfText(Text, frame.Width, float.MaxValue, TextSize, paint.GetGlyphWidths(Text)).TextLines
            : Text.Split('\n').ToList();

        var lineHeight = paint.FontSpacing;
        var blockHeight = lineHeight * lines.Count;
        // Three lines at a font spacing of 20 make a block 60 high; centred in a frame whose
        // middle is at 100, the first line's top is at 70.
        var top = VerticalAlignment switch
        {
            Alignment.Center => frame.MidY - blockHeight / 2,
            Alignment.End => frame.Bottom - blockHeight,
            _ => frame.Top
        };

        for (var i = 0; i < lines.Count; i++)
        {
            var line = lines[i];
            var width = paint.MeasureText(line);
            var x = HorizontalAlignment switch
            {
                Alignment.Center => frame.MidX - width / 2,
                Alignment.End => frame.Right - width,
                _ => frame.Left
            };
            // Ascent is negative in Skia, so subtracting it moves from the top of the line down to
            // its baseline.
            canvas.DrawText(line, x, top + lineHeight * i - paint.FontMetrics.Ascent, paint);
        }
    }
}
