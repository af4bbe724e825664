using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    /// <summary>
    /// Position, size and order panel; not offered for the default-settings shape.
    /// </summary>
    public class LayoutPropertiesViewModel : PropertyGroupViewModel<ITextOverlayShapeConfiguration>
    {
        /// <summary>
        /// Standard numeric format with no decimals, e.g. 1234.5 shows as "1,235" under an English
        /// culture.
        /// </summary>
        private const string NumberFormat = "n0";

        public ConfigPropertyViewModel<string> X { get; }
        public ConfigPropertyViewModel<string> Y { get; }
        public ConfigPropertyViewModel<string> Width { get; }
        public ConfigPropertyViewModel<string> Height { get; }
        public ConfigPropertyViewModel<int?> Order { get; }

        public override bool CanEditDefaultShape => false;
    }
}
