/*
 * Draws rectangular, editable text boxes that have a speech-balloon tail. The outline is the
 * Bounds rectangle joined with a tail polygon aimed at the inverse-rotated control point.
 * DrawContent shrinks Bounds to a text area, clips to Bounds, optionally shrinks the font until
 * the text fits, then builds a markdown layout from the configuration's wrap, alignment and style
 * flags and paints it at the vertically aligned top-left. The keyboard interface declines every
 * key here, and derived classes can override KeyDown.
 */
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using System;
using System.Linq;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   public abstract class BaseTextBoxEditableShape<TConfiguration> : ShapeWithControlPoint<TConfiguration>,
      IKeyboardInteractive
      where TConfiguration : class, IEditableTextBoxConfiguration
   {
      protected BaseTextBoxEditableShape(TConfiguration config, Guid id, SKRect? bounds = null) : base(config, id)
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
               // The third argument is a third of the shorter side, for example 20 for a 120×60
               // box; Op returns a new path, so the union survives disposal of both inputs and the
               // caller owns it.
               tailPath.AddPoly(SpeechBalloonHelper.GetTailBasePoint(Bounds, InverseRotatedControlPoint, MathF.Min(Bounds.Width, Bounds.Height) / 3).ToArray());

               //combine the two paths into one
               return path.Op(tailPath, SKPathOp.Union);
            }
         }
      }

      public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
      {
         base.DrawContent(canvas, paint, isEditing);

         var foregorundPaint = GetForegroundPaint();

         var area = Bounds;
         // The border inset applies only when the border is actually visible: a non-zero alpha and
         // a transparency below 100.
         if (Configuration.BorderColor.Alpha > 0 &&
             Configuration.BorderColorTransparency < 100)
         {
            area.Inflate(new SKSize(-Configuration.BorderThickness,
               -Configuration.BorderThickness));
         }

         // Negative inflation shrinks each side; with FontSize 25 the horizontal inset is 3 +
         // (int)2.5 = 5 per side and the vertical inset is 2.
         area.Inflate(-3 - (int)(Configuration.FontSize * 0.1f), -2);

         canvas.Save();
         // The clip uses Bounds, not the inset area, so text can reach the padding but not leave
         // the box; Save and Restore keep the clip local to this call.
         canvas.ClipRect(Bounds, SKClipOperation.Intersect, false);
         DrawText(canvas, Configuration.Text, area, foregorundPaint);
         canvas.Restore();
         // A new paint is created on every draw, so it is disposed here once the text is painted.
         foregorundPaint.Dispose();
      }

      protected SKPaint GetForegroundPaint()
      {
         return SKFontGenerator.CreateSKPaintForText(Configuration);
      }

      //////////////////////////////////////////////////////////////
      #region IKeyboardInteractive implementation
      //////////////////////////////////////////////////////////////

      public bool WillHandleKey(HotKey hotkey)
      {
         return false;
      }

      public virtual bool KeyDown(HotKey key)
      {
         return false;
      }

      #endregion IKeyboardInteractive implementation
      //////////////////////////////////////////////////////////////

      private void DrawText(SKCanvas canvas, string text, SKRect area, SKPaint paint)
      {
         // Auto-shrink changes paint.TextSize before the layout is built, so the layout below uses
         // the reduced size.
         AutoShrinkIfEnabled(text, area.Size, paint);

         // The fifth argument is true only when auto-shrink is off; the fitting probe in
         // AutoShrinkIfEnabled passes false instead.
         var layout = SkiaMarkdownRenderer.CreateLayout(text,
            paint,
            area,
            Configuration.WrapText,
            !Configuration.AutoShrinkText,
            Configuration.HorizontalAlignment,
            CanDrawStroke,
            Configuration.IsUnderline,
            Configuration.IsBold,
            Configuration.IsItalic
         );
         var topLeft = SkiaMarkdownRenderer.CalculateTopLeft(area, layout.MeasuredHeight, Configuration.VerticalAlignment);
         layout.Paint(canvas, topLeft);
      }

      private void AutoShrinkIfEnabled(string text, SKSize area, SKPaint paint)
      {
         if (!Configuration.AutoShrinkText) return;

         // Candidate sizes are bounded by the smallest and largest entries of TextSizesAvailable;
         // each probe sets the size on the shared paint and reports a fit only when both the
         // measured width and height stay within the area.
         SkiaTextUtils.AutoShrink(paint,
            VariantsViewModel.TextSizesAvailable.Min(),
            VariantsViewModel.TextSizesAvailable.Max(),
            (size) =>
            {
               paint.TextSize = size;
               var layout = SkiaMarkdownRenderer.CreateLayout(text,
                  paint,
                  SKRect.Create(area),
                  Configuration.WrapText,
                  false,
                  Configuration.HorizontalAlignment,
                  CanDrawStroke,
                  Configuration.IsUnderline,
                  Configuration.IsBold,
                  Configuration.IsItalic
               );
               return layout.MeasuredHeight <= area.Height && layout.MeasuredWidth <= area.Width;
            });
      }

      /// <summary>
      /// Derived shapes can force the stroke on; the bulk overlay always returns true.
      /// </summary>
      protected virtual bool CanDrawStroke => Configuration.IsStroked;

      public override SkiaCursorType? GetCursor(ShapePartHit partHit)
      {
         // The I-beam cursor appears only inside an editable, non-read-only box; in every other
         // case null is returned.
         return partHit == ShapePartHit.Inside && !IsReadOnly && Configuration.IsTextEditable
            ? SkiaCursorType.Ibeam
            : null;
      }
   }
}
