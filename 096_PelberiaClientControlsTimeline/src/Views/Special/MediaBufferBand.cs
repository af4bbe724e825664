/*
 * Keeps one BufferAreaView for each interval in the timeline's IntervalsLine collection and shows
 * it only while that interval's MediaState is Capturing. Collection change events create or tear
 * down a ViewBind that pairs an interval with its view and its subscriptions. Reactive
 * subscriptions on each interval then add or remove the view and request relayout. Layout
 * stretches every child over the whole band and reapplies the stored horizontal scroll offset.
 * Dispose detaches from the collection and disposes every stored binding.
 */
using DynamicData.Binding;
using ReactiveUI;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Splat;
using SkiaSharp;
using System.Collections.Specialized;
using Pelberia.Client.Skia;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using Pelberia.Themes;
using System.Reactive.Disposables;

namespace Pelberia.Client.Controls.Timeline.Views.Special;

public class MediaBufferBand
    : Pelberia.Client.Skia.Layout.Container, IHScrollable, IHitTestable
{
    /// <summary>
    /// Each entry owns an interval's view and the disposables of the subscriptions made for it.
    /// </summary>
    private Dictionary<int, ViewBind<IntervallineViewModel>> _sets = new Dictionary<int, ViewBind<IntervallineViewModel>>();
    private readonly TimelineViewModel _dataContext;
    private double _hScrollOffset;
  
    public MediaBufferBand(TimelineViewModel dataContext)
    {
        _dataContext = dataContext;

        _dataContext.IntervalsLine.CollectionChanged += OnIntervalChanged;
        DefineViews();
    }

    private void OnIntervalChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        // Rendering stays suspended while views are added or removed, so the layout is invalidated
        // once per event afterwards.
        using(SuspendRendering())
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args.NewItems.OfType<IntervallineViewModel>().ForEach(SubscribeToInterval);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    args.OldItems.OfType<IntervallineViewModel>().ForEach(UnubscribeToInterval);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // ToList takes a snapshot because UnubscribeToInterval removes entries from
                    // _sets during the loop.
                    _sets.Values.ToList().ForEach(i => UnubscribeToInterval(i.ViewModel));
                    // Only this reset subclass carries replacement items; a plain Reset leaves the
                    // band empty until later Add events arrive.
                    if (args is NotifyCollectionChangedEventArgsWithReset reset)
                    {
                        reset.ResetItems.OfType<IntervallineViewModel>().ForEach(SubscribeToInterval);
                    }
                    break;
            }
        }

        InvalidateLayout();
    }

    private void SubscribeToInterval(IntervallineViewModel interval)
    {
        var view = new BufferAreaView(interval);
        var bind = new ViewBind<IntervallineViewModel>(interval, view);
        // Dictionary.Add throws if the key is already present.
        _sets.Add(bind.GetHashCode(), bind);
        // A view is built for every interval but attached only while capturing; the subscription
        // below handles later state changes.
        if (interval.MediaState == IntervallineViewModel.MediaPresenceState.Capturing)
        {
            AddView(view);
        }

        interval.WhenAnyValue(_ => _.MediaState)
            .SubscribeOn(TaskPoolScheduler.Default.DisableLongRunningTasks())
            .Subscribe(state =>
            {
                using (SuspendRendering())
                {
                    // The Children checks keep an already-attached view from being added twice,
                    // including for the initial value WhenAnyValue emits.
                    if (!Children.Contains(view) && state == IntervallineViewModel.MediaPresenceState.Capturing)
                    {
                        AddView(view);
                    }
                    // Leaving Capturing runs the full unsubscribe path, not just a view removal.
                    if (Children.Contains(view) && state != IntervallineViewModel.MediaPresenceState.Capturing)
                    {
                        UnubscribeToInterval(interval);
                    }
                }

                InvalidateLayout();
            })
            .DisposeWith(bind.Disposables);

        // Duration changes only affect layout while the view is shown.
        interval.WhenAnyValue(_ => _.BufferDuration, __ => __.ScaledDuration)
           .SubscribeOn(TaskPoolScheduler.Default.DisableLongRunningTasks())
           .Subscribe(a =>
           {
               if (interval.MediaState == IntervallineViewModel.MediaPresenceState.Capturing)
               {
                   InvalidateLayout();
               }
           })
           .DisposeWith(bind.Disposables);
    }

    private void UnubscribeToInterval(IntervallineViewModel interval)
    {
        // The lookup uses the interval's hash code, and a missing key is ignored, so repeated
        // calls do nothing further.
        int hCode = interval.GetHashCode();
        if (_sets.ContainsKey(hCode))
        {
            var bind = _sets[hCode];
            _sets.Remove(hCode);
            if (Children.Contains(bind.AssociatedView))
            {
                RemoveView(bind.AssociatedView);
            }
            // Disposing the bind also disposes the subscriptions registered on it through
            // DisposeWith.
            bind.Dispose();
        }
    }

    private void DefineViews()
    {
        using (SuspendRendering())
        {
            ClearViews();

            _dataContext.IntervalsLine.OfType<IntervallineViewModel>().ForEach(i =>
            {
                SubscribeToInterval(i);
            });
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

    protected override void LayoutChildren(SKRect available)
    {
        // Every child gets the same full rectangle, so the children overlap and rely on the scroll
        // offset for horizontal placement.
        var childPt = available.Location;

        foreach (var chd in Children)
        {
            chd.Layout(SKRect.Create(childPt, new SKSize(available.Width, available.Height)));
        }

        // Reapplied after layout so newly laid-out children pick up the current offset; a view
        // added while scrolled to 300 also receives 300.
        ScrollHorizontallyByOffset(_hScrollOffset);
    }

    public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
    {
        // The point must lie inside the band and also hit at least one hit-testable child; empty
        // parts of the band do not count.
        if (AbsoluteFrame.Contains(location) && Children.OfType<IHitTestable>().Any(c => c.HitTest(location, out _)))
        {
            hitPoint = ShapePartHit.Inside;
            return true;
        }
        else
        {
            hitPoint = ShapePartHit.None;
            return false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            _dataContext.IntervalsLine.CollectionChanged -= OnIntervalChanged;
            // Snapshot the bindings before disposing them; the base class is disposed first.
            _sets.Values.ToList().ForEach(a => a.Dispose());
        }
    }
}
