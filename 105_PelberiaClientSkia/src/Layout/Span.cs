/*
 * Holds the text and styling of one run of text, along with the line index and rectangles assigned
 * to it.
 */
using System;

using SkiaSharp;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Skia.Layout
{
    public class Span
    {
        public string Text { get; set; }

        public IBrush Foreground { get; set; }

        public float TextSize { get; set; }

        /// <summary>
        /// The initializer resolves a typeface for every new span, including copies.
        /// </summary>
        public SKTypeface Typeface { get; set; } = SKTypeface.FromFamilyName("Arial");

        public int Line { get; set; }

        public SKRect Bounds { get; set; }
        
        public SKRect LayoutFrame { get; set; }

        public TextDecoration Decorations { get; set; }

        /// <summary>
        /// The defaults are black text at size 12 with no decorations.
        /// </summary>
        public Span()
        {
            Foreground = new ColorBrush(SKColors.Black);
            TextSize = 12;
            Decorations = TextDecoration.None;
        }

        /// <summary>
        /// Copies the text and style only. Line, Bounds and LayoutFrame keep their defaults, and
        /// the brush and typeface objects are shared by reference.
        /// </summary>
        public Span(Span source)
        {
            Text = source.Text;
            Foreground = source.Foreground;
            TextSize = source.TextSize;
            Typeface = source.Typeface;
            Decorations = source.Decorations;
        }
    }
}
