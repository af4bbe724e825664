/*
 * Freehand stroke whose geometry is an SKPath stored in the configuration. Bounds start as the
 * path's own bounds, and each move or resize is mirrored onto the path with a translation or scale
 * matrix so the stroke follows the box. Drawing strokes the path with round caps, using a
 * simplified copy while the shape is still being created. Hit testing uses a widened outline of
 * the stroke and always misses live shapes. The shape has no minimum size, snapping box, grid
 * alignment, normalization or selection after creation.
 */
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using SkiaSharp;
using System;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   public class FreeHandDrawShape : RectangleShape<IFreeHandDrawConfiguration>, IFreeHandDrawableShape
   {
      private readonly Shadow _shadow;

      public override Shadow? BorderShadow => _shadow;
      public bool IsLive { get; }
      public override SKSize MinSize => SKSize.Empty;
      public override bool ShouldNormalize => false;
      public override bool IsAlignableToGrid => false;
      public override bool ShouldSelectAfterCreate => false;
      public SKPath Path
      {
         get => Configuration.Path;
         set => Configuration.Path = value;
      }

      public FreeHandDrawShape(IFreeHandDrawConfiguration config, bool isLive, Guid id, SKRect? bounds = null) : base(config, id)
      {
         // Shadow offset of 3,3 in black at alpha 200, returned as the border shadow.
         _shadow = new Shadow(new SKPoint(0, 0), new SKPoint(3, 3), new SKColor(0, 0, 0, 200));

         IsLive = isLive;
         // Without explicit bounds, the box starts as the tight bounds of the configured path.
         Bounds = bounds ?? Configuration.Path.Bounds;
      }

      public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
      {
         var path = Path;
         if (IsBeingCreated)
         {
            // The simplified result is only drawn; Path itself is not reassigned.
            path = SKPathSimplification.SimplifyPath(path);
         }

         var borderPaint = BorderPaint;

         borderPaint.StrokeCap = SKStrokeCap.Round;
         canvas.DrawPath(path, borderPaint);
      }

      public override void MoveLocationBy(SKPoint delta, bool isMovedByUser)
      {
         base.MoveLocationBy(delta, isMovedByUser);

         // A zero delta skips the transform; otherwise the path is translated by the same delta as
         // the bounds.
         if (delta != SKPoint.Empty)
         {
            Path.Transform(SKMatrix.CreateTranslation(delta.X, delta.Y));
         }
      }

      public override void ChangeSizeBy(float deltaX, float deltaY, bool isResizedByUser)
      {
         base.ChangeSizeBy(deltaX, deltaY, isResizedByUser);

         if (!deltaX.NearEqualTo(0, float.Epsilon) || !deltaY.NearEqualTo(0, float.Epsilon))
         {
            // The base call has already resized Bounds, so the old size is the new size minus the
            // delta: width 100 after deltaX 20 gives a factor of 100/80 = 1.25, anchored at the
            // top-left.
            Path.Transform(SKMatrix.CreateScale(Bounds.Width / (Bounds.Width - deltaX), Bounds.Height / (Bounds.Height - deltaY), Bounds.Location.X, Bounds.Location.Y));
         }
      }

      protected override ShapePartHit ContentHitTest(SKPoint location)
      {
         // Live shapes are never hit.
         if (IsLive)
         {
            return ShapePartHit.None;
         }

         return GetLineRegion().ContainsPoint(location)
            ? ShapePartHit.Inside
            : ShapePartHit.None;
      }

      private SKRegion GetLineRegion()
      {
         //Make a path that closely resembles the line shape from the hand drawn one
         var simplyShapePath = new SKPath();

         var paint = BorderPaint;
         // A 4-pixel line becomes a 28-pixel band, 14 on each side, so clicks near a thin stroke
         // still count.
         paint.StrokeWidth = paint.StrokeWidth + 24;

         paint.GetFillPath(Path, simplyShapePath);

         var region = new SKRegion();
         region.SetPath(simplyShapePath);
         return region;
      }

      public override SKRect GetSnappingBox()
      {
         // An empty box keeps this shape out of snapping.
         return SKRect.Empty;
      }
   }
}
