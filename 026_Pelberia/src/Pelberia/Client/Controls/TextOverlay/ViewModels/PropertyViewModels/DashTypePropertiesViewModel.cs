/*
 * Exposes a single dash-type property that reads and writes the StrokeTypes value of selected
 * shapes through IDashedOutlineConfiguration, using the base CreatePropertyViewModel.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class DashTypePropertiesViewModel : PropertyGroupViewModel<IDashedOutlineConfiguration>
    {
        public ConfigPropertyViewModel<StrokeTypes?> DashType { get; }

        public DashTypePropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // Shapes without a dashed-outline configuration read as null. The setter ignores a
            // null value and shapes of other configuration types. No ValidNewShapeTypes override
            // is given here, so the base's list applies.
            DashType = CreatePropertyViewModel<StrokeTypes?>(CanEditMultipleShapesProperties,
                shape => shape.Configuration is IDashedOutlineConfiguration c ? c.DashType : null,
                (shape, value) =>
                {
                    if (value.HasValue && shape.Configuration is IDashedOutlineConfiguration c)
                        c.DashType = value.Value;
                },
                shouldRefresh: true, propertyName: nameof(DashType));
        }
    }
}
