/*
 * Rotates all selected shapes by the angle from the primary shape's center to the pointer. Each
 * move turns that angle into a delta from the primary shape's starting rotation and adds the same
 * delta to every shape's own starting rotation. Nothing is applied unless every rotated shape
 * stays on the canvas. OnFinish records an undo/redo snapshot in terms of that delta.
 */
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System;
using System.Linq;

namespace Pelberia.Client.Skia.Operations
{
    public class RotateOperation : ShapeOperation<IRotatableShape>
    {
        /// <summary>
        /// Targets that a free rotation snaps to within 2 degrees. 360 is included so that values
        /// like 359 snap and then wrap to 0.
        /// </summary>
        private static readonly double[] SnapAngles = { 0, 90, 180, 270, 360 };

        private readonly ICanvasVisualControl _visualRefresher;
        private readonly IMultiLevelHistory _history;
        private readonly Action _onFinish;
        private readonly Action _undoOnFinish;
        private readonly double _originalRotation;
        private readonly double[] _originalRotations;
        private readonly IRotatableShape[] _selectedShapes;

        public RotateOperation(IRotatableShape selectedShape,
            IRotatableShape[] selectedShapes,
            SKSize canvasSize,
            ICanvasVisualControl visualRefresher,
            IMultiLevelHistory history,
            Action onFinish,
            Action undoOnFinish) : base(selectedShape)
        {
            _visualRefresher = visualRefresher;
            _history = history;
            _onFinish = onFinish;
            _undoOnFinish = undoOnFinish;
            _originalRotation = selectedShape.ElementRotationAngle;
            _selectedShapes = selectedShapes;
            _originalRotations = selectedShapes.Select(x => x.ElementRotationAngle).ToArray();
            CanvasSize = canvasSize;
        }

        public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
        {
            // Vector from the primary shape's current center to the pointer.
            var pivotTemp = location - new SKPoint(SelectedShape.Bounds.MidX, SelectedShape.Bounds.MidY);
            var angle = Math.Atan2(pivotTemp.Y, pivotTemp.X);
            double rotationInDegrees = RadianToDegree(angle);
            // Atan2 gives 0 when the pointer is to the right. Adding 90 makes a pointer straight
            // above the center (negative Y in screen space) read as 0. The result lies between -90
            // and 270.
            rotationInDegrees += 90;
            if (modifierKeys.HasFlag(ModifierKeys.Shift))
            {
                // Shift rounds to 15-degree steps, e.g. 97 becomes 90, without normalizing into
                // 0..360.
                rotationInDegrees = Math.Round(rotationInDegrees / 15) * 15;
            }
            else
            {
                // Normalizes into [0, 360), e.g. -30 becomes 330. Then 358.5 snaps to 360 and the
                // final % 360 turns it into 0.
                rotationInDegrees %= 360;
                if (rotationInDegrees < 0)
                {
                    rotationInDegrees += 360;
                }
                rotationInDegrees = SnapAngles.FirstOrDefault(a => Math.Abs(rotationInDegrees - a) <= 2, rotationInDegrees) % 360;
            }

            // Applied on top of each shape's own original angle, so the shapes keep their relative
            // rotations.
            double delta = rotationInDegrees - _originalRotation;

            // Проверяем, можно ли повернуть все объекты на delta
            for (int i = 0; i < _selectedShapes.Length; i++)
            {
                var shape = _selectedShapes[i];
                double original = _originalRotations[i];
                if (!CanRotate(shape, original + delta))
                    return;
            }

            // Применяем поворот ко всем
            RotateSelectedShapes(delta);
            _visualRefresher.InvalidateVisual();
        }

        /// <summary>
        /// Rotates the shape's current bounds by the full target angle about their center. The
        /// axis-aligned box of the result must fit inside the canvas.
        /// </summary>
        private bool CanRotate(IRotatableShape shape, double rotatedDegrees)
        {
            var matrix = SKMatrix.CreateRotationDegrees(Convert.ToSingle(rotatedDegrees), shape.Bounds.MidX, shape.Bounds.MidY);
            SKRect rotatedRect = matrix.MapRect(shape.Bounds);
            if (rotatedRect.Left < 0 || rotatedRect.Top < 0 || rotatedRect.Right > CanvasSize.Width || rotatedRect.Bottom > CanvasSize.Height)
            {
                return false;
            }
            return true;
        }

        private double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        protected override void OnFinish(SKPoint? location)
        {
            base.OnFinish(location);
            var shape = SelectedShape;
            // Read from the primary shape, so it equals _originalRotation plus the last applied
            // delta.
            var newRotation = shape.ElementRotationAngle;
            _history.Snapshot(undo: () =>
            {
                RestoreState(_originalRotation);
                _undoOnFinish?.Invoke();
            },
            redo: () =>
            {
                RestoreState(newRotation);
                _onFinish?.Invoke();
            });
            _onFinish?.Invoke();
        }

        /// <summary>
        /// Converts the absolute primary-shape angle back into a delta. Undo passes
        /// _originalRotation, giving a delta of 0, which returns every shape to its own starting
        /// angle.
        /// </summary>
        private void RestoreState(double rotation)
        {
            double delta = rotation - _originalRotation;
            RotateSelectedShapes(delta);
            _visualRefresher.InvalidateVisual();
            _visualRefresher.InvalidateLayout();
        }

        private void RotateSelectedShapes(double delta)
        {
            for (int i = 0; i < _selectedShapes.Length; i++)
            {
                var shape = _selectedShapes[i];
                double original = _originalRotations[i];
                shape.ElementRotationAngle = original + delta;
            }
        }

        /// <summary>
        /// Rotation never aligns to the grid.
        /// </summary>
        public override bool IsAlignableToGrid => false;
    }
}
