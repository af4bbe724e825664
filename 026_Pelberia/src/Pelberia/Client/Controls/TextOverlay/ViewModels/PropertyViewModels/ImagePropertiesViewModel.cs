using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class ImagePropertiesViewModel : PropertyGroupViewModel<IImageConfiguration>
    {
        /// <summary>
        /// Applies only when the new shape is an Image.
        /// </summary>
        protected override IEnumerable<ShapeType> ValidNewShapeTypes => [ShapeType.Image];

        public ConfigPropertyViewModel<string?> ImagePath { get; }
        public ConfigPropertyViewModel<string?> ImageOriginalFileName { get; }

        /// <summary>
        /// Not editable on the default-settings shape, since image path and file name belong to one
        /// image.
        /// </summary>
        public override bool CanEditDefaultShape => false;
    }
}
