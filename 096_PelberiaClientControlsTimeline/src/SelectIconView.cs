/*
 * Draws a small filled right triangle in the top-left corner of its frame, in a grey brush. Its
 * two legs run along the top and left edges, and each is SelectHeight long regardless of the
 * frame's size. Assigning a new Fill goes through SetAndInvalidate, so the icon is redrawn with
 * it.
 */
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;
using Pelberia.Client.Controls.Timeline.Styles;

namespace Pelberia.Client.Controls.Timeline
{
    internal class SelectIconView : View
    {
        private IBrush _fill;

        public IBrush Fill { get => _fill; set => SetAndInvalidate(ref _fill, value); }
            
        public SelectIconView()
        {
            Fill = new ColorBrush(SKColor.Parse("#636C76"));
        }

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            // Skips the work when the frame lies wholly outside the canvas clip.
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            // The path is rebuilt and disposed on every render, so it always follows the current
            // AbsoluteFrame.
            using(var iconPath = new SKPath())
            {
                iconPath.MoveTo(new SKPoint(AbsoluteFrame.Left, AbsoluteFrame.Top));
                // The hypotenuse runs from (Left + SelectHeight, Top) down to (Left, Top +
                // SelectHeight).
                iconPath.LineTo(new SKPoint(AbsoluteFrame.Left + Style.Sizing.Icons.SelectHeight, AbsoluteFrame.Top));
                iconPath.LineTo(new SKPoint(AbsoluteFrame.Left, AbsoluteFrame.Top + Style.Sizing.Icons.SelectHeight));
                // Returning to the start point closes the outline before it is filled.
                iconPath.LineTo(new SKPoint(AbsoluteFrame.Left, AbsoluteFrame.Top));
                Fill.Fill(canvas, iconPath);
            }
        }
    }
}
