/*
 * A mouse-driven operation that starts at a given point with a view model and a native host. It
 * switches the cursor to a resize cursor while dragging and finishes on mouse up or cancellation.
 * Derived classes override the virtual mouse handlers and ResizeCursor. UpdateCursor and
 * RestoreCursor share one flag with them, so the host cursor is set only once per drag.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Operations;

public class ScrollOperation<TViewModel>(
    SKPoint location,
    TViewModel viewModel,
    INativeHost host)
    : IOperation, IMouseInteractive
{
    private readonly INativeHost _host = host;
    private bool _isDraggingCursorSet;

    protected readonly SKPoint _scrollOriginalPosition = location;

    protected TViewModel ViewModel { get; private set; } = viewModel;

    public bool SupportsRightClick => false;

    protected virtual SkiaCursorType ResizeCursor { get; } = SkiaCursorType.ResizeHorizontal;

    public double ScrollRate { get; set; } = 2.0;

    public virtual void MouseMove(MouseEventData eventData)
    {
        UpdateCursor();
    }

    protected void UpdateCursor()
    {
        // The flag limits SetCursor to the first move. RestoreCursor clears it, so a later move
        // sets the cursor again.
        if (!_isDraggingCursorSet && _host is not null)
        {
            _host.SetCursor(ResizeCursor);
            _isDraggingCursorSet = true;
        }
    }

    protected void RestoreCursor()
    {
        _host?.SetCursor(SkiaCursorType.Arrow);
        _isDraggingCursorSet = false;
    }

    public virtual void MouseScroll(int deltaX, int deltaY, MouseEventData eventData)
    {
    }

    public virtual void MouseDown(MouseEventData eventData)
    {
    }

    public virtual void MouseDoubleClick(MouseEventData eventData)
    {
    }

    /// <summary>
    /// Mouse up ends the operation the same way Cancel does.
    /// </summary>
    public virtual void MouseUp(MouseEventData eventData)
    {
        RestoreCursor();
        IsFinished = true;
    }

    public virtual void MouseLeave(MouseEventData eventData)
    {
    }

    public bool IsFinished { get; private set; }

    /// <summary>
    /// Restores the arrow cursor and marks the operation finished.
    /// </summary>
    public void Cancel()
    {
        RestoreCursor();
        IsFinished = true;
    }
}
