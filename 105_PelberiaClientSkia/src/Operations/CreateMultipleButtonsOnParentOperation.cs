/*
 * Adds a batch of button shapes inside a parent shape, lays them out below the parent's lowest
 * child, and records the change for undo and redo. Execute runs CreateNewShapes, which finds the
 * start point, calls PlaceButtons, appends the shapes to the shared shape list and registers a
 * history snapshot. PlaceButtons tries the normal button size, then the small size, within the
 * parent's space below that point. Only if neither fits and the parent is resizable does
 * PlaceAndResizeParent grow the parent. Any resize comes back as a pair of actions that the undo
 * and redo delegates replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

#nullable enable

namespace Pelberia.Client.Skia.Operations;

public class CreateMultipleButtonsOnParentOperation
{
  private readonly bool _isSnapToGridEnabled;
  private readonly int _minorGridSize;
  /// <summary>
  /// Shared list of shapes on the canvas; it is changed in place on execute, undo and redo, so
  /// callers see the new buttons through it.
  /// </summary>
  private readonly IList<IShape> _existingShapes;
  private readonly IMultiLevelHistory _history;
  private readonly Action<IList<IShape>>? _undoOnFinish;
  private readonly Action<IList<IShape>>? _onFinish;
  private readonly ICanvasVisualControl _canvasVisualControl;
  private readonly SKSize _buttonSize;
  private readonly IShapeParent _parent;
  /// <summary>
  /// Fallback size used when the normal button size does not fit, and the size handed to parent
  /// resizing.
  /// </summary>
  private readonly SKSize _buttonSizeSmall;
  private IList<IShape> NewShapes { get; }

  public CreateMultipleButtonsOnParentOperation(ICanvasVisualControl canvasVisualControl, IList<IShape> shapes,
    IList<IShape> newShapes, IShapeParent parent,
    bool isSnapToGridEnabled, int minorGridSize, IMultiLevelHistory history,
    SKSize buttonSize, SKSize buttonSizeSmall, Action<IList<IShape>>? onFinish = null, Action<IList<IShape>>? undoOnFinish = null)
  {
    _existingShapes = shapes ?? throw new ArgumentNullException(nameof(shapes));
    NewShapes = newShapes ?? throw new ArgumentNullException(nameof(newShapes));
    _history = history ?? throw new ArgumentNullException(nameof(history));
    _canvasVisualControl = canvasVisualControl ?? throw new ArgumentNullException(nameof(canvasVisualControl));
    _parent = parent ?? throw new ArgumentNullException(nameof(parent));

    _isSnapToGridEnabled = isSnapToGridEnabled;
    _minorGridSize = minorGridSize;

    _buttonSize = buttonSize;
    _buttonSizeSmall = buttonSizeSmall;

    _onFinish = onFinish;
    _undoOnFinish = undoOnFinish;
  }

  private void CreateNewShapes()
  {
    // Only resizable shapes are kept, since placement takes IResizableShape; other entries in
    // NewShapes are dropped and never added.
    var shapesToConstruct = NewShapes.OfType<IResizableShape>().OfType<IShape>().ToList();

    // With nothing to place, no shape is added, no history entry is made and no callback runs.
    if (!shapesToConstruct.Any())
      return;

    // Get the bottom-most shape inside the parent, if any and place the new button below it, all left aligned.
    var lastShapeInParent = _existingShapes.Except(_parent).ToList()
      .Where(
        shape => shape is IShapeWithParent { Parent: { } } shapeWithParent
                 && _parent == shapeWithParent.Parent)
      .ToList().OrderBy(o => o.Bounds.Bottom).ToList().LastOrDefault();

    // Start at the parent's top-left corner.
    var startLocation = new SKPoint(_parent.Bounds.Left, _parent.Bounds.Top);
    
    // If there's a shape in the parent, use that "bottom-left corner" as the start location.
    if (lastShapeInParent is not null)
      startLocation = new SKPoint(startLocation.X, lastShapeInParent.Bounds.Bottom);
    
    // Align the start location to the grid if needed.
    var alignedStartLocation = SnapToGridUtilities.AlignLocationToGridIfEnabled(_isSnapToGridEnabled, startLocation, _minorGridSize);

    // Try to place the buttons the best way possible.
    var historyActions = PlaceButtons(shapesToConstruct.OfType<IResizableShape>().ToList(), alignedStartLocation);

    // Finalize.
    _existingShapes.AddRange(shapesToConstruct);

    // Indices are read after AddRange so the redo delegate can put each shape back at the position
    // it held; appending two shapes to a list of five records indices 5 and 6.
    var shapeIndexList = shapesToConstruct.Select(shape => (shape, _existingShapes.IndexOf(shape))).ToList();

    _history.Snapshot(
      () =>
      {
        // Undo removes the new shapes, notifies, then restores the parent's earlier size if it was
        // grown.
        _existingShapes.Remove(shapesToConstruct);

        _undoOnFinish?.Invoke(shapesToConstruct);
        historyActions.deletedAction?.Invoke();
      },
      () =>
      {
        // Redo puts the shapes back at their recorded indices and reapplies the grown parent size.
        CreateMultipleButtonsUtils.IndexInsertOrAddRange(shapeIndexList, _existingShapes);

        _onFinish?.Invoke(shapesToConstruct);
        historyActions.restoredAction?.Invoke();
      });

    // Repaint and notify for this first run; the delegates above cover later undo and redo.
    _canvasVisualControl.InvalidateVisual();
    _onFinish?.Invoke(shapesToConstruct);
  }

  /// <summary>
  /// Returns null actions whenever the parent keeps its size, so both are used with ?.Invoke.
  /// </summary>
  private (Action? deletedAction, Action? restoredAction) PlaceButtons(List<IResizableShape> shapesToConstruct,
    SKPoint startLocation)
  {
    #region "Declarations."

    // Snapshot needed variables.
    int oBtnCount = shapesToConstruct.Count;
    // Free area runs from the start point to the parent's bottom-right; a parent spanning
    // (0,0)-(200,300) whose lowest child ends at y 120 gives (0,120)-(200,300) with snapping off.
    SKRect oLeftoverSpaceInParent =
      new SKRect(startLocation.X, startLocation.Y, _parent.Bounds.Right, _parent.Bounds.Bottom);

    // Holds the minor grid size twice and zero in the two half-margin slots; every attempt below
    // uses this same tuple.
    var oMargin = (GridMinorSize: _minorGridSize, GridMinorSize1: _minorGridSize, HalfMargin: 0, HalfMargin1: 0);

    #endregion "Declarations."

    #region "Try to place all the buttons normally in the leftover space in the parent."

    // We try first to place all the buttons normally in the leftover space in the parent.
    var result = CreateMultipleButtonsUtils.CanFit(oBtnCount, oLeftoverSpaceInParent, _buttonSize, oMargin);
    if (result.itCanFit)
    {
      CreateMultipleButtonsUtils.ArrangeButtonsLeftToRightTopToBottom(shapesToConstruct, startLocation, _buttonSize, oMargin, result.maxButtonsInARow);
      return (null, null);
    }

    #endregion "Try to place all the buttons normally in the leftover space in the parent."

    #region "If we can't fit in a normal size, try a smaller size."

    result = CreateMultipleButtonsUtils.CanFit(oBtnCount, oLeftoverSpaceInParent, _buttonSizeSmall, oMargin);
    if (result.itCanFit)
    {
      CreateMultipleButtonsUtils.ArrangeButtonsLeftToRightTopToBottom(shapesToConstruct, startLocation, _buttonSizeSmall, oMargin, result.maxButtonsInARow);

      return (null, null);
    }

    #endregion "If we can't fit in a normal size, try a smaller size."

    #region "If we can't fit in a smaller size, try to resize the parent and then place the buttons."
    
    // Now try to resize the parent as much as possible.
    if (_parent is IResizableShape resizableShape)
      return PlaceAndResizeParent(resizableShape, shapesToConstruct, startLocation, oBtnCount, _buttonSizeSmall, oMargin);

    #endregion
    
    // A parent that is not IResizableShape and has no room leaves the buttons where they were and
    // records no size change.
    return (null, null);
  }

  /// <summary>
  /// Lays out the buttons with a column count from GetBoxColumnSize instead of a fit check, then
  /// grows the parent to cover them.
  /// </summary>
  private static (Action deletedAction, Action restoredAction) PlaceAndResizeParent(
    IResizableShape resizableShape, List<IResizableShape> shapesToConstruct, 
    SKPoint startLocation, int btnCount, SKSize buttonSize, 
    (int GridMinorSize, int GridMinorSize1, int HalfMargin, int HalfMargin1) margin)
  {
    // Snapshot the size of the parent.
    float currentWidth = resizableShape.Bounds.Width;
    float currentHeight = resizableShape.Bounds.Height;

    // Place the buttons. We get the size of the bounding-box that we need.
    var result = CreateMultipleButtonsUtils.ArrangeButtonsLeftToRightTopToBottom(shapesToConstruct, startLocation, buttonSize,
      margin, CreateMultipleButtonsUtils.GetBoxColumnSize(btnCount));
    // Union keeps the parent's own area in the result; parent (0,0)-(200,300) and buttons
    // (0,120)-(260,400) give width 260 and height 400.
    SKRect finalSize = SKRect.Union(result.boundingBox, resizableShape.Bounds);
      
    // Resize the parent to the total area of the parent + the bounding-box.
    resizableShape.ChangeSizeTo(finalSize.Width, finalSize.Height, false);

    // Both sizes are captured in the closures, so undo and redo return the parent to exactly these
    // two sizes.
    return (deletedAction: () => resizableShape.ChangeSizeTo(currentWidth, currentHeight, false),
      restoredAction: () => resizableShape.ChangeSizeTo(finalSize.Width, finalSize.Height, false));
  }

  public void Execute()
  {
    CreateNewShapes();
  }
}
