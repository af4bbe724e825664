/*
 * Draws the time ruler: one-second dots, multi-second ticks and minute ticks, each colored by the
 * segment that covers that time, or dark gray otherwise. LayoutChildren works out tick spacings
 * from pixels per second. RenderSelf takes a snapshot of the segments and draws the tracks with
 * those spacings, so until layout runs the spacing fields stay at -1. Moving the mouse shows a
 * tooltip with the time under the pointer.
 */
using System;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline.Views
{
    internal class TimeScaleView : Pelberia.Client.Skia.Layout.Container, IHScrollable, IMouseInteractive, IHitTestable
    {
        /// <summary>
        /// The smallest pixel gap allowed between minute ticks.
        /// </summary>
        internal static readonly int OneMinMinimumGap = 15;

        private TimelineViewModel _dataContext;
        private readonly INativeHost _host;
        private double TotalMs => _dataContext.Timing.Duration;
        private double AvailablePixels => _dataContext.Timing.ScaledDuration;

        private SKPaint _defaultPaint = new SKPaint() {Color = SKColors.DarkGray};

        /// <summary>
        /// -1 means the value is not computed yet or the track is off; LayoutTimeTicks fills these
        /// in.
        /// </summary>
        private float _pixelsPerSecond = -1;
        private float _multiSecondsGap = -1;
        private float _secondsInMultiSecondGap = -1;
        private float _minutesGap = -1;
        private float _secondsInMinutesGap = -1;
        private SegmentViewModel[] _allSegments;


        /// <summary>
        /// Ignores scrolling; the scroll offset is added to each tick while rendering.
        /// </summary>
        protected override SKRect GetAbsoluteFrame()
        {
            var parentOffset = Parent?.AbsoluteFrame ?? SKRect.Empty;

            var absLocation = parentOffset.Location;

            var absSize = LayoutFrame.Size;

            return SKRect.Create(absLocation, absSize);
        }

        public TimeScaleView(TimelineViewModel dataContext, INativeHost host)
        {
            _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
            _host = host;
        }

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            base.RenderSelf(canvas, info);

            // A per-frame snapshot that GetParentSegment searches.
            _allSegments = _dataContext.SegmentsLine.ToListSynced().ToArray();

            RenderOneSecondsTrack(canvas);
            // The multi-second track is drawn only when LayoutTimeTicks found a spacing for it.
            if (_multiSecondsGap > 0)
            {
                RenderLineTrack(canvas, _multiSecondsGap, 1, TimelineStyles.SecsTickHeight, _secondsInMultiSecondGap);
            }
            RenderLineTrack(canvas, _minutesGap, 3, TimelineStyles.MinsTickHeight, _secondsInMinutesGap);
        }

        /// <summary>
        /// The multi-second step tries 6, then 10, then 30 seconds. At 1 px/s, 6 gives 6 px
        /// (&lt;10), so 10 is used (10 ≥ 8). At 0.4 px/s, 30 gives 12 px (&lt;15), so the track is
        /// turned off. The minute gap grows one minute at a time until it reaches at least 15 px;
        /// at 0.1 px/s that is 6, 12, 18 px, so 3 minutes.
        /// </summary>
        private void LayoutTimeTicks()
        {
            // With no pixels, the previous spacings are kept.
            if(AvailablePixels <= 0)
            {
                return;
            }

            _pixelsPerSecond = (float)(AvailablePixels / TotalMs) * 1000;

            _multiSecondsGap = _pixelsPerSecond * 6;
            _secondsInMultiSecondGap = 6;
            if (_multiSecondsGap < 10)
            {
                _secondsInMultiSecondGap = 10;
                _multiSecondsGap = _pixelsPerSecond * _secondsInMultiSecondGap;
                if (_multiSecondsGap < 8)
                {
                    _secondsInMultiSecondGap = 30;
                    _multiSecondsGap = _pixelsPerSecond * _secondsInMultiSecondGap;
                    if (_multiSecondsGap < 15)
                    {
                        _multiSecondsGap = -1;
                        _secondsInMultiSecondGap = -1;
                    }
                }
            }

            _minutesGap = _pixelsPerSecond * 60;
            _secondsInMinutesGap = 60;
            while (_minutesGap < OneMinMinimumGap)
            {
                _minutesGap += _pixelsPerSecond * 60;
                _secondsInMinutesGap += 60;
            }
        }

        /// <summary>
        /// Steps from the layout's left edge by gap across AvailablePixels, shifting each tick by
        /// the scroll offset. Only ticks at or right of the left edge are drawn, and the loop stops
        /// after one passes the right edge. secondMs advances by secondsInGap seconds per step, so
        /// each tick is colored by the segment at its own time. A colored paint is made for each
        /// tick and disposed after use.
        /// </summary>
        private void RenderLineTrack(SKCanvas canvas, float gap, float width, float height, float secondsInGap)
        {
            var secondMs = 0f;
            var parentSegment = (SegmentViewModel) null;

            for (var i = LayoutFrame.Left; i >= 0 && i < LayoutFrame.Left + AvailablePixels; i += gap)
            {
                var scrollAdjustedI = i + (float)_dataContext.Scroll.HorizontalOffset;
                if (scrollAdjustedI >= LayoutFrame.Left)
                {
                    parentSegment = GetParentSegment(secondMs, parentSegment);
                    var paint = parentSegment != null ? new SKPaint() { Color = parentSegment.Color } : _defaultPaint;
                    canvas.DrawRect(scrollAdjustedI - width / 2, LayoutFrame.MidY - height / 2, width, height, paint);
                    if (paint != _defaultPaint) { paint.Dispose(); }
                }

                secondMs += 1000 * secondsInGap;
                if (scrollAdjustedI >= LayoutFrame.Right) { break; }
            }
        }

        private void RenderOneSecondsTrack(SKCanvas canvas)
        {
            // Dots are drawn only at 4 px per second or more. At that density the 6-second spacing
            // is always at least 24 px, so the multi-second ticks fall every 6 seconds. The
            // counter % 6 test skips those seconds.
            if (_pixelsPerSecond >= 4)
            {
                var secondsCounter = 0;
                var secondMs = 0;
                var parentSegment = (SegmentViewModel)null;

                for (var i = LayoutFrame.Left; i >= 0 && i < LayoutFrame.Left + AvailablePixels; i += _pixelsPerSecond)
                {
                    var scrollAdjustedI = i + (float)_dataContext.Scroll.HorizontalOffset;
                    if (scrollAdjustedI >= LayoutFrame.Left && secondsCounter % 6 != 0)
                    {
                        parentSegment = GetParentSegment(secondMs, parentSegment);
                        var paint = parentSegment != null
                            ? new SKPaint() { Color = parentSegment.Color }
                            : _defaultPaint;
                        canvas.DrawCircle(new SKPoint(scrollAdjustedI, LayoutFrame.MidY), .51f, paint);
                        if (paint != _defaultPaint) { paint.Dispose(); }
                    }

                    secondsCounter++;
                    secondMs += 1000;
                    if (scrollAdjustedI >= LayoutFrame.Right) { break; }
                }
            }
        }

        /// <summary>
        /// Reuses the previous segment while the time is still strictly inside it, and otherwise
        /// scans in order and returns the first match. The bounds are exclusive, so a time exactly
        /// on a segment edge gets no segment and the default gray.
        /// </summary>
        private SegmentViewModel GetParentSegment(float secondMS, SegmentViewModel previousIterationParentSegment)
        {
            if (
                previousIterationParentSegment != null
                &&
                secondMS > previousIterationParentSegment.Position && secondMS < previousIterationParentSegment.EndPosition
            )
            {
                return previousIterationParentSegment;
            }
            var pm = _allSegments;
            if (pm is not null)
            {
                foreach (var s in pm)
                {
                    if (s.Position < secondMS && secondMS < s.EndPosition)
                    {
                        return s;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Left empty; rendering reads Scroll.HorizontalOffset directly.
        /// </summary>
        public void ScrollHorizontallyByOffset(double offset)
        {
        }

        /// <summary>
        /// Clears the tooltip first. Inside the frame, with a nonzero scale, the time in ms is (x +
        /// |scroll offset| − frame left) / scale. For example, x 150, offset −50, left 0 and scale
        /// 0.1 give 2000 ms, shown as 00:00:02:00.
        /// </summary>
        public override void MouseMove(Pelberia.Client.Skia.Interfaces.MouseEventData eventData)
        {
            _host.SetToolTip(this, null, 400);

            if (HitTest(eventData.Location, out _))
            {
                if (FrameworkExtensions.NearEqualTo(_dataContext.Timing.Scale, 0, double.Epsilon))
                {
                    return;
                }

                var totalms =
                     (((eventData.Location.X + Math.Abs(_dataContext.Scroll.HorizontalOffset)) - AbsoluteFrame.Left) /
                      _dataContext.Timing.Scale);

                if (ConvertSafe.IsDoubleMillisecondInRange(totalms))
                {
                    _host.SetToolTip(this, TimeSpan.FromMilliseconds(totalms).ToString(@"hh\:mm\:ss\:ff"), 400);
                }
            }
        }

        public override void MouseDown(Pelberia.Client.Skia.Interfaces.MouseEventData eventData)
        {
            Invalidate();
        }

        public override void MouseLeave(Pelberia.Client.Skia.Interfaces.MouseEventData eventData)
        {
            _host.SetToolTip(this, null, 400);
        }

        public bool HitTest(SKPoint location, out ShapePartHit partHit)
        {
            if (AbsoluteFrame.Contains(location))
            {
                partHit = ShapePartHit.Inside;
                return true;
            }

            partHit = ShapePartHit.None;
            return false;
        }

        /// <summary>
        /// Lays out no children; it only recomputes the tick spacings.
        /// </summary>
        protected override void LayoutChildren(SKRect available)
        {
            LayoutTimeTicks();
        }
    }
}
