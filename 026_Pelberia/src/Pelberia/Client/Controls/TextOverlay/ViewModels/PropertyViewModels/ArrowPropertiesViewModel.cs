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

        /// <summary>
        /// Shown only when the shape being created is an Arrow.
        /// </summary>
        protected override IEnumerable<ShapeType> ValidNewShapeTypes =>
            new[] { ShapeType.Arrow };
    }
}
