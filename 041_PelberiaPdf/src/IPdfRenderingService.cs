using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Skia;
using Avalonia.VisualTree;
using SkiaSharp;
using Avalonia.Skia.Helpers;
using Avalonia.Rendering;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

#if NETCORE
using Avalonia.Rendering.SceneGraph;
#endif

namespace Pelberia.Pdf
{
    /// <summary>
    /// Provides method to render a visual to PDF
    /// </summary>
    public interface IPdfRenderingService
    {
        /// <summary>
        /// Renders the specified visual to PDF.
        /// </summary>
        /// <param name="visual">The visual to rendered.</param>
        /// <param name="context">The drawing context to be used.</param>        
        void Render(Visual visual, DrawingContext context);
    }
}
