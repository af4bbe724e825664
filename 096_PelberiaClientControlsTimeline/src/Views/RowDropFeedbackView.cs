/*
 * Draws drop feedback for a dragged row by reading the shared drag data given at construction on
 * each render. While a view is hovered, it paints a bar with a triangular marker across this
 * view's width at the hovered view's top or bottom edge. If originator text exists, it adds a
 * labelled box near the pointer. Fill must be set before such a render.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class RowDropFeedbackView:ContentFillViewBase
{
  private DragDropFeedbackData _dragData;
  private IBrush _fill;
  public IBrush Fill
  {
    get => _fill;
    set => SetAndInvalidate(ref _fill,value);
  }
  
  public RowDropFeedbackView(DragDropFeedbackData dragData) => _dragData = dragData;
  
  protected override void RenderSelf(SKCanvas canvas,SKImageInfo info)
  {
    if ((_dragData.State != DragDropState.Hovered) || _dragData.HoveredView==default)
      return;
    
    var absFrame = _dragData.HoveredView.AbsoluteFrame;
    // A pointer above the hovered frame's midpoint targets its top edge. For example, with a frame
    // from 100 to 130 and a pointer at 110, MidY 115 exceeds 110, so the bar sits at 98.
    var dropY = absFrame.MidY>_dragData.Location.Y ? absFrame.Top-2 : absFrame.Bottom-1;
    using (var dropTrianglePath=new SKPath())
    {
      var dropLocations = SKRect.Create(AbsoluteFrame.Left,dropY,AbsoluteFrame.Width,3);
      dropTrianglePath.AddRect(dropLocations);
      // The triangle starts 8 above the bar and spans 18 downward, pointing right from the left
      // edge.
      dropTrianglePath.MoveTo(new SKPoint(AbsoluteFrame.Left+1,dropY-8));
      dropTrianglePath.RLineTo(new SKPoint(8,9));
      dropTrianglePath.RLineTo(new SKPoint(-8,9));
      dropTrianglePath.RLineTo(new SKPoint(0,-18));
      Fill.Fill(canvas,dropTrianglePath);
    }

    if (!String.IsNullOrEmpty(_dragData.OriginatorInfo))
    {
      using (var infoTextPaint=new SKPaint() { Color=SKColors.White })
      {
        var location = SKPoint.Add(_dragData.Location,new SKSize(20,10));
        var textRect = default(SKRect);
        SkiaTextUtils.MeasureTextSafe(infoTextPaint,_dragData.OriginatorInfo,ref textRect);
        var boxWidth = textRect.Width+12;
        var canvasRect = SKRect.Create(location,new SKSize(boxWidth,Style.Sizing.Content.RowHeight));
       using var borderPaint = new SKPaint() { Color=SKColors.LightBlue};
       canvas.DrawRect(canvasRect,borderPaint);
        // A 1-pixel inset keeps the light blue border visible around the fill.
        canvasRect.Inflate(-1,-1);
        using var boxPaint = new SKPaint() { Color=TimelineStyles.ActiveRowPaint.FillColor};
        canvas.DrawRect(canvasRect,boxPaint);
        // The extra 5-pixel inset pads the text, and subtracting the text bounds' MidY centres its
        // baseline vertically.
        canvasRect.Inflate(-5,-5);
        canvas.DrawText(_dragData.OriginatorInfo,new SKPoint(canvasRect.Left,canvasRect.MidY-textRect.MidY),infoTextPaint);
      }
    }
  }
}
