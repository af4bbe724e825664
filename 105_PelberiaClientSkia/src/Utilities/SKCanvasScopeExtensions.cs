using SkiaSharp;
using System;

namespace Pelberia.Client.Skia.Utilities
{
    ///<inheritdoc/>
    public ref struct SKCanvasRestoreScope : IDisposable
    {
        /// <summary>
        /// As a ref struct the scope stays on the stack and cannot be boxed or captured, so its
        /// lifetime stays tied to the using block.
        /// </summary>
        private SKCanvas _canvas;
        private bool _restored;

        internal SKCanvasRestoreScope(SKCanvas canvas)
        {
            _restored = false;
            ArgumentNullException.ThrowIfNull(canvas);
            _canvas = canvas;
        }

        ///<inheritdoc/>
        public void Dispose()
        {
            // Restore runs at most once per scope. A second Dispose would otherwise pop a save
            // that belongs to an outer scope.
            if (_restored)
            {
                return;
            }
            _canvas.Restore();
            _restored = true;
        }
    }

    /// <summary>
    /// Static extension class containing methods for using
    /// SKCanvas with block scoping pattern
    /// </summary>
    public static class SKCanvasScopeExtensions
    {
        /// <summary>
        /// use:
        /// using (canvas.SaveScope())
        /// {
        ///   throw new Exception("still fine");
        /// }
        /// </summary>
        /// <param name="canvas"></param>
        /// <returns></returns>
        public static SKCanvasRestoreScope SaveScope(this SKCanvas canvas)
        {
            // The null check comes before Save, so nothing is pushed unless a scope exists to pop
            // it.
            ArgumentNullException.ThrowIfNull(canvas);

            canvas.Save();
            return new SKCanvasRestoreScope(canvas);
        }

        /// <summary>
        /// use:
        /// using (canvas.SaveLayerScope())
        /// {
        ///   throw new Exception("still fine");
        /// }
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="bounds"></param>
        /// <param name="layerPaint"></param>
        /// <returns></returns>
        public static SKCanvasRestoreScope SaveLayerScope(
            this SKCanvas canvas, SKRect bounds, SKPaint layerPaint)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(layerPaint);

            // SaveLayer pushes onto the same stack that Restore pops, so one scope type serves
            // both kinds of save.
            canvas.SaveLayer(bounds, layerPaint);
            return new SKCanvasRestoreScope(canvas);
        }
    }
}
