/*
 * Builds one score view per entry in the view model's score line and rebuilds them whenever that
 * line changes, followed by a new layout. During layout it hides score views that overlap a
 * visible view further left. The horizontal scroll offset is stored so that views created by a
 * rebuild start at the current offset. Its desired width is the duration passed at construction,
 * not the score content.
 */
using System;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.Bands;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline
{
    internal class ScoreBand : PlaybackAwareBand, IHScrollable, IMeasurable
    {
        /// <summary>
        /// Stays null until the first scroll, and DefineViews applies it to new views only once it
        /// is set.
        /// </summary>
        private double? _scrollOffset;
        private readonly double _duration;
        public SKSize DesiredSize => new SKSize((float)_duration, LayoutFrame.Height);

        protected override bool UseZIndex => false;

        private readonly TimelineViewModel _dataContext;

        public ScoreBand(double duration, TimelineViewModel dataContext) : base(dataContext)
        {
            _duration = duration;
            _dataContext = dataContext;

            // Each new score line value rebuilds the child views and requests a new layout.
            this.WhenAnyValue( @_ => @_._dataContext.ScoreLine)
                .Subscribe(a =>
                {
                    DefineViews();
                    
                    InvalidateLayout();
                });


            DefineViews();
        }

        private void DefineViews()
        {
            // Clearing first stops a rebuild from stacking duplicate views, and a null score line
            // leaves the band empty.
            ClearViews();

            if (_dataContext.ScoreLine == null)
            {
                return;
            }

            var items = _dataContext.ScoreLine;

            foreach (var item in items)
            {
                var scoreView = new ScoreView(item, _dataContext);
                AddView(scoreView);

                if (_scrollOffset != null)
                {
                    scoreView.ScrollHorizontallyByOffset(_scrollOffset.Value);
                }
            }
        }
        
        protected override void LayoutChildren(SKRect available)
        {
            foreach (var view in Children)
            {
                view.Layout(new SKRect(available.Left, 0, available.Width, available.Height));
            }

            // Visibility is reset on every layout so that a view hidden earlier can reappear once
            // it no longer overlaps.
            Children.OfType<ScoreView>().ForEach(sv => sv.IsHidden = false);
            
            var sorted = Children.OfType<ScoreView>().Where( sv => !sv.IsHidden).OrderBy(sv => sv.AbsoluteFrame.Left);
            var collidingViews = sorted.Zip( sorted.Skip(1), (first, second) => Tuple.Create( first, second)).Where(t => t.Item1.AbsoluteFrame.Right > t.Item2.AbsoluteFrame.Left);
            
            // The queries are lazy, so each pass re-sorts only the visible views, hides the right
            // member of the first overlapping pair, and repeats. For A[0,50], B[40,80] and
            // C[70,100], B is hidden first; then A and C no longer overlap (50 ≤ 70), so C stays
            // visible.
            while (collidingViews.Any())
            {
                collidingViews.FirstOrDefault( t => t.Item2.IsHidden = true);
            }
        }


        public void ScrollHorizontallyByOffset(double offset)
        {
            _scrollOffset = offset;
            foreach (var scrollable in Children.OfType<IHScrollable>())
            {
                scrollable.ScrollHorizontallyByOffset(offset);
            }
        }
    }
}
