/*
 * Draws the slider bar for a SliderViewModel and converts between pixels and timeline positions.
 * Draw must run first, since it stores the bar rectangle that every pixel conversion and the hit
 * test read. A position p maps to Left + Width * (p - StartVisiblePosition) / VisibleDuration,
 * with a null start treated as 0, and PositionInPixelsToMilliseconds is the inverse. Draw lays a
 * dashed full-width line, then colours the span of the active range type, split at the thumb into
 * active and inactive parts, with every line clipped to the bar.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using System;
using Pelberia.Client.Controls.Slider.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Slider.Shapes;

internal class SliderShape : IHitTestable
{
  private SliderViewModel vm;

  /// <summary>
  /// Extra pixels added above and below the stroke when hit testing.
  /// </summary>
  private const int SliderVerticalHitTolerance = 5;

  public const float SlidebarHeight = 15f;

  private SKRect _sliderRect;
  
  public SliderShape(SliderViewModel viewModel)
  {
    vm = viewModel;
  }
  
  public float CurrentPositionInPixels
  {
    // Example: Left 10, Width 200, start 1000, VisibleDuration 4000, ThumbPosition 3000 gives 10 +
    // 200 * 0.5 = 110.
    get => _sliderRect.Left + _sliderRect.Width * Convert.ToSingle((double)(this.vm.ThumbPosition - this.vm.StartVisiblePosition.GetValueOrDefault()) / this.vm.VisibleDuration);
    // Nothing is stored here; the pixel value is converted back to a position and handed to the
    // view model's UpdatePosition.
    set => this.vm.UpdatePosition(this.PositionInPixelsToMilliseconds(value));
  }

  /// <summary>
  /// Example with the same numbers: pixel 110 gives (100 / 200) * 4000 + 1000 = 3000.
  /// </summary>
  public double PositionInPixelsToMilliseconds(float positionInPixels) => (double) (positionInPixels - _sliderRect.Left) / _sliderRect.Width * this.vm.VisibleDuration + this.vm.StartVisiblePosition.GetValueOrDefault();

  /// <summary>
  /// Left end of a marker's span: the marker's pixel position when the marker is in use or forceUse
  /// is set, otherwise the bar's left edge.
  /// </summary>
  private float GetInPosition(SliderMarkerType markerType, bool forceUse = false)
  {
    float position = _sliderRect.Left;
    if (this.vm[markerType].Use | forceUse)
      position += _sliderRect.Width * Convert.ToSingle((double) (this.vm[markerType].Position - this.vm.StartVisiblePosition.GetValueOrDefault()) / this.vm.VisibleDuration);
    return position;
  }

  /// <summary>
  /// Right end of a marker's span: the marker's pixel position when in use or forced, otherwise the
  /// bar's right edge.
  /// </summary>
  private float GetOutPosition(SliderMarkerType markerType, bool forceUse = false)
  {
    float position = _sliderRect.Right;
    if (this.vm[markerType].Use | forceUse)
      position = _sliderRect.Left + _sliderRect.Width * Convert.ToSingle((double) (this.vm[markerType].Position - this.vm.StartVisiblePosition.GetValueOrDefault()) / this.vm.VisibleDuration);
    return position;
  }

  internal void Draw(SKCanvas canvas, SKRect sliderRect)
  {
    // Cached for later pixel conversions and the hit test, which would otherwise work on an empty
    // rectangle.
    _sliderRect = sliderRect;
    this.DrawLineCropped(canvas, sliderRect.Left, sliderRect.MidY, sliderRect.Right, sliderRect.MidY, Styles.SliderPaintDashed);
    // Trim range: active from TrimIn to the thumb, inactive from the thumb to TrimOut.
    if (this.vm.ActiveRangeType == SliderMarkerType.Trim)
    {
      this.DrawLineCropped(canvas, this.GetInPosition(SliderMarkerType.TrimIn), sliderRect.MidY, this.CurrentPositionInPixels, sliderRect.MidY, Styles.SliderPaintActive);
      this.DrawLineCropped(canvas, this.CurrentPositionInPixels, sliderRect.MidY, this.GetOutPosition(SliderMarkerType.TrimOut), sliderRect.MidY, Styles.SliderPaintInactive);
    }
    if (this.vm.ActiveRangeType == SliderMarkerType.Cut)
    {
      // Raises the clip line by half of each stroke width so it sits on top of the active line;
      // for example, widths 4 and 2 give MidY - 3.
      float clipLineY = (float) ((double) sliderRect.MidY - (double) Styles.SliderPaintActive.StrokeWidth / 2.0 - (double) Styles.SliderPaintClip.StrokeWidth / 2.0);
      // The trim markers are forced here, so their stored positions bound the clip line even when
      // they are not in use.
      this.DrawLineCropped(canvas, this.GetInPosition(SliderMarkerType.TrimIn, true), clipLineY, this.GetOutPosition(SliderMarkerType.TrimOut, true), clipLineY, Styles.SliderPaintClip);
      this.DrawLineCropped(canvas, this.GetInPosition(SliderMarkerType.CutIn), sliderRect.MidY, this.CurrentPositionInPixels, sliderRect.MidY, Styles.SliderPaintActive);
      // CutOut goes through GetOutPosition, so when unused it runs to the right edge rather
      // than the left.
      this.DrawLineCropped(canvas, this.CurrentPositionInPixels, sliderRect.MidY, this.GetOutPosition(SliderMarkerType.CutOut), sliderRect.MidY, Styles.SliderPaintInactive);
    }
    // The Condense range has only an in marker, so its inactive part always ends at the bar's
    // right edge.
    if (this.vm.ActiveRangeType != SliderMarkerType.Condense)
      return;
    this.DrawLineCropped(canvas, this.GetInPosition(SliderMarkerType.CondenseIn), sliderRect.MidY, this.CurrentPositionInPixels, sliderRect.MidY, Styles.SliderPaintActive);
    this.DrawLineCropped(canvas, this.CurrentPositionInPixels, sliderRect.MidY, sliderRect.Right, sliderRect.MidY, Styles.SliderPaintInactive);
  }

  private void DrawLineCropped(SKCanvas canvas, float x1, float y1, float x2, float y2, SKPaint paint)
  {
    // Only X is clamped, so a span whose markers are scrolled out of view collapses onto the
    // nearest bar edge instead of drawing past it.
    x1 = Math.Clamp(x1, _sliderRect.Left, _sliderRect.Right);
    x2 = Math.Clamp(x2, _sliderRect.Left, _sliderRect.Right);
    canvas.DrawLine(x1, y1, x2, y2, paint);
  }

  public bool HitTest(SKPoint location, out ShapePartHit partHit)
  {
    partHit = ShapePartHit.None;
    // The band is half the active stroke plus SliderVerticalHitTolerance above and below the
    // middle.
    float halfBandHeight = Styles.SliderPaintActive.StrokeWidth / 2f + SliderVerticalHitTolerance;
    // The band covers the whole bar width, so a press anywhere along the bar counts, not only near
    // the thumb.
    if (new SKRect(_sliderRect.Left, _sliderRect.MidY - halfBandHeight, _sliderRect.Right, _sliderRect.MidY + halfBandHeight).Contains(location))
      partHit = ShapePartHit.Inside;
    return partHit > ShapePartHit.None;
  }
}
