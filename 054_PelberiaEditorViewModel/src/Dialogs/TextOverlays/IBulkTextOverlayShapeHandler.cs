/*
 * Declares the canvas operations for bulk text overlays: create a shape from known overlay data,
 * add a shape, remove one by id, find one by column id, read the canvas bounds and background
 * color, and invalidate the canvas.
 */
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays
{
    public interface IBulkTextOverlayShapeHandler
    {
        void Invalidate();

        SKSize CanvasMaxPoint { get; }
        SKColor BackgroundColor { get; set; }

        BulkTextOverlayShape CreateBulkTextOverlayShape(KnownTextOverlayData data);
        void AddShape(IShape shape);
        void RemoveShapeBy(Guid shapeId);
        /// <summary>
        /// The return is nullable, so a column id may match no shape.
        /// </summary>
        BulkTextOverlayShape? FindBulkTextOverlayShapeByColumnId(string columnId);
    }
}
