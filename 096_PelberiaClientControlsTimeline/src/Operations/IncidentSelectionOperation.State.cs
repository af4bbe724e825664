/*
 * Holds the state shared by the incident selection's mouse and scroll handlers: the collaborators
 * passed in, the last pointer location, the rectangle so far and the finished flag. The
 * constructor subscribes to the scroll context's offset changes so that scrolling during a drag
 * can update the selection. That subscription is disposed when the selection finishes or the
 * operation is disposed.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using Pelberia.Client.Controls.Operations;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Operations;

/// <summary>
/// The state of a rectangular incident selection: the rectangle so far, the last pointer location,
/// and the scroll changes that stretch the rectangle while the auto-scroller moves the content.
/// </summary>
partial class IncidentSelectionOperation
{
    private readonly RectangularSelectionViewModel _rectangularSelection;
    private readonly SelectablesUpdater? _selectablesUpdater;
    private readonly AutoScroller? _autoScroller;
    private readonly IDisposable? _scrollChangesSubscription;

    public IncidentSelectionOperation(RectangularSelectionViewModel rectangularSelection, SelectablesUpdater selectablesUpdater, AutoScroller autoScroller)
    {
        _rectangularSelection = rectangularSelection;
        _selectablesUpdater = selectablesUpdater;
        _autoScroller = autoScroller;

        if (autoScroller.ScrollableContext is INotifyPropertyChanged scrollContext)
        {
            // Only horizontal or vertical offset changes pass, each mapped to the context's
            // current offsets as an (X, Y) pair. If the context does not implement
            // INotifyPropertyChanged, the subscription stays null and scrolling does not update
            // the selection.
            _scrollChangesSubscription = Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => scrollContext.PropertyChanged += h, h => scrollContext.PropertyChanged -= h)
                .Where(e => e.EventArgs.PropertyName is nameof(IScrollContext.HorizontalOffset) or nameof(IScrollContext.VerticalOffset))
                .Select(_ => (autoScroller.ScrollableContext.HorizontalOffset, autoScroller.ScrollableContext.VerticalOffset))
                .Subscribe(OnScrollChanged);
        }
    }

    public bool IsFinished { get; private set; }

    public SKPoint LastMouseLocation { get; private set; }

    public RectangularSelection Selection { get; private set; } = new(false, SKRect.Empty, SKPoint.Empty, SKPoint.Empty);
}
