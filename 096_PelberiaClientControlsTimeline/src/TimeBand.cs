/*
 * Hosts a time scale and a tickline header in one band and forwards horizontal scrolling and
 * layout to them. It routes mouse hover to the topmost hit child that accepts mouse input. A hit
 * on the tickline header yields a move operation for that header. Its desired width is read from
 * the view model's scaled duration on each access, so it follows timing changes.
 */
using SkiaSharp;
using System;
using System.Linq;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Controls.Timeline.Bands;
using Pelberia.Client.Controls.Timeline.Operations;
using Pelberia.Client.Controls.Timeline.Views;

namespace Pelberia.Client.Controls.Timeline
{
    public class TimeBand : PlaybackAwareBand, IHScrollable, IMeasurable, IOperationProvider
    {
        /// <summary>
        /// Kept so that each layout reapplies the latest offset to the children.
        /// </summary>
        private double _hScrollOffset;

        /// <summary>
        /// The child currently under the pointer, tracked so it gets MouseLeave when the pointer
        /// moves to another child or leaves the band.
        /// </summary>
        private IMouseInteractive MouseOverInteractive { get; set; }
        public SKSize DesiredSize => new SKSize((float)(_dataContext.Timing.ScaledDuration),LayoutFrame.Height);
        private readonly TimelineViewModel _dataContext;
        private INativeHost _host;

        public TimeBand(TimelineViewModel dataContext, INativeHost host) : base(dataContext)
        {
            // Both dependencies are required, so a null throws during construction.
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));
            DefineViews();
        }

        private void DefineViews()
        {
            AddView(new TimeScaleView(_dataContext, _host));
            AddView(new TicklineHeaderView(_dataContext)); 
        }

        protected override void LayoutChildren(SKRect available)
        {
            // Reapplying the stored offset before laying out keeps the children at the current
            // scroll position.
            ScrollHorizontallyByOffset(_hScrollOffset);
            foreach (var view in Children)
            {
                view.Layout(available);
            }
        }

        public void ScrollHorizontallyByOffset(double offset)
        {
            _hScrollOffset = offset;
            foreach (var scrollable in Children.OfType<IHScrollable>())
            {
                scrollable.ScrollHorizontallyByOffset(offset);
            }
        }

        public override bool HitTest(SKPoint location, out ShapePartHit hitPoint)
        {
            // The header is tested first so its own hit part is reported; otherwise any point
            // inside the band's frame counts as Inside.
            foreach (var header in Children.OfType<TicklineHeaderView>())
            {
                if (header.HitTest(location, out hitPoint))
                {
                    return true;
                }
            }
            if (AbsoluteFrame.Contains(location))
            {
                hitPoint = ShapePartHit.Inside;
                return true;
            }

            hitPoint = ShapePartHit.None;
            return false;
        }

        public override void MouseMove(MouseEventData eventData)
        {
            // Children are tried from highest ZIndex down, and the first one whose hit test
            // succeeds is taken.
            var hitTarget = Children.OrderByDescending(x=>x.ZIndex).OfType<IHitTestable>().FirstOrDefault(x => x.HitTest(eventData.Location, out _));
            if (hitTarget is IMouseInteractive interactive)
            {
                if (MouseOverInteractive != interactive)
                {
                    MouseOverInteractive?.MouseLeave(eventData);
                    MouseOverInteractive = interactive;
                }

                interactive.MouseMove(eventData);
                
            }
            else if (hitTarget == null)
            {
                // Reached only when no child was hit, because a hit child without mouse input
                // leaves the hover target unchanged.
                if (MouseOverInteractive != null)
                {
                    MouseOverInteractive.MouseLeave(eventData);
                    MouseOverInteractive = null;
                }
            }
        }
        
        public override void MouseLeave(MouseEventData eventData)
        {
            MouseOverInteractive?.MouseLeave(eventData);
            MouseOverInteractive = null;
        }

        public IOperation GetOperation(MouseEventData eventData)
        {
            // Returns null unless the point is on a tickline header, which is the same test
            // CanOperate reports as a bool.
            if (Children.OfType<TicklineHeaderView>().Any(x => x.HitTest(eventData.Location, out _)))
            {
                // The operation gets the press point and the band's frame as its starting
                // reference.
                return new TicklineMoveOperation(eventData.Location, AbsoluteFrame, _dataContext, _host);
            }
            return null;
        }

        public bool CanOperate(MouseEventData eventData)
        {
            return Children.OfType<TicklineHeaderView>()
                .FirstOrDefault(x => x.HitTest(eventData.Location, out _)) != null;
        }
    }
}
