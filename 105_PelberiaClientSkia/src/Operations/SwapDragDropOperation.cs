/*
 * Drag operation that exchanges tagged content between two shapes. Once the pointer leaves click
 * range, each move marks the first visible, swappable shape under the pointer (other than the
 * dragged one) as the target and resets the rest. On finish, if there is a target, the two
 * configurations swap their tagging content and the change is recorded in history. Drag states are
 * then reset to reflect hovering at the drop point. The finish callback is told whether a drag
 * actually began.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Client.Skia.Operations
{
    public class SwapDragDropOperation : DragDropOperation
    {
        private readonly IEnumerable<IShape> _shapes;

        private IDraggableShape? _targetShape;


        public SwapDragDropOperation(IDraggableShape selectedShape,
            IEnumerable<IShape> shapes,
            SKPoint location,
            SKSize canvasSize,
            ICanvasVisualControl visualRefresher,
            INativeHost platformService,
            IMultiLevelHistory history,
            bool allowCanvasOverflow,
            Action<bool> onFinish,
            Action undoOnFinish,
            Action redoOnFinish) : base(selectedShape, [selectedShape], location, canvasSize, null, null, visualRefresher, platformService, history, allowCanvasOverflow, onFinish, undoOnFinish, redoOnFinish)
        {
            _shapes = shapes;
            // The dragged shape is marked as moving from the start, before the pointer leaves
            // click range.
            selectedShape.DragState = DragDropState.Moving;
        }

        public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
        {

            // Movement within click range is ignored until the drag starts; after that, every move
            // re-evaluates the target.
            if (!_dragDropInitiated)
            {
                if (isWithinClickRange)
                {
                    return;
                }

                _dragDropInitiated = true;
            }

            _targetShape = null;

            // Shapes are checked from the end of the sequence first, so among overlapping shapes
            // the later one becomes the target.
            foreach (var shape in _shapes.OfType<IDraggableShape>().Where(x => x.IsVisible && x != SelectedShape).Reverse())
            {
                if (shape.IsShapeForSwapping())
                {
                    // check for hit
                    if (shape.Bounds.Contains(location) && _targetShape == null)
                    {
                        shape.DragState = DragDropState.HoveredAsOperationTarget;
                        _targetShape = shape;
                        continue;
                    }
                }

                // Every candidate that is not the target loses any earlier highlight, whether it
                // is swappable or not.
                shape.DragState = DragDropState.None;
            }

            _visualRefresher.InvalidateVisual();
        }

        public override SkiaCursorType GetCursor()
        {
            return _dragDropInitiated ? SkiaCursorType.DragMove : SkiaCursorType.Arrow;
        }

        public override bool IsAlignableToGrid => false;

        protected override void OnFinish(SKPoint? location)
        {
            // Needs both a started drag and a target. A plain click, or a drop outside any
            // swappable shape, only clears the states.
            if (_targetShape is not null && _dragDropInitiated)
            {
                SwapShapes(SelectedShape, _targetShape);
                ClearDragStates(location);
            }
            else
            {
                CancelSwapping(location);
            }

            _onFinish(_dragDropInitiated);
            Invalidate();
        }

        private void SwapShapes(IShape first, IShape second)
        {
            // Both shapes must hold ITaggableTextBoxConfiguration; otherwise this throws before
            // any history entry is made.
            if (first.Configuration is not ITaggableTextBoxConfiguration shapeConfig1 || second.Configuration is not ITaggableTextBoxConfiguration shapeConfig2)
            {
                throw new InvalidOperationException("Cannot swap shapes that are not ITaggableTextBoxConfiguration");
            }

            // snapshot before change
            _history.Snapshot(() =>
            {
                // Both history actions run the same swap, because exchanging the content twice
                // restores the original. The swap itself is applied once, after recording.
                shapeConfig1.SwapTaggingContentWith(shapeConfig2);
                Invalidate();
            }, () =>
            {
                shapeConfig1.SwapTaggingContentWith(shapeConfig2);
                Invalidate();
            });

            // do the change
            shapeConfig1.SwapTaggingContentWith(shapeConfig2);
        }

        private void CancelSwapping(SKPoint? location)
        {
            ClearDragStates(location);
        }

        private void ClearDragStates(SKPoint? location)
        {
            // A shape ends as Hovered only if the final pointer position still hits it. With no
            // location, every state becomes None.
            SelectedShape.DragState = location.HasValue && SelectedShape.HitTest(location.Value, out _) ? DragDropState.Hovered : DragDropState.None;

            foreach (var shape in _shapes.OfType<IDraggableShape>().Where(x => x.IsVisible))
            {
                shape.DragState = location.HasValue && shape.HitTest(location.Value, out _) ? DragDropState.Hovered : DragDropState.None;
            }
        }
    }
}
