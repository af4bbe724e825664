/*
 * Draws a row of small vertical bars in the top-left corner of an incident, one for each view
 * model state that currently holds: read or unread messages, text overlay, trimming and slide.
 * Each bar is described by a predicate, a name, a brush and a height kept in the _indicators list.
 * The constructor fills that list and requests a new layout whenever any of the five watched
 * properties changes. RenderSelf evaluates the predicates again, lays out the shown bars left to
 * right in list order and gives each a one-unit border, while CreateRect clips each bar to the
 * frame.
 */
using System.Reactive.Disposables;
using Serilog;
using Splat;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Skia.ViewModels;
using DynamicData;
using ReactiveUI;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;

namespace Pelberia.Client.Controls.Timeline.Views.Special
{
    /// <summary>
    /// Показывает индикаторы текста и неразобранных событий в левом верхнем углу инцидента
    /// </summary>
    internal class ClipIndicatorsView : View
    {
        private const ushort IndicatorHeight = 10;
        private const ushort MessagesIndicatorHeight = IndicatorHeight + 7;
        private const ushort IndicatorWidth = 3;
        private const ushort IndicatorSeparator = 1;
        private const ushort IndicatorBorder = 1;
        private const ushort IndicatorOffsetLeft = 2;
        private const ushort IndicatorOffsetTop = 2;

        private static readonly IBrush FillIsUnread = new ColorBrush(SKColor.Parse("#A88BFF"));
        private static readonly IBrush FillIsRead = new ColorBrush(SKColor.Parse("#8A8A8A"));
        private static readonly IBrush FillHasTextOverlay = new ColorBrush(SKColor.Parse("#2A66B1"));
        private static readonly IBrush FillHasTrimming = new ColorBrush(SKColor.Parse("#D32F2F"));
        private static readonly IBrush FillIsSlide = new ColorBrush(SKColor.Parse("#388E3C"));
        private static readonly IBrush FillBackground = new ColorBrush(SKColor.Parse("#000000"));

        protected IncidentViewModel DataContext { get; private set; }

        /// <summary>
        /// List order is drawing order from left to right, and only entries whose predicate holds
        /// take a slot, so the shown bars pack together without gaps.
        /// </summary>
        private readonly List<(Func<bool> ShowIndicator, string indicatorName, 
            Pelberia.Client.Skia.Layout.Interfaces.IBrush indicatorBrush, ushort Height)> _indicators = [];

        /// <summary>
        /// True when no predicate holds; the setter ignores any assigned value.
        /// </summary>
        public override bool Hidden { get => !_indicators.Any(x => x.ShowIndicator()); set { } }

        public ClipIndicatorsView(IncidentViewModel dataContext)
        {
            DataContext = dataContext ?? throw new System.ArgumentNullException(nameof(dataContext));

            // The first two entries split on IsUnread, so at most one message bar appears, either
            // the read or the unread brush.
            _indicators.Add((() => DataContext.HasMessages && !DataContext.IsUnread, "HasMessages", FillIsRead, MessagesIndicatorHeight));
            _indicators.Add((() => DataContext.HasMessages && DataContext.IsUnread, "IsUnread", FillIsUnread, MessagesIndicatorHeight));
            _indicators.Add((() => DataContext.HasTextOverlay, "HasTextOverlay", FillHasTextOverlay, IndicatorHeight));
            _indicators.Add((() => DataContext.HasTrimming, "HasTrimming", FillHasTrimming, IndicatorHeight));
            _indicators.Add((() => DataContext.IsSlide, "IsSlide", FillIsSlide, IndicatorHeight));

            DataContext.WhenAnyValue(x => x.HasTextOverlay, x => x.HasTrimming, x => x.IsSlide, x => x.HasMessages, x => x.IsUnread)
                .Subscribe(_ => InvalidateLayout())
                .DisposeWith(Disposables);
        }
       
        /// <summary>
        /// Если требуется отобразить индикаторы, выбирает подходящие и отрисовывает их
        /// </summary>
        protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
        {
            if (Hidden)
            {
                return;
            }

            if (canvas.QuickReject(AbsoluteFrame))
            {
                return;
            }

            // A frame narrower than one indicator height, 10 units, shows no bars at all instead
            // of a cut-down row.
            if (AbsoluteFrame.Width < IndicatorHeight)
            {
                return;
            }

            var drawIndicators = _indicators.Where(i => i.ShowIndicator()).ToArray();

            if (!drawIndicators.Any()) 
            { 
                return; 
            }

            // For example, with the frame at left 100 and top 50, the first bar starts at x 103, y
            // 53, and a message bar then spans 103 to 106 across and 53 to 70 down.
            var pos = AbsoluteFrame.Left + IndicatorOffsetLeft + IndicatorBorder;
            var posY = AbsoluteFrame.Top + IndicatorOffsetTop + IndicatorBorder;

            foreach (var (_, _, fill, height) in drawIndicators)
            {
                var location = new SKPoint(pos, posY);
                var rect = CreateRect(location, IndicatorWidth, height);
                if (!rect.IsEmpty)
                {
                    // The rect grows by the border and is painted with the background brush, then
                    // shrinks back so the bar's own fill leaves a one-unit outline; for the bar
                    // above, that outline covers 102 to 107 and 52 to 71.
                    rect.Inflate(IndicatorBorder, IndicatorBorder);
                    FillBackground.FillRect(canvas, rect);
                    rect.Inflate(-IndicatorBorder, -IndicatorBorder);
                    fill.FillRect(canvas, rect);
                }

                // Each step is 4 units, so the next bar's outline starts one unit inside this
                // one's and the two share a border column. The position advances even when a bar
                // was clipped away.
                pos += IndicatorWidth + IndicatorSeparator;
            }
        }

        private SKRect CreateRect(SKPoint location, float width, float height)
        {
            // An empty rect is returned when the bar starts past the frame's right or bottom edge.
            if (location.X > AbsoluteFrame.Right || location.Y > AbsoluteFrame.Bottom)
            {
                return SKRect.Empty;
            }

            // Here h holds the horizontal extent and w the vertical one, and each is cut to the
            // space left in the frame. A bar starting exactly on the right edge gets zero width
            // and is skipped as empty by the caller.
            var h = Math.Min(width, AbsoluteFrame.Right - location.X);
            var w = Math.Min(height, AbsoluteFrame.Bottom - location.Y);

            return new SKRect(location.X, location.Y, location.X + h, location.Y + w);
        }
    }
}
