/*
 * Exposes one arrow-direction property for the selected shapes. It is built through the base
 * CreatePropertyViewModel with a getter and a setter over IArrowShapeConfiguration, and
 * ValidNewShapeTypes limits new shapes to arrows.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class ArrowPropertiesViewModel : PropertyGroupViewModel<IArrowShapeConfiguration>
    {
        public ConfigPropertyViewModel<ArrowDirection?> ArrowDirection { get; }

        public ArrowPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // A shape whose configuration is not an arrow configuration reads as null. The setter
            // writes only a non-null value, and only into an arrow configuration, so other shapes
            // are left unchanged.
            ArrowDirection = CreatePropertyViewModel<ArrowDirection?>(CanEditMultipleShapesProperties,
                shape => shape.Configuration is IArrowShapeConfiguration c ? c.ArrowDirection : null,
                (shape, value) =>
                {
                    if (value.HasValue && shape.Configuration is IArrowShapeConfiguration c)
                        c.ArrowDirection = value.Value;
                },
                shouldRefresh: true, propertyName: nameof(ArrowDirection));
        }

        /// <summary>
        /// Arrow is the only new shape type listed for this group.
        /// </summary>
        protected override IEnumerable<ShapeType> ValidNewShapeTypes =>
            new[] { ShapeType.Arrow };
    }
}
