/*
 * Scrolls the attached DataGrid while something is dragged near its top or bottom edge. Each
 * drag-over event picks a zone: within 30 px of the top scrolls up, within 20 px of the bottom
 * scrolls down, and anywhere else cancels any pending scroll and re-arms a 750 ms dwell delay.
 * Once the delay has elapsed and one scroll has run, further drag-over events in an edge zone
 * scroll at once until the pointer leaves the zone again. Leaving the grid re-arms the delay after
 * 200 ms through a second cancellation source that each drag enter replaces.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client;

namespace Pelberia.Editor.View.Behaviors;

internal class AutoScrollWhenDraggingBehavior : Behavior<DataGrid>, IDisposable
{
    /// <summary>
    /// Starts false, so an edge hover before ResetDelay has ever run scrolls without waiting;
    /// Scroll clears it again.
    /// </summary>
    private bool _delay;
    /// <summary>
    /// Keeps repeated drag-over events during one delay from queuing more than one delayed scroll.
    /// </summary>
    private bool _scrollPending;
    private CancellationTokenSource? _cancellation;

    /// <summary>
    /// This first instance has no callback registered, so a drag leave before any drag enter
    /// re-arms nothing.
    /// </summary>
    private CancellationTokenSource? _cancellationReset = new();

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject?.AddHandler(global::Avalonia.Input.DragDrop.DragOverEvent, HandlePreviewDragMove, RoutingStrategies.Bubble);
        AssociatedObject?.AddHandler(global::Avalonia.Input.DragDrop.DragEnterEvent, HandleDragEnter, RoutingStrategies.Bubble);
        AssociatedObject?.AddHandler(global::Avalonia.Input.DragDrop.DragLeaveEvent, HandleDragLeave, RoutingStrategies.Bubble);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject?.RemoveHandler(global::Avalonia.Input.DragDrop.DragOverEvent, HandlePreviewDragMove);
        AssociatedObject?.RemoveHandler(global::Avalonia.Input.DragDrop.DragEnterEvent, HandleDragEnter);
        AssociatedObject?.RemoveHandler(global::Avalonia.Input.DragDrop.DragLeaveEvent, HandleDragLeave);
    }

    private void HandleDragLeave(object? sender, RoutedEventArgs e)
    {
        _cancellationReset?.CancelAfter(200);
    }

    private void HandleDragEnter(object? sender, global::Avalonia.Input.DragEventArgs e)
    {
        _cancellationReset?.Dispose();
        _cancellationReset = new CancellationTokenSource();
        // Post moves ResetDelay onto the UI thread, because the cancellation callback may run off
        // it.
        _cancellationReset.Token.Register(() => Dispatcher.UIThread.Post(ResetDelay));
    }

    private void HandlePreviewDragMove(object? sender, global::Avalonia.Input.DragEventArgs e)
    {
        global::Avalonia.Point point = e.GetPosition(AssociatedObject);

        if (point.Y < 30)
        {
            DelayedScroll("SmallDecrement");
        }
        else if (point.Y > AssociatedObject.Bounds.Height - 20)
        {
            DelayedScroll("SmallIncrement");
        }
        else
        {
            ResetDelay();
        }
    }

    private void DelayedScroll(string action)
    {
        if (!_delay)
        {
            Scroll(action);
            return;
        }

        if (_scrollPending)
        {
            return;
        }
        _scrollPending = true;

        if (_cancellation is null)
        {
            _cancellation = new CancellationTokenSource();
        }

        Task.Run(async () =>
        {
            // Reads the source current when the task starts; ResetDelay may swap it meanwhile.
            CancellationTokenSource? cancellation = _cancellation;
            if (cancellation is null)
            {
                return;
            }

            await Task.Delay(750, cancellation.Token).ContinueWith(
                t =>
                {
                    if (t.IsCanceled)
                    {
                        _cancellation?.Dispose();
                        _cancellation = null;
                        return;
                    }
                    Dispatcher.UIThread.Post(() =>
                    {
                        _scrollPending = false;
                        Scroll(action);
                    });
                },
                cancellation.Token
            );
        });
    }

    private void Scroll(string action)
    {
        ScrollBar? scrollBar = AssociatedObject?.FindDescendantOfType<ScrollBar>();
        if (scrollBar is null)
        {
            return;
        }

        scrollBar.InvokePrivateMethod(action);
        _delay = false;
    }

    private void ResetDelay()
    {
        _cancellation?.Cancel();
        _cancellation = new CancellationTokenSource();
        _scrollPending = false;
        _delay = true;
    }

    public void Dispose()
    {
        _cancellation?.Dispose();
        _cancellation = null;
    }
}
