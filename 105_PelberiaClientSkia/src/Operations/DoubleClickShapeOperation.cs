/*
 * Holds the settings for adding one shape on a double click, along with a helper that fits a shape
 * around a point inside a bounding rectangle. The constructor stores the shared shape list,
 * history, target shape, click point, size, bounds and grid snap options, and Execute runs
 * CreateNewShape.
 */
using System;
using System.Collections.Generic;
using DynamicData;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

#nullable enable

namespace Pelberia.Client.Skia.Operations
{
  public partial class DoubleClickShapeOperation
  {
    private readonly SKPoint _centerLocation;
    private readonly SKSize _size;
    /// <summary>
    /// Pair of whether snapping is on and the grid size, stored as given.
    /// </summary>
    private readonly (bool GridSnapEnabled, int GridSize) _gridSnapOptions;

    private readonly IList<IShape> _shapes;
    private readonly IMultiLevelHistory _history;
    private readonly Action<IShape>? _undoOnFinish;
    private readonly Action<IShape>? _onFinish;
    private readonly ICanvasVisualControl _canvasVisualControl;
    private readonly SKRect _bounds;

    private IShape Shape { get; }

    public DoubleClickShapeOperation(ICanvasVisualControl canvasVisualControl, IList<IShape> shapes,
      IShape newShape, SKPoint centerLocation, (bool, int) gridSnapOptions,
      IMultiLevelHistory history, SKSize size, SKRect bounds,
      Action<IShape>? onFinish = null, Action<IShape>? undoOnFinish = null)
    {
      _shapes = shapes ?? throw new ArgumentNullException(nameof(shapes));
      Shape = newShape ?? throw new ArgumentNullException(nameof(newShape));
      _history = history ?? throw new ArgumentNullException(nameof(history));
      _canvasVisualControl = canvasVisualControl ?? throw new ArgumentNullException(nameof(canvasVisualControl));

      _centerLocation = centerLocation;
      _size = size;
      _bounds = bounds;
      _gridSnapOptions = gridSnapOptions;

      _onFinish = onFinish;
      _undoOnFinish = undoOnFinish;
    }
    public void Execute()
    {
      CreateNewShape();
    }

    /// <summary>
    /// Centres the shape on the mouse point, then slides it left or up to stay inside fitBound; on
    /// an axis where the shape is larger than fitBound, it is centred on fitBound instead and
    /// overhangs both sides.
    /// </summary>
    private static SKPoint ResolveLocation(SKPoint mouseLocation, SKSize shapeSize, SKRect fitBound)
    {
      float x = mouseLocation.X;
      float y = mouseLocation.Y;
      // Bound 0 to 100 and width 120 give x = 50 - 60 = -10.
      if (shapeSize.Width > fitBound.Width)
      {
        // Mouse location does not become shape's location, center instead 
        x = fitBound.MidX - (shapeSize.Width / 2);
      }
      else
      {
        // Bound 0 to 100, width 40 and mouse x 90 give 70; the right edge 110 passes 100, so it
        // becomes 60, and Max keeps it at least 0.
        var mouseX = mouseLocation.X - (shapeSize.Width / 2);
        // Mouse location becomes center of shape, but is out of bounds to the right
        if (fitBound.Right < mouseLocation.X + (shapeSize.Width / 2))
        {
          mouseX = fitBound.Right - shapeSize.Width;
        }
        // Max pins the shape to the left edge when the mouse is near it; mouse x 5 with width 40
        // gives -15, which is raised to 0.
        x = Math.Max(fitBound.Left, mouseX);
      }

      if (shapeSize.Height > fitBound.Height)
      {
        // Mouse location does not become shape's location, center instead 
        y = fitBound.MidY - (shapeSize.Height / 2);
      }
      else
      {
        // Same rules as the x axis, using Top, Bottom and height.
        var mouseY = mouseLocation.Y - (shapeSize.Height / 2);
        // Mouse location becomes center of shape, but is out of bounds to the bottom
        if (fitBound.Bottom < mouseLocation.Y + (shapeSize.Height / 2))
        {
          mouseY = fitBound.Bottom - shapeSize.Height;
        }
        y = Math.Max(fitBound.Top, mouseY);
      }

      return new SKPoint(x, y);
    }
  }
}
