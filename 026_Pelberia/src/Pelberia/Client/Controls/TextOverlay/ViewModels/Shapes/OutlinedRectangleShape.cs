/*
 * Rectangular speech-balloon shape: its outline is the Bounds rectangle joined with a tail polygon
 * aimed at the inverse-rotated control point. Its border is stroked with a dash pattern built from
 * the configured dash type and border thickness.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using System;
using System.Linq;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   public class OutlinedRectangleShape : ShapeWithControlPoint<IOutlinedRectangleConfiguration>
   {
      public OutlinedRectangleShape(IOutlinedRectangleConfiguration config, Guid id, SKRect? bounds = null) : base(config, id)
      {
         Bounds = bounds ?? Bounds;
      }

      protected override SKPath GetShapePath()
      {
         using (var path = new SKPath())
         {
            path.AddRect(Bounds);

            using (var tailPath = new SKPath())
            {
               // The tail argument is a third of the shorter side, for example 40 for a 120×300
               // box; the union from Op is a new path that survives disposal of both inputs.
               tailPath.AddPoly(SpeechBalloonHelper.GetTailBasePoint(Bounds, InverseRotatedControlPoint, MathF.Min(Bounds.Width, Bounds.Height) / 3).ToArray());

               //combine the two paths into one
               return path.Op(tailPath, SKPathOp.Union);
            }
         }
      }

      protected override SKPaint BorderPaint
      {
         get
         {
            var paint = base.BorderPaint;
            // The dash effect is applied on every read of the property, on top of the base paint.
            paint.PathEffect = DashGenerator.GetDash(Configuration.DashType, Configuration.BorderThickness);
            return paint;
         }
      }
   }
}
