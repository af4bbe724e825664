using System.Collections.Generic;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class EditableTextPropertiesViewModel : TextPropertiesViewModel
    {
        /// <summary>
        /// Applies to new text boxes of both the editable and the plain kind.
        /// </summary>
        protected override IEnumerable<ShapeType> ValidNewShapeTypes =>
            new[] { ShapeType.EditableTextBox, ShapeType.TextBox };

        public ConfigPropertyViewModel<bool?> WrapText { get; }
        public ConfigPropertyViewModel<float?> TextColorTransparency { get; }
    }
}
