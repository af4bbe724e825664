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
    /// <summary>
    /// Panel group for line-type shape configurations: the element kind, an arrow shape at each
    /// end, and whether the line is straight.
    /// </summary>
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

        public ConfigPropertyViewModel<LineElementTypes?> LineElementType { get; }

        public ConfigPropertyViewModel<LineArrowTypes?> BeginArrowShape { get; }

        public ConfigPropertyViewModel<LineArrowTypes?> EndArrowShape { get; }

        public ConfigPropertyViewModel<bool?> IsStraight { get; }
    }
}
