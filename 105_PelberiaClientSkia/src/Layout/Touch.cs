/*
 * Tracks one touch's starting point, current point and state.
 */
using SkiaSharp;


namespace Pelberia.Client.Skia.Layout
{
    public class Touch
    {
        public SKPoint StartPosition { get; set; }

        public SKPoint Position { get; set; }

        public TouchState State { get; set; }
    }
}
