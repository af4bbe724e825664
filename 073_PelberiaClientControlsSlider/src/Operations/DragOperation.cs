/*
 * Turns a mouse press, moves and release into horizontal drag steps on an IDraggableShape.
 * MouseDown records the start point, and MouseMove ignores motion until it passes the threshold
 * from that point, then marks the shape as dragging and forwards horizontal deltas. MouseUp
 * finishes the operation and clears the shape's dragging flag, while Cancel finishes it and tells
 * the shape to cancel.
 */
using Pelberia.Client.Skia.Interfaces;
using SkiaSharp;
using System;
using Pelberia.Client.Controls.Slider.Shapes;

namespace Pelberia.Client.Controls.Slider.Operations;

  internal class DragOperation : IOperation, IMouseInteractive
  {
    private readonly IDraggableShape _shape;
    private readonly int _minDragThreshold;
    private SKPoint _startLocation;
    private SKPoint _currentLocation;

    private bool _isFinished;

    public bool IsFinished
    {
      get => this._isFinished;
      private set
      {
        if (this._isFinished == value)
          return;
        this._isFinished = value;
        // Finishing always clears the shape's dragging flag, so the shape leaves drag mode even if
        // the threshold was never crossed.
        this._shape.IsDragging = false;
      }
    }

    public bool SupportsRightClick => false;

    public DragOperation(IDraggableShape shape, int minDragThreshold = 3)
    {
      this._shape = shape;
      this._minDragThreshold = minDragThreshold;
    }

    public void MouseMove(MouseEventData eventData)
    {
      SKPoint location = eventData.Location;
      // The delta is taken from the last accepted X rather than the last raw mouse X, so any part
      // the shape clamped away is offered again on the next move.
      float distanceInPixels = location.X - this._currentLocation.X;
      if (!this._shape.IsDragging)
      {
        // Only X is compared with the MouseDown point; with the default threshold of 3, a move to
        // start+3 is ignored and start+4 starts the drag.
        if ((double) Math.Abs(location.X - this._startLocation.X) <= this._minDragThreshold)
          return;
        this._shape.IsDragging = true;
      }
      // Tracked X advances only by the distance the shape reports it applied.
      this._currentLocation.X += this._shape.NudgePosition(distanceInPixels);
    }

    public void MouseDown(MouseEventData eventData) => this._startLocation = this._currentLocation = eventData.Location;

    public void MouseDoubleClick(MouseEventData eventData)
    {
    }

    public void MouseUp(MouseEventData eventData) => this.IsFinished = true;

    public void MouseLeave(MouseEventData eventData)
    {
    }

    public void Cancel()
    {
      // Sets the field directly instead of using the setter, so IsDragging is not reset here and
      // handling it is left to the shape's Cancel.
      this._isFinished = true;
      this._shape.Cancel();
    }
  }
