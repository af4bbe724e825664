using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Draws shapes into an image of the given size.
    /// </summary>
    public interface ISkiaShapesRenderer
	{
        /// <summary>
        /// Returns PNG bytes drawn on the background color.
        /// </summary>
        byte[] RenderPng(IEnumerable<IShape> shapes, SKColor backgroundColor, SKSize imageSize, int quality = 100 /*from 0 (worst quality) to 100 (best quality)*/);
    }
}
