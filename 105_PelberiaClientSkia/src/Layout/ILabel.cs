/*
 * Text settings for a label: its typeface, the brush that draws the text, the text size and the
 * text itself.
 */
using SkiaSharp;

using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Layout.Interfaces;


namespace Pelberia.Client.Skia.Layout;
public interface ILabel
{
    SKTypeface Typeface { get; set; }
    IBrush ForegroundBrush { get; set; }
    float TextSize { get; set; }
    string Text { get; set; }
}
