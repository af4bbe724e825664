/*
 * Draws the slider's round thumb for a SliderViewModel and lets it be dragged. Like the bar, it
 * relies on Draw to cache the bar rectangle before hit tests or nudges, and it maps ThumbPosition
 * to pixels with the same formula. The dragging flag lives on the view model, so the paint choice
 * and the drag state are shared with it. NudgePosition is the step a drag operation calls: it
 * moves the thumb within the bar, writes the resulting time to DraggedPosition and returns the
 * pixel distance actually applied.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Controls.Slider.ViewModels;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Client.Controls.Slider.Shapes;

  internal class ThumbShape : IHitTestable, IDraggableShape
  {
    private SliderViewModel vm;

    private const float ThumbRadius = 7.5f;
    private const float ThumbVisibilityEpsilon = 1.0f;
    
    private SKRect _sliderRect;

    public ThumbShape(SliderViewModel viewModel)
    {
      vm = viewModel;
    }
    
    protected float CurrentPixelPosition => _sliderRect.Left + _sliderRect.Width * Convert.ToSingle((double) (this.vm.ThumbPosition - this.vm.StartVisiblePosition.GetValueOrDefault()) / this.vm.VisibleDuration);

    public bool IsDragging
    {
      get => this.vm.IsDragging;
      set => this.vm.IsDragging = value;
    }

    internal void Draw(SKCanvas canvas, SKRect sliderRect)
    {
      _sliderRect = sliderRect;
      // Uses the dragging paint while the view model reports a drag, otherwise the normal active
      // paint.
      SKPaint paint = this.IsDragging ? Styles.SliderThumbPaintDragging : Styles.SliderPaintActive;
      // Hides the knob once it is more than ThumbVisibilityEpsilon (1 pixel) outside the bar.
      if (this._sliderRect.Left - ThumbVisibilityEpsilon > this.CurrentPixelPosition || this.CurrentPixelPosition > this._sliderRect.Right + ThumbVisibilityEpsilon)
        return;
      canvas.DrawCircle(this.CurrentPixelPosition, sliderRect.MidY, ThumbRadius, paint);
    }

    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
      partHit = ShapePartHit.None;
      // A hit needs a distance strictly under the 7.5-pixel radius from the centre on the bar's
      // midline.
      if (new SKPoint(this.CurrentPixelPosition, _sliderRect.MidY).GetDistance(location) < ThumbRadius)
        partHit = ShapePartHit.Thumb;
      return partHit > ShapePartHit.None;
    }

    public float NudgePosition(float distanceInPixels)
    {
      // Example: Left 10, Width 200 and the thumb at 190 give offset 180; a delta of +50 gives
      // 230, which is clamped to 200 and returns 20.
      float offset = this.CurrentPixelPosition - _sliderRect.Left;
      float nudgedOffset = offset + distanceInPixels;
      float clampedOffset = Math.Clamp(nudgedOffset, 0.0f, _sliderRect.Width);
      double duration = this.vm.Duration;
      double position = this.vm.VisibleDuration * ((double) clampedOffset / _sliderRect.Width) + this.vm.StartVisiblePosition.GetValueOrDefault();
      // A position outside 0 to Duration is not written, but the clamped pixel distance is still
      // returned.
      if (0.0 <= position && position <= duration)
        this.vm.DraggedPosition = position;
      return clampedOffset - offset;
    }

    /// <summary>
    /// Cancelling is left entirely to the view model.
    /// </summary>
    public void Cancel() => this.vm.CancelDragging();
  }
