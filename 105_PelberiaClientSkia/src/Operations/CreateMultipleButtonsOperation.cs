/*
 * Adds a batch of button shapes at a given point on the canvas, arranged in a grid, and records
 * the change for undo and redo. Execute runs CreateNewShapes, which snaps the start point to the
 * grid when enabled, lays out the resizable shapes, appends them to the shared shape list and
 * registers history delegates. Unlike the parent variant, it never tries a smaller size and never
 * checks for room.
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

public class CreateMultipleButtonsOperation
{
  private readonly SKPoint _startLocation;

  private readonly bool _isSnapToGridEnabled;
  private readonly int _minorGridSize;
  private readonly IList<IShape> _existingShapes;
  private readonly IMultiLevelHistory _history;
  private readonly Action<IList<IShape>>? _undoOnFinish;
  private readonly Action<IList<IShape>>? _onFinish;
  private readonly ICanvasVisualControl _canvasVisualControl;
  private readonly SKSize _buttonSize;
  private IList<IShape> NewShapes { get; }

  public CreateMultipleButtonsOperation(ICanvasVisualControl canvasVisualControl, IList<IShape> shapes,
    IList<IShape> newShapes, SKPoint startLocation,
    bool isSnapToGridEnabled, int minorGridSize, IMultiLevelHistory history, SKSize buttonSize, Action<IList<IShape>>? onFinish = null, Action<IList<IShape>>? undoOnFinish = null)
  {
    _existingShapes = shapes ?? throw new ArgumentNullException(nameof(shapes));
    NewShapes = newShapes ?? throw new ArgumentNullException(nameof(newShapes));
    _history = history ?? throw new ArgumentNullException(nameof(history));
    _canvasVisualControl = canvasVisualControl ?? throw new ArgumentNullException(nameof(canvasVisualControl));

    _startLocation = startLocation;

    _isSnapToGridEnabled = isSnapToGridEnabled;
    _minorGridSize = minorGridSize;

    _buttonSize = buttonSize;

    _onFinish = onFinish;
    _undoOnFinish = undoOnFinish;
  }

  private void CreateNewShapes()
  {
    // Non-resizable entries are dropped; an empty result returns before any list change, history
    // entry or callback.
    var shapesToConstruct = NewShapes.OfType<IResizableShape>().OfType<IShape>().ToList();

    if (!shapesToConstruct.Any())
      return;

    // Align the start location to the grid if needed.
    var startLocation =
      SnapToGridUtilities.AlignLocationToGridIfEnabled(_isSnapToGridEnabled, _startLocation, _minorGridSize);

    var resizableShapes = shapesToConstruct.OfType<IResizableShape>().ToList();
    int btnCount = resizableShapes.Count;

    // Column count comes from GetBoxColumnSize, and the margin tuple puts the minor grid size in
    // the two half-margin slots with zero in the first two, the reverse of the parent variant.
    CreateMultipleButtonsUtils.ArrangeButtonsLeftToRightTopToBottom(
      resizableShapes, startLocation, _buttonSize, (0, 0, _minorGridSize, _minorGridSize),
      CreateMultipleButtonsUtils.GetBoxColumnSize(btnCount));

    // Finalize.
    _existingShapes.AddRange(shapesToConstruct);

    // Indices are read after the append so redo can reinsert each shape where it sat.
    var shapeIndexList = shapesToConstruct.Select(shape => (shape, _existingShapes.IndexOf(shape))).ToList();

    _history.Snapshot(
      () =>
      {
        // Undo removes all the added shapes and then notifies through _undoOnFinish.
        _existingShapes.Remove(shapesToConstruct);

        _undoOnFinish?.Invoke(shapesToConstruct);
      },
      () =>
      {
        CreateMultipleButtonsUtils.IndexInsertOrAddRange(shapeIndexList, _existingShapes);

        _onFinish?.Invoke(shapesToConstruct);
      });

    _canvasVisualControl.InvalidateVisual();
    _onFinish?.Invoke(shapesToConstruct);
  }

  public void Execute()
  {
    CreateNewShapes();
  }
}
