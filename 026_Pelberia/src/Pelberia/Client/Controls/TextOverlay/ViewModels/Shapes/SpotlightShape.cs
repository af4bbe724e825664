/*
 * Spotlight shape made of an oval in Bounds filled with a radial gradient that is transparent in
 * the middle and solid at the edge. For the Cone type it adds a cone drawn with a horizontal
 * gradient that is strong at the sides and faint in the centre. Hit testing fills the same
 * oval-plus-cone outline into a region and checks the point. Snapping uses only the centre, and
 * the rotator handle is removed from the selectors.
 */
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   public class SpotlightShape : RectangleShape<ISpotlightConfiguration>
   {
      public SpotlightShape(ISpotlightConfiguration config, Guid id, SKRect? bounds = null) : base(config, id)
      {
         Bounds = bounds ?? Bounds;
      }

      public override IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
      {
         get
         {
            // Drops the rotator handle so this shape offers no rotation grip.
            return base.Selectors.Where(x => x.Item2 != ShapePartHit.Rotator);
         }
      }

      public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
      {
         using (var ovalPaint = GetOvalPaint())
         {
            // The oval is drawn first and the cone over it; using blocks dispose each paint and
            // path after drawing.
            canvas.DrawOval(Bounds, ovalPaint);
         }

         if (Configuration.SpotlightType == SpotlightTypes.Cone)
         {
            using (var linearPaint = GetLinearPaint(new SKPoint(Bounds.Left, Bounds.MidY),
                      new SKPoint(Bounds.Right, Bounds.MidY)))
            using (var conePath = GetConePath())
            {
               canvas.DrawPath(conePath, linearPaint);
            }
         }
      }

      private SKPaint GetOvalPaint()
      {
         var color = Configuration.Fill;
         var center = new SKPoint(Bounds.MidX, Bounds.MidY);
         // A unit-radius gradient scaled by half the width and height around the centre fills the
         // Bounds ellipse; for 200×100 bounds it stays transparent inside radii of 40 and 20, then
         // ramps to full Fill at the edge.
         var shader = SKShader.CreateRadialGradient(
            center,
            1,
            new SKColor[]
            {
               color.WithAlpha(0),
               color
            },
            new float[]
            {
               0.4f,
               1f
            },
            SKShaderTileMode.Clamp,
            SKMatrix.CreateScale(Bounds.Width / 2, Bounds.Height / 2, center.X, center.Y));

         return new SKPaint
         {
            Shader = shader,
            ImageFilter = SKImageFilter.CreateBlur(1, 1),
            Style = SKPaintStyle.Fill,
            IsAntialias = true
         };
      }

      private SKPaint GetLinearPaint(SKPoint start, SKPoint end)
      {
         var color = Configuration.Fill;
         // From Left to Right at MidY, the Fill alpha is multiplied by 1, 0.3, 0.1, 0.3 and 1 at
         // 0%, 20%, 50%, 80% and 100%.
         var shader = SKShader.CreateLinearGradient(start,
            end,
            new SKColor[]
            {
               color.WithAlphaMul(1),
               color.WithAlphaMul(0.3),
               color.WithAlphaMul(0.1),
               color.WithAlphaMul(0.3),
               color.WithAlphaMul(1),
            },
            new float[]
            {
               0f,
               0.2f,
               0.5f,
               0.8f,
               1f,
            },
            SKShaderTileMode.Clamp);

         return new SKPaint
         {
            Shader = shader,
            ImageFilter = SKImageFilter.CreateBlur(0.5f, 0.5f),
            Style = SKPaintStyle.Fill,
            IsAntialias = true
         };
      }

      protected override ShapePartHit ContentHitTest(SKPoint location)
      {
         using var region = GetShapeRegion();
         // Coordinates are truncated to integers before the lookup, so 10.9 tests pixel 10.
         return region.Contains((int)location.X, (int)location.Y)
            ? ShapePartHit.Inside
            : ShapePartHit.None;
      }

      private SKRegion GetShapeRegion()
      {
         using var simplyShapePath = GetShapePath();
         // A null path yields an empty region, so nothing is hit.
         if (simplyShapePath == null) return new SKRegion();

         using var filledShapePath = new SKPath();

         //get the real shape - the one that was drawn
         var paint = BorderPaint;
         // A fill-style paint turns the outline into its filled area rather than a stroke band.
         paint.StrokeWidth = 1f;
         paint.IsStroke = false;

         paint.GetFillPath(simplyShapePath, filledShapePath);

         var region = new SKRegion();
         region.SetPath(filledShapePath);
         return region;
      }

      private SKPath GetShapePath()
      {
         var path = new SKPath();
         path.AddOval(Bounds);

         if (Configuration.SpotlightType != SpotlightTypes.Cone)
            return path;

         using (var tailPath = GetConePath())
         {
            //combine the two paths into one
            return path.Op(tailPath, SKPathOp.Union);
         }
      }

      private SKPath GetConePath()
      {
         SKPath? path = null;
         try
         {
            // The apex is fixed at y = −300 in canvas coordinates and does not depend on the top
            // of Bounds.
            var pointOnCircle = new SKPoint(Bounds.MidX, -300);
            var arcBounds = Bounds.InflateBy(-2, -2);
            path = new SKPath();
            path.MoveTo(pointOnCircle);
            // Starting at 180° (the left point) and sweeping 180° clockwise traces the top half of
            // the slightly inset oval to the right point; with forceMoveTo false, a line joins the
            // apex to the arc's start.
            path.ArcTo(arcBounds, 180, 180, false);
            path.LineTo(pointOnCircle);
            path.Close();
            return path;
         }
         catch
         {
            // Disposes a partly built path before rethrowing, so a failure leaves no native path
            // behind.
            path?.Dispose();
            throw;
         }
      }

      public override SKRect GetSnappingBox()
      {
         // A zero-size box at the centre, so snapping sees only the midpoint.
         return new SKRect(Bounds.MidX, Bounds.MidY, Bounds.MidX, Bounds.MidY);
      }

      public override IEnumerable<SKPoint> GetSnappingPoints()
      {
         // The centre is the only snapping point.
         yield return Bounds.Middle();
      }
   }
}
