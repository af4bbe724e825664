/*
 * Settable bundle of brush, stroke style and width describing a border.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Controls.Timeline.Styles;

public class BorderStyle
{
    public IBrush Brush { get; set; }

    public StrokeStyle Style { get; set; }

    public float Size { get; set; }
}
