/*
 * Fills a path with an image, either repeated as a tile pattern anchored at the path's top-left
 * corner, or drawn once at natural size, clipped to the path and vertically centred when the path
 * is tall enough. Opacity is applied through the paint's alpha. Fill is the only working member,
 * and every other brush member throws NotSupportedException.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Skia.Layout.Brushes
{
    public class ImageBrush : IBrush
    {
        public ImageBrush(SKImage source, float opacity, bool tile = true)
        {
            Source = source;
            Opacity = opacity;
            Tile = tile;
        }

        public SKImage Source { get; }
        public float Opacity { get; }
        public bool Tile { get; }

        public SKColor FillColor => throw new NotSupportedException();

        public void Fill(SKCanvas canvas, SKPath path)
        {
            using (var backgroundPaint = new SKPaint()
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
            })
            {
                canvas.Save();
                try
                {
                    // Opacity becomes the alpha of a white paint, and the cast truncates, so 0.5
                    // gives (byte)127.5 = 127.
                    backgroundPaint.Color = SKColors.White.WithAlpha((byte)(this.Opacity * 255d));

                    if (this.Tile)
                    {
                        // Translating the shader by the bounds' top-left corner makes tiling start
                        // at the path's corner rather than the canvas origin.
                        var shader = this.Source.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, SKMatrix.CreateTranslation(path.Bounds.Left, path.Bounds.Top));

                        backgroundPaint.Shader = shader;
                        canvas.DrawPath(path, backgroundPaint);
                    }
                    else
                    {
                        // The clip keeps the single image inside the path, and the Save/Restore
                        // pair removes it afterwards.
                        canvas.ClipPath(path, SKClipOperation.Intersect, false);
                        SKRect drawRectangle = SKRect.Empty;

                        // When the path is shorter than the image, the image sits at the top-left
                        // corner and the clip crops its overflow.
                        if (path.Bounds.Height < this.Source.Height)
                        {
                            drawRectangle = SKRect.Create(path.Bounds.Location, new SKSize(this.Source.Width, this.Source.Height));
                        }
                        else
                        {
                            // Otherwise the image is centred vertically and stays at the left
                            // edge: a path height of 100 with an image height of 40 gives y = 30.
                            float y = (path.Bounds.Height - this.Source.Height) / 2f;
                            drawRectangle = SKRect.Create(path.Bounds.Location.X, path.Bounds.Location.Y + y, this.Source.Width, this.Source.Height);
                        }

                        canvas.DrawImage(this.Source, drawRectangle, backgroundPaint);
                    }
                }
                catch (Exception ex)
                {
                    // A drawing exception paints the bounds red with the message in white at their
                    // centre, so the failure shows in place and is not rethrown.
                    using (var b = new SKPaint()
                    {
                        Color = SKColors.Red,
                        Style = SKPaintStyle.Fill,
                    })
                    {
                        canvas.DrawRect(path.Bounds, b);
                        b.Color = SKColors.White;
                        canvas.DrawText(ex.Message, (float)path.Bounds.MidX, (float)path.Bounds.MidY, b);
                    }
                }


                canvas.Restore();
            }
        }

        public void FillRect(SKCanvas canvas, SKRect rect)
        {
            throw new NotSupportedException();
        }

        public void Stroke(SKCanvas canvas, SKPath path, float size, StrokeStyle style, SKStrokeCap cap, SKStrokeJoin join, bool isAntialias = true)
        {
            throw new NotSupportedException();
        }

        public void Text(SKCanvas canvas, string text, SKRect frame, SKTypeface typeface, float size, TextDecoration decorations)
        {
            throw new NotSupportedException();
        }
    }
}
