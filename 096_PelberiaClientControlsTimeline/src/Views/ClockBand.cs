/*
 * Band that shows one ClockView per clock view model in the timeline's GameClockLine collection.
 * It keeps the views in step with batched collection changes, and at layout it decides which
 * labels to hide so they don't crowd or overlap. Views are tracked as view-model bindings keyed by
 * hash code. The last horizontal scroll offset is remembered so that views added later start at
 * the same scroll position.
 */
using System.Reactive.Disposables;
using SkiaSharp;
using Pelberia.Client;
using Pelberia.Client.Controls.Timeline.Bands;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class ClockBand : PlaybackAwareBand, IHScrollable
{
    private Dictionary<int, ViewBind<ClockViewModel>> _sets = new();

    private double? _scrollOffset;

    private readonly TimelineViewModel _dataContext;

    private double TotalMs => _dataContext.Timing.Duration;

    private double AvailablePixels => _dataContext.Timing.ScaledDuration;

    protected override bool UseZIndex => false;

    public ClockBand(TimelineViewModel dataContext) : base(dataContext)
    {
        _dataContext = dataContext ?? throw new ArgumentNullException(nameof(dataContext));

        _dataContext.GameClockLine.AggregateBuffer().Subscribe(OnGameClockLineChanged)
            .DisposeWith(Disposables);

        DefineViews();
    }

    /// <summary>
    /// Handles each buffered change in order and invalidates layout once per batch rather than once
    /// per change.
    /// </summary>
    private void OnGameClockLineChanged(IList<System.Collections.Specialized.NotifyCollectionChangedEventArgs> args)
    {
        foreach (var arg in args)
        {
            switch (arg.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    arg.NewItems!.OfType<ClockViewModel>().ForEach(AddViewForViewModel);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    arg.OldItems!.OfType<ClockViewModel>().ForEach(RemoveViewForViewModel);
                    break;
                // A reset removes every bound view. Only the reset-carrying subclass supplies
                // items to rebuild from; a plain reset leaves the band empty.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        _sets.Values.ToList().ForEach(i => RemoveViewForViewModel(i.ViewModel));
                        if (arg is NotifyCollectionChangedEventArgsWithReset ra)
                        {
                            ra.ResetItems.OfType<ClockViewModel>().ForEach(AddViewForViewModel);
                        }
                        break;
                    }
            }
        }

        InvalidateLayout();
    }

    protected void DefineViews()
    {
        // Rendering is suspended while the views are cleared and rebuilt, so no partial set is
        // drawn.
        using (SuspendRendering())
        {
            ClearViews();
            _dataContext.GameClockLine.ForEach(AddViewForViewModel);
        }
    }

    private void AddViewForViewModel(ClockViewModel viewModel)
    {
        var viewToAdd = new ClockView(viewModel, _dataContext);
        var bind = new ViewBind<ClockViewModel>(viewModel, viewToAdd);

        int hash = bind.GetHashCode();
        // A binding whose hash is already present is skipped, so repeated adds create no duplicate
        // views.
        if (!_sets.ContainsKey(hash))
        {
            _sets.Add(hash, bind);
            AddView(viewToAdd);

            if (_scrollOffset.HasValue)
            {
                viewToAdd.ScrollHorizontallyByOffset(_scrollOffset.Value);
            }
        }
    }

    private void RemoveViewForViewModel(ClockViewModel viewModel)
    {
        var hashCode = viewModel.GetHashCode();
        if (_sets.ContainsKey(hashCode))
        {
            var viewBind = _sets[hashCode];

            _sets.Remove(hashCode);

            if (Children.Contains(viewBind.AssociatedView))
            {
                RemoveView(viewBind.AssociatedView);
            }

            viewBind.Dispose();
        }
    }

    protected override void LayoutChildren(SKRect available)
    {
        // Stops early without views or pixel space, which also keeps the ratio below meaningful.
        if (!Children.Any() || AvailablePixels <= 0)
        {
            return;
        }

        foreach (var child in Children.OfType<ClockView>())
        {
            child.Layout(new SKRect(available.Left, 0, available.Width, available.Height));
        }

        // Pixels spanned by 60000 ms. Example: 3000 pixels over 600000 ms gives 300, so minPixels
        // is 30. With a 700-pixel label, the loop grows width through 300, 600 and 900 and ends
        // with skipEvery 3.
        var pixelsPerSecond = (float)(AvailablePixels / TotalMs) * 60000;
        var minPixels = pixelsPerSecond / 10;
        var width = pixelsPerSecond;
        var skipEvery = 1;

        while (width < Children.OfType<ClockView>().First().LayoutFrame.Width)
        {
            width += pixelsPerSecond;
            skipEvery++;
        }

        // True when a label is wider than a tenth of that span plus 5. In the example, 30 < 695
        // holds, so labels off whole multiples of 60000 ms get hidden.
        bool hideConflicting = minPixels < Children.OfType<ClockView>().First().LayoutFrame.Width - 5;

        // With skipEvery 3 this is 180000, so only labels at every third 60000 ms mark stay
        // visible.
        int newSkipridth = skipEvery * 60000;
        if (_dataContext.UseAutoClock)
        {
            foreach (var child in Children.OfType<ClockView>())
            {
                if (FrameworkExtensions.NearEqualTo(child.DataContext.Position % 60000d, 0d, double.Epsilon))
                { 
                    child.IsHidden = !FrameworkExtensions.NearEqualTo(child.DataContext.Position % newSkipridth, 0d, double.Epsilon);
                }
                else
                {
                    child.IsHidden = hideConflicting;
                }
            }
        }
        else
        {
            Children.OfType<ClockView>().ForEach(v => v.IsHidden = false);
        }

        var sortedChildren = Children.OfType<ClockView>().Where(sv => !sv.IsHidden).OrderBy(sv => sv.AbsoluteFrame.Left);

        // Pairs each visible view with its right-hand neighbour and keeps only the pairs that
        // overlap.
        var items = sortedChildren.Zip(sortedChildren.Skip(1), (first, second) => Tuple.Create(first, second))
            .Where(t => t.Item1.AbsoluteFrame.Right > t.Item2.AbsoluteFrame.Left);

        // The query is re-evaluated on each Any call. Each pass hides the second view of the first
        // overlapping pair, until no visible neighbours overlap.
        while (items.Any())
        {
            items.FirstOrDefault(t => t.Item2.IsHidden = true);
        }
    }

    public void ScrollHorizontallyByOffset(double offset)
    {
        // Stored so that AddViewForViewModel can shift later views to the same offset.
        _scrollOffset = offset;

        foreach (var child in Children.OfType<IHScrollable>())
        {
            child.ScrollHorizontallyByOffset(offset);
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            // Disposes every binding still held after the base disposal.
            _sets.Values.ToList().ForEach(a => a.Dispose());
        }
    }
}
