/*
 * Edits the position, size and drawing order of selected shapes. X, Y, Width and Height are text
 * properties: each shows one value of the shape's Bounds as a whole number in the current culture,
 * and on write parses the text and moves or resizes the shape if it is resizable. Order moves a
 * shape within the canvas's shape list and then has the canvas regenerate its order ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SkiaSharp;
using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class LayoutPropertiesViewModel : PropertyGroupViewModel<ITextOverlayShapeConfiguration>
    {
        /// <summary>
        /// The "n0" format rounds to no decimals and adds group separators; for example, 1234.6
        /// shows as 1,235 in an English culture. The parse below allows thousands separators so
        /// that text reads back.
        /// </summary>
        private const string NumberFormat = "n0";

        public ConfigPropertyViewModel<string> X { get; }
        public ConfigPropertyViewModel<string> Y { get; }
        public ConfigPropertyViewModel<string> Width { get; }
        public ConfigPropertyViewModel<string> Height { get; }
        public ConfigPropertyViewModel<int?> Order { get; }

        private readonly TextOverlayCanvasViewModel _canvas;

        public LayoutPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, TextOverlayCanvasViewModel canvas,
            IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            _canvas = canvas;
            // Each setter takes the other coordinate or dimension from the current Bounds, so
            // editing X changes only the left position and editing Width only the width.
            X = CreateBoundsProperty(b => b.Left, (s, v) => s.MoveLocationTo(new SKPoint(v, s.Bounds.Top), true), nameof(X));
            Y = CreateBoundsProperty(b => b.Top, (s, v) => s.MoveLocationTo(new SKPoint(s.Bounds.Left, v), true), nameof(Y));
            Width = CreateBoundsProperty(b => b.Width, (s, v) => s.ChangeSizeTo(v, s.Bounds.Height, true), nameof(Width));
            Height = CreateBoundsProperty(b => b.Height, (s, v) => s.ChangeSizeTo(s.Bounds.Width, v, true), nameof(Height));
            Order = CreatePropertyViewModel<int?>(CanEditMultipleShapesProperties,
                shape => shape.Configuration?.OrderId,
                SetOrder,
                propertyName: nameof(Order));
        }

        /// <summary>
        /// A bounds value shown as a whole number; a text that does not parse as a number is not
        /// written.
        /// </summary>
        private ConfigPropertyViewModel<string> CreateBoundsProperty(Func<SKRect, float> get, Action<IResizableShape, float> set, string name) =>
            CreatePropertyViewModel<string>(CanEditMultipleShapesProperties,
                shape => get(shape.Bounds).ToString(NumberFormat, CultureInfo.CurrentCulture),
                (shape, value) =>
                {
                    // Non-resizable shapes and text that fails to parse are skipped without a
                    // write. Parsing uses the current culture, the same one used to format the
                    // value.
                    if (shape is IResizableShape resizable
                        && float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number))
                    {
                        set(resizable, number);
                    }
                },
                shapePropertyChangedName: nameof(IShape.Bounds),
                propertyName: name);

        /// <summary>
        /// The shape moves to the given place in the drawing order; the order ids are then rebuilt
        /// from the list, as the order commands do.
        /// </summary>
        private void SetOrder(IShape shape, int? order)
        {
            if (order == null || !_canvas.Shapes.Items.Contains(shape))
            {
                return;
            }

            _canvas.Shapes.Remove(shape);
            // After the removal, Count is one less, so clamping to 0..Count still allows the end
            // position. For example, with 5 shapes and an order of 9, the shape is removed, Count
            // becomes 4, and the shape is inserted at index 4, the last place.
            _canvas.Shapes.Insert(Math.Clamp(order.Value, 0, _canvas.Shapes.Count), shape);
            _canvas.RegenerateOrderIds();
        }

        public override bool CanEditDefaultShape => false;
    }
}
