/*
 * Extension methods that change the canvas scale and scroll offsets. They cover stepping the zoom,
 * zooming around a viewport point, resetting to 100 percent, and fitting a saved rectangle or a
 * set of shapes into the viewport. Offsets are in scaled coordinates. So each fitting method sets
 * Scale first, reads it back, and multiplies canvas positions by that value to get the offsets.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;

public static class TaggingCanvasScalingExtensions
{
    /// <summary>
    /// The extent point under pointOnViewport goes through AdjustLocationWithScale and is
    /// multiplied by the new scale. It is then passed with pointOnViewport to
    /// SetOffsetByPointsDelta.
    /// </summary>
    public static void ExecuteZoomWithLocationOffset(this TaggingCanvasViewModel taggingCanvasViewModel,
        SKPoint pointOnViewport, float scaleBy)
    {
        var oldScale = taggingCanvasViewModel.Scale.X;
        var zoomCenterBeforeZoom =
            taggingCanvasViewModel.AdjustLocationWithScale(taggingCanvasViewModel.ScrollViewModel.GetPointInExtent(pointOnViewport));

        taggingCanvasViewModel.Scale = new SKPoint(oldScale + scaleBy, oldScale + scaleBy);
        var newScale = taggingCanvasViewModel.Scale.X;
        
        // If the scale read back did not change, the offsets are left alone.
        if (newScale.NearEqualTo(oldScale, float.Epsilon))
        {
            return;
        }

        var zoomCenterAfterZoom = new SKPoint(zoomCenterBeforeZoom.X * newScale, zoomCenterBeforeZoom.Y * newScale);

        taggingCanvasViewModel.ScrollViewModel.SetOffsetByPointsDelta(zoomCenterAfterZoom, pointOnViewport);
    }

    public static void ZoomToFitAndBringToView(this TaggingCanvasViewModel taggingVm, SKRect viewportRectSaved, ScaleToFitRatioStrategy scaleToFitRatioStrategy)
    {
        var viewportSize = taggingVm.ScrollViewModel.ViewPort;
        // Example for Width: a saved rectangle 400 wide in a viewport 600 wide gives scale 1.5,
        // and a saved Left of 50 becomes horizontal offset 75. Any other strategy value throws.
        float scaleToFittingRatio = scaleToFitRatioStrategy switch
        {
            ScaleToFitRatioStrategy.Width => (float)(viewportSize.Width / viewportRectSaved.Width),
            ScaleToFitRatioStrategy.Height => (float)(viewportSize.Height / viewportRectSaved.Height),
            ScaleToFitRatioStrategy.WidthAndHeight => Math.Min((float)(viewportSize.Width / viewportRectSaved.Width),
                (float)(viewportSize.Height / viewportRectSaved.Height)),
            _ => throw new NotImplementedException()
        };

        taggingVm.Scale = new SKPoint(scaleToFittingRatio, scaleToFittingRatio);

        taggingVm.ScrollViewModel.HorizontalOffset = (double)(viewportRectSaved.Left * taggingVm.Scale.X);
        taggingVm.ScrollViewModel.VerticalOffset = (double)(viewportRectSaved.Top * taggingVm.Scale.Y);
    }

    public enum ScaleToFitRatioStrategy
    {
        WidthAndHeight,
        Width,
        Height
    }

    public static void ZoomIn(this TaggingCanvasViewModel taggingVm)
    {
        taggingVm.Scale = new SKPoint(taggingVm.Scale.X + (float)TaggingCanvasViewModel.ScaleTickFrequency, 0F);
    }

    public static void ZoomOut(this TaggingCanvasViewModel taggingVm)
    {
        taggingVm.Scale = new SKPoint(taggingVm.Scale.X - (float)TaggingCanvasViewModel.ScaleTickFrequency, 0F);
    }

    public static void ZoomTo100(this TaggingCanvasViewModel taggingVm)
    {
        taggingVm.Scale = new SKPoint(1, 1);
        taggingVm.ScrollViewModel.HorizontalOffset = 0;
        taggingVm.ScrollViewModel.VerticalOffset = 0;
    }

    public static void ZoomToFit(this TaggingCanvasViewModel taggingVm, IShape[] shapesToFit)
    {
        ZoomToFitInternal(taggingVm, shapesToFit, true);
    }

    public static void ZoomOutToFit(this TaggingCanvasViewModel taggingVm, IShape[] shapesToFit)
    {
        ZoomToFitInternal(taggingVm, shapesToFit, false);
    }

    private static void ZoomToFitInternal(this TaggingCanvasViewModel taggingVm, IShape[] shapesToFit, bool allowZoomIn)
    {
        // With no shapes there are no bounds, so the view resets to scale 1 at offset 0, 0.
        if (shapesToFit.Length == 0)
        {
            taggingVm.ZoomTo100();
            return;
        }

        // Each shape is padded by MinorGridSize on the left and top, clamped at 0, and by
        // MinorGridSize plus 20 on the right and bottom. For example, a shape at (10, 30) of size
        // 100x50 with grid 20 gives MinX 0, MinY 10, MaxX 150, MaxY 120.
        var bounds = shapesToFit.Aggregate(
            new
            {
                MinX = float.MaxValue, MinY = float.MaxValue, MaxX = float.MinValue, MaxY = float.MinValue
            },
            (acc, s) => new
            {
                MinX = Math.Min(acc.MinX, Math.Max(0, s.Location.X - taggingVm.MinorGridSize)),
                MinY = Math.Min(acc.MinY, Math.Max(0, s.Location.Y - taggingVm.MinorGridSize)),
                MaxX = Math.Max(acc.MaxX, s.Location.X + s.Size.Width + taggingVm.MinorGridSize + 20),
                MaxY = Math.Max(acc.MaxY, s.Location.Y + s.Size.Height + taggingVm.MinorGridSize + 20),
            }
        );
        
        var selectionSize = new SKSize(bounds.MaxX - bounds.MinX, bounds.MaxY - bounds.MinY);
        var viewportSize = taggingVm.ScrollViewModel.ViewPort;

        var widthRatio = viewportSize.Width / selectionSize.Width;
        var heightRatio = viewportSize.Height / selectionSize.Height;

        // The smaller ratio fits both directions. For example, a 600x330 viewport over a 150x110
        // selection gives ratios 4 and 3, so the scale is 3.
        var scaleRatio = Math.Min(widthRatio, heightRatio);
        // ZoomOutToFit never raises the scale above the current one, so it only zooms out or keeps
        // the scale.
        if (!allowZoomIn)
        {
            scaleRatio = Math.Min(scaleRatio, taggingVm.Scale.X);
        }

        taggingVm.Scale = new SKPoint(scaleRatio, scaleRatio);
        
        // Places the padded bounds' top-left corner at the viewport origin, using the new scale.
        taggingVm.ScrollViewModel.HorizontalOffset = bounds.MinX * taggingVm.Scale.X;
        taggingVm.ScrollViewModel.VerticalOffset = bounds.MinY * taggingVm.Scale.Y;
    }
}
