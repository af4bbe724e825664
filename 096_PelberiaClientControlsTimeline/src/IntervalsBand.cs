/*
 * Keeps one child view per interval in the timeline's IntervalsLine collection and keeps those
 * views in step with that collection. The constructor sets the interval flags, builds the views
 * and subscribes to CollectionChanged. The handler adds, removes or rebuilds views while rendering
 * is suspended, then recomputes the flags and invalidates layout. Layout first pushes the stored
 * horizontal offset to scrollable children and then lays each child out. Dispose unsubscribes and
 * disposes every binding.
 */
using System.Collections.Specialized;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Bands;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Timeline
{
    public class IntervalsBand : PlaybackAwareBand, IHScrollable
    {
        private readonly TimelineViewModel _dataContext;
        private double _hScrollOffset;
        /// <summary>
        /// Keyed by each interval's GetHashCode, so removal finds a binding through the view model
        /// alone.
        /// </summary>
        private Dictionary<int, ViewBind<IntervallineViewModel>> _sets = [];

        public IntervalsBand(TimelineViewModel dataContext) : base(dataContext)
        {
            _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));

            // Runs before DefineViews, so the intervals already carry their first, last and scale
            // values when their views are created.
            UpdateState();
            DefineViews();
            _dataContext.IntervalsLine.CollectionChanged += OnIntervalChanged;
        }

        private void DefineViews()
        {
            using (SuspendRendering())
            {
                ClearViews();
                foreach (var ivm in _dataContext.IntervalsLine)
                {
                    AddViewForInterval(ivm);
                }
            }
        }

        private void OnIntervalChanged(object? sender, NotifyCollectionChangedEventArgs args)
        {
            using (SuspendRendering())
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        args.NewItems.OfType<IntervallineViewModel>().ForEach(AddViewForInterval);
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        args.OldItems.OfType<IntervallineViewModel>().ForEach(RemoveViewForInterval);
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        // ToList takes a snapshot first, because RemoveViewForInterval removes
                        // entries from _sets, and changing a dictionary while enumerating it
                        // throws.
                        _sets.Values.ToList().ForEach(i => RemoveViewForInterval(i.ViewModel));

                        // Only this subclass carries the new contents of a reset. For a plain
                        // Reset the band is left with no interval views.
                        if (args is NotifyCollectionChangedEventArgsWithReset reset)
                        {
                            reset.ResetItems.OfType<IntervallineViewModel>().ForEach(AddViewForInterval);
                        }
                        break;
                }
                // Recomputed after every action because the first or last interval can change. For
                // example, removing the first of three intervals makes the former second one
                // IsFirst.
                UpdateState();
            }
            // Called after the using block ends, once rendering is no longer suspended.
            InvalidateLayout();
        }

        private void AddViewForInterval(IntervallineViewModel interval)
        {
            var view = GetViewForInterval(interval);
            var bind = new ViewBind<IntervallineViewModel>(interval, view);
            // Dictionary.Add throws if another interval with the same hash code is already stored.
            _sets.Add(interval.GetHashCode(), bind);
            AddView(view);
        }

        private void RemoveViewForInterval(IntervallineViewModel interval)
        {
            var hashCode = interval.GetHashCode();
            if (_sets.ContainsKey(hashCode))
            {
                var bind = _sets[hashCode];
                _sets.Remove(hashCode);
                // The view is removed only if it is still a child. The binding is disposed in
                // either case.
                if (Children.Contains(bind.AssociatedView))
                {
                    RemoveView(bind.AssociatedView);
                }
                bind.Dispose();
            }
        }

        protected override void LayoutChildren(SKRect available)
        {
            // Reapplies the stored offset, so children added since the last scroll pick up the
            // current position before they are laid out.
            ScrollHorizontallyByOffset(_hScrollOffset);

            foreach (var child in Children)
            {
                // SKRect takes left, top, right, bottom. The right edge is available.Width, so a
                // child spans the full width when Left is 0.
                child.Layout(new SKRect(available.Left, 0, available.Width, available.Height));
            }
        }

        public void ScrollHorizontallyByOffset(double offset)
        {
            _hScrollOffset = offset;
            foreach (var child in Children.OfType<IHScrollable>())
            {
                child.ScrollHorizontallyByOffset(offset);
            }
        }

        /// <summary>
        /// The segmented subtype is matched first. Every other interval falls through to the plain
        /// IntervalView.
        /// </summary>
        private View GetViewForInterval(IntervallineViewModel interval) => interval switch
        {
            IntervallineSegmentedViewModel segmentedInterval => new IntervalSegmentedView(segmentedInterval),
            _ => new IntervalView(interval)
        };

        /// <summary>
        /// Update all interval lines with additional details
        /// </summary>
        private void UpdateState()
        {
            var scale = _dataContext.Timing.Scale;

            _dataContext.IntervalsLine.ForEach(i =>
            {
                i.IsFirst = false;
                i.IsLast = false;
                i.Scale = scale;
            });

            // When the list is empty, no flag is set. A single interval becomes both IsFirst and
            // IsLast.
            if (_dataContext.IntervalsLine.Any())
            {
                _dataContext.IntervalsLine.First().IsFirst = true;
                _dataContext.IntervalsLine.Last().IsLast = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _dataContext.IntervalsLine.CollectionChanged -= OnIntervalChanged;
                // Disposes each binding from a snapshot of the values.
                _sets.Values.ToList().ForEach(a => a.Dispose());
            }
        }
    }
}
