/*
 * Draws an interval as a row of colored segments. Each segment's width is proportional to its
 * duration within the interval's scaled width, and its color depends on its state and on whether
 * the interval is present remotely. In the constructor, scale and media state changes invalidate
 * layout, while remote presence changes and segment collection changes trigger a redraw. When the
 * Segments collection is replaced, the CollectionChanged handler moves from the old collection to
 * the new one. GetAbsoluteFrame places the view at the scaled position plus the scroll offset, and
 * Layout sets its width to the scaled duration. Render clips whatever has scrolled past the layout
 * frame's left edge before RenderSelf paints the segments. Dispose unhooks the handler from the
 * current Segments collection.
 */
using DynamicData.Binding;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;

using SkiaSharp;

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views
{
    /// <summary>
    /// Represents a view of an interval that is segmented into multiple parts in the timeline.
    /// </summary>
    /// <seealso cref="IntervalView" />
    internal class IntervalSegmentedView : Grid, IHScrollable
    {
        // Cached paint instances to avoid allocations on every render
        private static readonly SKPaint DownloadedPaint = new() { Color = TimelineStyles.DownloadedIntervalColor };
        /// <summary>
        /// These paints are static, so every instance shares them.
        /// </summary>
        private static readonly SKPaint OriginalVideoPaint = new() { Color = TimelineStyles.OriginalVideoIntervalColor };
        private static readonly SKPaint NotPresentRemotelyDownloadedPaint = new() { Color = TimelineStyles.NotPresentRemotelyDownloadedColor };
        private static readonly SKPaint NotPresentRemotelyNotStartedPaint = new() { Color = TimelineStyles.NotPresentRemotelyNotStartedColor };
        /// <summary>
        /// The same gray as IntervalView's remaining box, used for not-started segments when the
        /// interval is present remotely.
        /// </summary>
        private static readonly SKPaint NotStartedPaint = new() { Color = SKColor.Parse("#495057") };

        private readonly IntervallineSegmentedViewModel _dataContext;
        /// <summary>
        /// The collection currently carrying the handler, kept so it can be detached when Segments
        /// is replaced.
        /// </summary>
        private INotifyCollectionChanged? _hookedSegments;
        /// <summary>
        /// Inset applied to both the top and the bottom of every segment rectangle.
        /// </summary>
        private const float VerticalMargin = 6f;

        private float ScrollOffset { get; set; }

        public override RenderLayerType RenderLayerType => RenderLayerType.Foreground;

        protected override SKRect GetAbsoluteFrame()
        {
            SKRect parentFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;

            // The X of LayoutFrame is ignored and only its Y is used. With the parent at (10,20),
            // layout Y at 5, a position of 300 and a scroll of -100, the origin is (210, 25).
            SKPoint absoluteOrigin
                = parentFrame.Location
                + new SKPoint(0, LayoutFrame.Location.Y)
                + new SKPoint(ScrollOffset + Convert.ToSingle(_dataContext.ScaledPosition), 0);
            SKSize absoluteSize = LayoutFrame.Size;
            SKRect frame = SKRect.Create(
                absoluteOrigin,
                absoluteSize);
            return frame;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="dataContext"></param>
        public IntervalSegmentedView(IntervallineSegmentedViewModel dataContext)
        {
            _dataContext = dataContext;

            _dataContext.WhenAnyValue(_ => _.Scale)
                .Subscribe(_ => InvalidateLayout())
                .DisposeWith(Disposables);
            // Removing the handler before adding it keeps exactly one handler when the same
            // collection is seen again, for example through the hook below.
            _dataContext.WhenPropertyChanged(_ => _.Segments)
                .Subscribe(p =>
                {
                    if (_hookedSegments != null)
                        _hookedSegments.CollectionChanged -= Segments_CollectionChanged;
                    _hookedSegments = p.Value;
                    if (p.Value != null)
                    {
                        p.Value.CollectionChanged -= Segments_CollectionChanged;
                        p.Value.CollectionChanged += Segments_CollectionChanged;
                    }
                    Invalidate();
                })
                .DisposeWith(Disposables);

            // Subscribe to presence state changes and invalidate so segments re-render with correct colors
            _dataContext.WhenPropertyChanged(_ => _.MediaState)
                .Subscribe(p =>
                {
                    // A media state change re-lays out the view so the segments redraw with colors
                    // for the new state.
                    InvalidateLayout();
                })
                .DisposeWith(Disposables);
            
            // WhenAnyValue emits the current value on subscribe; Skip(1) drops it, so only real
            // changes redraw.
            _dataContext.WhenAnyValue(_ => _.IsPresentRemotely)
                .Skip(1)
                .Subscribe(_ => Invalidate())
                .DisposeWith(Disposables);

            // Hooks the collection present at construction time; detaching first keeps a single
            // handler when the property-change stream has already hooked it.
            if (_dataContext.Segments != null)
            {
                _dataContext.Segments.CollectionChanged -= Segments_CollectionChanged;
                _dataContext.Segments.CollectionChanged += Segments_CollectionChanged;
                _hookedSegments = _dataContext.Segments;
            }
        }

        private void Segments_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            Invalidate();
        }

        public override void Layout(SKRect available)
        {
            // The width comes from ScaledDuration alone; the available width is ignored.
            SKRect absoluteFrame = SKRect.Create(
                available.Left,
                available.Top,
                (float)_dataContext.ScaledDuration,
                available.Height);

            base.Layout(absoluteFrame);
        }

        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            RenderSegments(canvas);
        }

        public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
        {
            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            if (AbsoluteFrame.Right <= LayoutFrame.Left)
            {
                return;
            }

            if (AbsoluteFrame.Left < LayoutFrame.Left)
            {
                canvas.Save();
                canvas.ClipRect(
                    SKRect.Create(LayoutFrame.Left,
                        AbsoluteFrame.Top,
                        AbsoluteFrame.Width - (LayoutFrame.Left - AbsoluteFrame.Left),
                        AbsoluteFrame.Height));
            }
            base.Render(canvas, info, layerType);
            if (AbsoluteFrame.Left < LayoutFrame.Left)
            {
                canvas.Restore();
            }
        }

        private void RenderSegments(SKCanvas canvas)
        {
            // Nothing is drawn when Segments is null or empty.
            if (_dataContext.Segments?.Any() == true)
            {
                // A 1-pixel gap is left between neighbouring intervals. For a middle interval 100
                // wide, segments span from Left + 1 and are 98 wide; for the last one, from Left +
                // 1 and 99 wide.
                SKRect availableSpace = SKRect.Create(
                    AbsoluteFrame.Left + (_dataContext.IsFirst ? 0 : IntervalView.GapWidthPx),
                    AbsoluteFrame.Top,
                    AbsoluteFrame.Width - (_dataContext.IsLast ? IntervalView.GapWidthPx : IntervalView.GapWidthPx * 2),
                    AbsoluteFrame.Height);

                float durationInMs = (float)_dataContext.Duration;
                // Pixels per millisecond. For example, 98 pixels over 4900 ms gives 0.02.
                float scale = availableSpace.Width / durationInMs;

                // The running offset starts at minus SegmentStartTime, so time before the
                // interval's start is shifted left of the drawing area. With a start time of 1000
                // and a first segment of 3000 ms at 0.02, its rectangle starts 20 pixels left and
                // is 60 wide, and Intersect trims it to 40.
                double totalDurationBefore = -_dataContext.SegmentStartTime;
                foreach (SegmentDisplayData segment in _dataContext.Segments)
                {
                    double durationInMs_s = segment.DurationInMs * scale;
                    SKRect rect = SKRect.Create(
                        (float)(availableSpace.Location.X + (totalDurationBefore * scale)),
                        AbsoluteFrame.Location.Y + VerticalMargin,
                        (float)durationInMs_s,
                        AbsoluteFrame.Height - VerticalMargin * 2);

                    if (!canvas.QuickReject(rect))
                    {
                        // Trims the rectangle to the gap-adjusted area; a rectangle left empty is
                        // not drawn.
                        rect.Intersect(availableSpace);

                        if (!rect.IsEmpty)
                        {
                            SKPaint paint = GetSegmentPaint(segment, _dataContext.IsPresentRemotely);
                            canvas.DrawRect(rect, paint);
                        }
                    }

                    // The offset builds up in milliseconds and is scaled only when a rectangle is
                    // made.
                    totalDurationBefore += segment.DurationInMs;
                }
            }
        }

        private static SKPaint GetSegmentPaint(SegmentDisplayData segment, bool isPresentRemotely)
        {
            // Finished and NotStarted colors depend on remote presence, and OriginalVideo does
            // not. Any other state throws NotImplementedException during rendering.
            return segment.State switch
            {
                SegmentState.Finished => isPresentRemotely ? DownloadedPaint : NotPresentRemotelyDownloadedPaint,
                SegmentState.OriginalVideo => OriginalVideoPaint,
                SegmentState.NotStarted => isPresentRemotely ? NotStartedPaint : NotPresentRemotelyNotStartedPaint,
                _ => throw new NotImplementedException(),
            };
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaches from the collection Segments holds at dispose time.
            if (_dataContext.Segments != null)
                _dataContext.Segments.CollectionChanged -= Segments_CollectionChanged;
        }

        public void ScrollHorizontallyByOffset(double offset)
        {
            ScrollOffset = (float)offset;
            ResetAbsoluteFrame();
            // Unlike the other timeline views shown, scrolling here also requests a redraw.
            Invalidate();
        }
    }
}
