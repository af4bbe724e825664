using System.Collections.Generic;

using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class TimingPropertiesViewModel : PropertyGroupViewModel<ITextOverlayShapeConfiguration>
    {
        /// <summary>
        /// Bounds for Duration, from 1 to 999.
        /// </summary>
        public const int MinimalDuration = 1;

        public const int MaximalDuration = 999;

        public ConfigPropertyViewModel<int?> Duration { get; }

        public ConfigPropertyViewModel<TimingMode?> Mode { get; }

        /// <summary>
        /// Several shapes are edited together only when each one can take a timing mode; the second
        /// lambda argument is ignored.
        /// </summary>
        protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType) 
            => AllShapesMatch(shapes,
                newShapeType,
                (s, _) => s.CanSetTimingMode());
    }
}
