/*
 * Implements IPdfRenderingService by passing the visual and context to PdfRenderer's static
 * single-pass render.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Skia;
using Avalonia.VisualTree;

using SkiaSharp;

namespace Pelberia.Pdf
{
    public class PdfRenderingService : IPdfRenderingService
    {
        public void Render(Visual visual, DrawingContext context)
        {
            PdfRenderer.Render(visual, context);
        }
    }
}
