/*
 * Shows the timeline's total duration beside a small status dot whose colour and tooltip sum up
 * the media state of all intervals. One subscription per interval, kept in _sets, recomputes the
 * dot whenever any interval's MediaState changes. Collection change batches add, remove or rebuild
 * those subscriptions. Mouse events go to whichever hit-testable child lies under the pointer. The
 * hovered child is tracked, so it gets MouseLeave when the pointer moves to another child or off
 * them all.
 */
using System.Reactive.Disposables;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using ReactiveUI;
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using static Pelberia.Client.Controls.Timeline.IntervallineViewModel;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class DurationDisplay : Grid, IHitTestable, IMouseInteractive
{
    /// <summary>
    /// Null is the same value MouseLeave passes to clear the tooltip, so the invalid state gets no
    /// tooltip text.
    /// </summary>
    const string ToolTipForMediaStateInvalid = null;
    const string ToolTipForMediaStateCapturing = "Media is processing.";
    const string ToolTipForMediaStateCompleted = "Media is available to the cloud.";

    readonly INativeHost _nativeHost;
    readonly TimelineViewModel _dataContext;
    /// <summary>
    /// Recomputed together with the brush on each media state change, and read by MouseMove when
    /// the pointer is over the indicator.
    /// </summary>
    string _mediaStatusIndicatorToolTipText;

    /// <summary>
    /// The interactive child that last got MouseMove; it receives MouseLeave when the pointer moves
    /// to a different child or over no child.
    /// </summary>
    IMouseInteractive MouseOverInteractive { get; set; }
    
    /// <summary>
    /// One MediaState subscription per interval, keyed so the matching subscription can be disposed
    /// when that interval is removed.
    /// </summary>
    readonly Dictionary<IntervallineViewModel, IDisposable> _sets = new Dictionary<IntervallineViewModel, IDisposable>();

    /// <summary>
    /// Read through a BrushProxy at render time, so replacing this field changes the indicator
    /// without rebuilding the child view.
    /// </summary>
    IBrush _mediaStatusIndicatorBrush = TimelineStyles.MediaIndicatorDefaultPaint;

    public DurationDisplay(TimelineViewModel dataContext, INativeHost nativeHost)
    {
        _dataContext = dataContext;
        _nativeHost = nativeHost;

        // Later collection changes arrive as lists of change events, while the next line
        // subscribes the intervals already present.
        _dataContext.IntervalsLine.AggregateBuffer().Subscribe(OnIntervalsChanged).DisposeWith(Disposables);
        _dataContext.IntervalsLine.ForEach(SubscribeToInterval);

        // The two equal star columns on either side centre the fixed 110-point label column and
        // 15-point indicator column in the available width.
        ColumnDefinitions = new Grid.Definition[] { Grid.Definition.Stars(), Grid.Definition.Points(110), Grid.Definition.Points(15), Grid.Definition.Stars() };

        // The label is aligned to the end of its column, so the duration text sits right next to
        // the indicator column.
        AddView(
            new Padding()
            {
                Margin = new Margin(0, Style.Sizing.Header.DurationLabelTopPadding, 0, 0),
                Child = new DurationLabel(dataContext.Timing)
                {
                    TextSize = 15,
                    ForegroundBrush = TimelineStyles.ActiveForeground,
                    Typeface = TimelineStyles.MainTypeface,
                    HorizontalAlignment = Alignment.End,
                    VerticalAlignment = VerticalAlignment.Bottom
                }
            }, column: 1, row: 0);

        AddView(new MediaStatusIndicatorView()
        {
            Radius = 5,
            Margin = new Margin(Style.Sizing.Header.MediaStatusIndicatorLeftMargin, Style.Sizing.Header.MediaStatusIndicatorTopMargin, 0, 0),
            Fill = new BrushProxy(() => _mediaStatusIndicatorBrush)
        }, column: 2, row: 0);
    }

    /// <summary>
    /// Applies a batch of collection changes in order, then recomputes the indicator from the whole
    /// collection.
    /// </summary>
    void OnIntervalsChanged(IList<NotifyCollectionChangedEventArgs> args)
    {
        using (this.SuspendRendering())
        {
            foreach (var arg in args)
            {
                switch (arg.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        arg.NewItems.OfType<IntervallineViewModel>().ForEach(SubscribeToInterval);
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        arg.OldItems.OfType<IntervallineViewModel>().ForEach(UnsubscribeToInterval);
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        // Copies the keys first because unsubscribing removes entries from _sets
                        // during the loop.
                        _sets.Keys.ToList().ForEach(UnsubscribeToInterval);

                        // Only this subtype carries the items present after the reset; a plain
                        // Reset just drops all subscriptions.
                        if (arg is NotifyCollectionChangedEventArgsWithReset resetArgs)
                        {
                            resetArgs.ResetItems.OfType<IntervallineViewModel>().ForEach(SubscribeToInterval);
                        }
                        break;
                }
            }

            // Removals emit no MediaState value, so without this call the dot would keep the
            // colour of intervals that are gone; the argument is ignored.
            OnIntervalMediaStateChanged(MediaPresenceState.None);
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the same interval is subscribed twice without being unsubscribed
    /// first.
    /// </summary>
    void SubscribeToInterval(IntervallineViewModel interval)
    {
        // WhenAnyValue emits the current value on subscription, so every new subscription also
        // recomputes the indicator. The subscription is made on the calling thread.
        var set = interval.WhenAnyValue(x => x.MediaState)
            .SubscribeOn(ImmediateScheduler.Instance)
            .Subscribe(OnIntervalMediaStateChanged);

        _sets.Add(interval, set);
    }

    void UnsubscribeToInterval(IntervallineViewModel interval)
    {
        // Intervals without a subscription are ignored, so a second removal of the same interval
        // does nothing.
        if (_sets.ContainsKey(interval))
        {
            var set = _sets[interval];
            _sets.Remove(interval);
            set.Dispose();
        }
    }

    /// <summary>
    /// Ignores the emitted value and rescans every interval, since the dot reflects the collection
    /// as a whole rather than the interval that changed.
    /// </summary>
    void OnIntervalMediaStateChanged(MediaPresenceState _)
    {
        var state = GetMediaPresenceState();
        _mediaStatusIndicatorBrush = GetFillForMediaStatusIndicator(state);
        _mediaStatusIndicatorToolTipText = GetToolTipForMediaStatusIndicator(state);
        this.Invalidate();
    }

    bool HasAnyIntervalWith(MediaPresenceState state) => _dataContext.IntervalsLine.Any(i => i.MediaState == state);

    /// <summary>
    /// Precedence is Invalid, then Capturing, then Completed, then None. For example, one Completed
    /// and one Capturing interval give Capturing, the live paint and "Media is processing."; an
    /// empty collection gives None.
    /// </summary>
    MediaPresenceState GetMediaPresenceState() => HasAnyIntervalWith(MediaPresenceState.Invalid) 
        ? MediaPresenceState.Invalid
        : HasAnyIntervalWith(MediaPresenceState.Capturing) 
        ? MediaPresenceState.Capturing 
        : HasAnyIntervalWith(MediaPresenceState.Completed) 
        ? MediaPresenceState.Completed 
        : MediaPresenceState.None;

    /// <summary>
    /// Any enum value beyond the four handled ones throws ArgumentOutOfRangeException, here and in
    /// the tooltip mapping.
    /// </summary>
    static IBrush GetFillForMediaStatusIndicator(MediaPresenceState mediaPresenceState) => mediaPresenceState switch
    {
        MediaPresenceState.Invalid => TimelineStyles.MediaIndicatorInvalidPaint,
        MediaPresenceState.Capturing => TimelineStyles.MediaIndicatorLivePaint,
        MediaPresenceState.Completed => TimelineStyles.MediaIndicatorCompletedPaint,
        MediaPresenceState.None => TimelineStyles.MediaIndicatorDefaultPaint,
        _ => throw new ArgumentOutOfRangeException($"Unhandled {mediaPresenceState}")
    };

    static string GetToolTipForMediaStatusIndicator(MediaPresenceState mediaPresenceState) => mediaPresenceState switch
    {
        MediaPresenceState.Invalid => ToolTipForMediaStateInvalid,
        MediaPresenceState.Capturing => ToolTipForMediaStateCapturing,
        MediaPresenceState.Completed => ToolTipForMediaStateCompleted,
        MediaPresenceState.None => null,
        _ => throw new ArgumentOutOfRangeException($"Unhandled {mediaPresenceState}")
    };

    /// <summary>
    /// Disposes every interval subscription after the base disposal; the collection subscription
    /// was added to Disposables instead.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            _sets.Values.ToList().ForEach(a => a.Dispose());
        }
    }

    /// <summary>
    /// The point must be inside this frame and also hit a hit-testable child, so grid space outside
    /// the children is not a hit.
    /// </summary>
    public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
    {
        if (AbsoluteFrame.Contains(location)
            && this.Children.OfType<IHitTestable>().Any(c => c.HitTest(location, out _)))
        {
            hitPoint = ShapePartHit.Inside;
            return true;
        }

        hitPoint = ShapePartHit.None;
        return false;
    }

    /// <summary>
    /// While dragging, hover tracking and tooltips are left unchanged.
    /// </summary>
    public override void MouseMove(MouseEventData eventData)
    {
        if (eventData.IsDragging)
        {
            return;
        }

        bool MouseIsOver(IHitTestable x) => x.HitTest(eventData.Location, out _);

        // If hit areas overlap, the first matching child in Children order wins.
        var hitView = this.Children.OfType<IHitTestable>().FirstOrDefault(MouseIsOver);

        if (hitView is not null)
        {
            // Only the indicator carries a tooltip, and other hit children clear it; when no child
            // is hit, the tooltip stays as it was.
            if (hitView is MediaStatusIndicatorView)
            {
                _nativeHost.SetToolTip(this, _mediaStatusIndicatorToolTipText);
            }
            else
            {
                _nativeHost.SetToolTip(this, null);
            }

            if (hitView is IMouseInteractive mouseInteractedView)
            {
                // Switching children sends MouseLeave to the previous one before the new one gets
                // MouseMove.
                if (MouseOverInteractive != mouseInteractedView)
                {
                    MouseOverInteractive?.MouseLeave(eventData);
                    MouseOverInteractive = mouseInteractedView;
                }

                mouseInteractedView.MouseMove(eventData);
            }
        }
        else if (MouseOverInteractive is not null)
        {
            // The pointer is over no hit-testable child, so the last hovered child is told it has
            // been left.
            MouseOverInteractive.MouseLeave(eventData);
            MouseOverInteractive = null;
        }
    }

    /// <summary>
    /// Down, double-click and up go to the child under the pointer without changing hover tracking;
    /// nothing happens if no interactive child is hit.
    /// </summary>
    public override void MouseDown(MouseEventData eventData)
    {
        bool MouseIsOver(IHitTestable x) => x.HitTest(eventData.Location, out _);

        var hitView = this.Children.OfType<IHitTestable>().FirstOrDefault(MouseIsOver);

        if (hitView is IMouseInteractive mouseInteractedView)
        {
            mouseInteractedView.MouseDown(eventData);
        }
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        bool MouseIsOver(IHitTestable x) => x.HitTest(eventData.Location, out _);

        var hitView = this.Children.OfType<IHitTestable>().FirstOrDefault(MouseIsOver);

        if (hitView is IMouseInteractive mouseInteractedView)
        {
            mouseInteractedView.MouseDoubleClick(eventData);
        }
    }

    public override void MouseUp(MouseEventData eventData)
    {
        bool MouseIsOver(IHitTestable x) => x.HitTest(eventData.Location, out _);

        var hitView = this.Children.OfType<IHitTestable>().FirstOrDefault(MouseIsOver);

        if (hitView is IMouseInteractive mouseInteractedView)
        {
            mouseInteractedView.MouseUp(eventData);
        }
    }

    /// <summary>
    /// Leaving the whole display ends hover on the tracked child and always clears the tooltip.
    /// </summary>
    public override void MouseLeave(MouseEventData eventData)
    {
        if (MouseOverInteractive is not null)
        {
            MouseOverInteractive.MouseLeave(eventData);
            MouseOverInteractive = null;
        }

        _nativeHost.SetToolTip(this, null);
        this.Invalidate();
    }
}
