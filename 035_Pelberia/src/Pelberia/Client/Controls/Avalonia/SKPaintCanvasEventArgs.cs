using System;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Avalonia
{
    /// <summary>
	/// Event arguments for custom painting.
	/// </summary>
	public class SKPaintCanvasEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SKPaintCanvasEventArgs"/> class.
        /// </summary>
        /// <param name="canvas">The canvas to draw on.</param>
        /// <param name="info">The information about the surface.</param>
        /// <param name="layerType">The layer being painted.</param>
        public SKPaintCanvasEventArgs(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            this.Canvas = canvas;
            this.Info = info;
            this.LayerType = layerType;
        }

        /// <summary>
        /// Gets the canvas to draw on.
        /// </summary>
        public SKCanvas Canvas { get; }

        /// <summary>
        /// Gets the surface information.
        /// </summary>
        public SKImageInfo Info { get; }

        /// <summary>
        /// Gets the layer information
        /// </summary>
        public RenderLayerType LayerType { get; }
    }
}
