/*
 * Builds a multi-segment line one click at a time. The operation stays open across mouse-ups: each
 * left click adds a point, and a moving preview point follows the pointer. Right click, Escape, or
 * a left click near the first point of a closed line finishes it. A valid line then gets a history
 * entry. An invalid line is removed and handed to the early-finish callback. Delete ends the
 * operation and calls the abort callback without going through Finish.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using KeyAction = Pelberia.Editor.Model.Configuration.ActionKeys;

namespace Pelberia.Client.Skia.Operations;

public class CreateMultiLineOperation : ShapeOperation<IMultiLineShape>
{
    private readonly IList<IShape> _shapes;
    private readonly ICanvasVisualControl _visualRefresher;
    private readonly Action? _onFinish;
    private readonly Action? _undoOnFinish;
    private readonly Action<SKPoint?>? _earlyFinishAction;
    private readonly Action? _onAbort;
    private readonly IMultiLevelHistory _history;
    private readonly IMultiLineShape _newShape;

    /// <summary>
    /// Keeps the operation alive after a mouse-up so further clicks can add points.
    /// </summary>
    public override bool ShouldFinishOnMouseUp => false;

    public CreateMultiLineOperation(IMultiLineShape shapeToConstruct, IList<IShape> shapes, ICanvasVisualControl visualRefresher, IMultiLevelHistory history, SKPoint originalLocation, ModifierKeys modifiers, Action? onFinish = null, Action? undoOnFinish = null, Action<SKPoint?>? earlyFinishAction = null, Action? onAbort = null) : base(shapeToConstruct)
    {
        _visualRefresher = visualRefresher;
        _shapes = shapes;
        _onFinish = onFinish;
        _undoOnFinish = undoOnFinish;
        _earlyFinishAction = earlyFinishAction;
        _onAbort = onAbort;
        _history = history;
        _newShape = shapeToConstruct;

        _shapes.Add(shapeToConstruct);
        _newShape.SetInitialPoint(originalLocation);
    }

    public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {
        // Updates only the trailing preview point; real points are added by left clicks in
        // MouseUp.
        _newShape.SetLastPoint(location);

        _visualRefresher.InvalidateVisual();
    }

    protected override void OnFinish(SKPoint? location)
    {
        base.OnFinish(location);
        // Fixes the preview point in place before the line is checked for validity.
        _newShape.FinalizeLastPoint();
        if (_newShape.IsValidLine)
        {
            _onFinish?.Invoke();
            _visualRefresher.InvalidateVisual();
            var shape = SelectedShape;
            var shapeIndex = _shapes.IndexOf(shape);
            _history.Snapshot(
                () =>
                {
                    _shapes.Remove(shape);
                    _undoOnFinish?.Invoke();
                },
                () =>
                {
                    if (shapeIndex < _shapes.Count)
                    {
                        _shapes.Insert(shapeIndex, shape);
                    }
                    else
                    {
                        _shapes.Add(shape);
                    }

                    _onFinish?.Invoke();
                });
        }
        else
        {
            // An invalid line is dropped from the list, and the early-finish callback gets the
            // location, which is null when finishing came from a click, Escape or right click.
            _shapes.Remove(_newShape);
            _visualRefresher.InvalidateVisual();
            _earlyFinishAction?.Invoke(location);
        }
    }

    public override void MouseUp(SKPoint location, MouseEventData eventData)
    {
        base.MouseUp(location, eventData);

        switch (eventData.Button)
        {
            case MouseButton.Left:
                {
                    if (_newShape.IsClosedLine)
                    {
                        var p = _newShape.Points[0];
                        // A left click within 10 pixels of the first point finishes the line
                        // instead of adding a point.
                        if (SKPoint.Distance(p!.Value, location) < 10)
                        {
                            Finish(null);
                            return;
                        }
                    }

                    _newShape.AddPoint(location);

                    break;
                }
            case MouseButton.Right:
                {
                    // Right click ends drawing, leaving validity to decide whether the line is
                    // kept.
                    Finish(null);
                    break;
                }
        }
    }

    public override bool KeyDown(KeyAction action, HotKey hotKey)
    {
        // Escape finishes normally, so a valid line is kept and recorded in history.
        if (hotKey!.Key == Key.Escape)
        {
            Finish(null);
            return true;
        }

        if (hotKey.Key == Key.Delete)
        {
            // Delete marks the operation finished directly, so this method does not run the
            // OnFinish snapshot or removal.
            IsFinished = true;
            _onAbort?.Invoke();
            return true;
        }

        return false;
    }
}
