/*
 * Holds immutable outline settings: width, brush, style, cap, join and antialiasing.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Skia.Layout
{
    public class Stroke
    {
        /// <summary>
        /// The ctor always assigns Size, so this initializer value is overwritten.
        /// </summary>
        public float Size { get; } = 1;

        /// <summary>
        /// If only size and brush are given, the stroke uses Line style, Butt cap and Miter join,
        /// with antialiasing on.
        /// </summary>
        public Stroke(float size, IBrush brush, StrokeStyle style = StrokeStyle.Line, SKStrokeCap cap = SKStrokeCap.Butt, SKStrokeJoin join = SKStrokeJoin.Miter, bool isAntialiasing = true)
        {
            Size = size;
            Brush = brush;
            Style = style;
            Cap = cap;
            Join = join;
            IsAntialiasing = isAntialiasing;
        }

        public IBrush Brush { get; }

        public StrokeStyle Style { get; }

        public SKStrokeCap Cap { get; }

        public SKStrokeJoin Join { get; }

        public bool IsAntialiasing { get; }
    }
}
