using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

#nullable enable

namespace Pelberia.Client.Skia.Operations
{
  public partial class DoubleClickShapeOperation
  {
    /// <summary>
    /// Sizes the new shape, places it around the double-click point inside the fit bounds (on the
    /// grid when snapping is on), adds it to the canvas and records the addition in history.
    /// </summary>
    private void CreateNewShape()
    {
      var location = ResolveLocation(_centerLocation, _size, _bounds);
      location = SnapToGridUtilities.AlignLocationToGridIfEnabled(_gridSnapOptions.GridSnapEnabled, location, _gridSnapOptions.GridSize);

      if (Shape is IResizableShape resizable)
      {
        resizable.ChangeSizeTo(_size.Width, _size.Height, false);
        resizable.MoveLocationTo(location, false);
      }

      _shapes.Add(Shape);

      _history.Snapshot(
        () =>
        {
          _shapes.Remove(Shape);
          _undoOnFinish?.Invoke(Shape);
        },
        () =>
        {
          _shapes.Add(Shape);
          _onFinish?.Invoke(Shape);
        });

      _canvasVisualControl.InvalidateVisual();
      _onFinish?.Invoke(Shape);
    }
  }
}
