/*
 * Exposes four line settings as editable property view models: the element type, the begin and end
 * arrow shapes, and straightness. Each is read from and written to the
 * ITextOverlayLineShapeConfiguration of the selected shapes. All four are built by one helper from
 * a getter and a setter on the line configuration, so adding a setting means adding a property and
 * one more helper call in the constructor. Shapes whose configuration is not a line configuration
 * read as null and are left unchanged on write.
 */
using System.Collections.Generic;

using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
#pragma warning disable CA1001
#pragma warning disable CA1711
    public class LinePropertiesViewModel : PropertyGroupViewModel<ITextOverlayLineShapeConfiguration>
#pragma warning restore CA1711
    {
        /// <summary>
        /// Only new Line or MultiLine shapes bring up this group; other new shape types do not.
        /// </summary>
        protected override IEnumerable<ShapeType> ValidNewShapeTypes => new[]
        {
            ShapeType.Line, ShapeType.MultiLine
        };

        /// <summary>
        /// The setting is nullable because the helper yields null for shapes without a line
        /// configuration.
        /// </summary>
        public ConfigPropertyViewModel<LineElementTypes?> LineElementType { get; }

        public ConfigPropertyViewModel<LineArrowTypes?> BeginArrowShape { get; }

        public ConfigPropertyViewModel<LineArrowTypes?> EndArrowShape { get; }

        public ConfigPropertyViewModel<bool?> IsStraight { get; }

        public LinePropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // The string passed to the helper is the view model's own property name, not a member
            // name on the configuration.
            LineElementType = CreateLineProperty(c => c.LineElementType, (c, v) => c.LineElementType = v, nameof(LineElementType));
            BeginArrowShape = CreateLineProperty(c => c.BeginArrowShape, (c, v) => c.BeginArrowShape = v, nameof(BeginArrowShape));
            EndArrowShape = CreateLineProperty(c => c.EndArrowShape, (c, v) => c.EndArrowShape = v, nameof(EndArrowShape));
            IsStraight = CreateLineProperty(c => c.IsStraight, (c, v) => c.IsStraight = v, nameof(IsStraight));
        }

        /// <summary>
        /// A property of the line configuration, read again when the configuration changes it; a
        /// null value (a mixed selection) is not written.
        /// </summary>
        private ConfigPropertyViewModel<T?> CreateLineProperty<T>(Func<ITextOverlayLineShapeConfiguration, T> get,
            Action<ITextOverlayLineShapeConfiguration, T> set, string name) where T : struct =>
            CreatePropertyViewModel<T?>(CanEditMultipleShapesProperties,
                shape => shape.Configuration is ITextOverlayLineShapeConfiguration c ? get(c) : null,
                (shape, value) =>
                {
                    // Shapes without a line configuration are skipped silently, so a selection
                    // mixing lines with other shapes updates only the lines.
                    if (value.HasValue && shape.Configuration is ITextOverlayLineShapeConfiguration c)
                        set(c, value.Value);
                },
                shouldRefresh: true, propertyName: name);
    }
}
